/*
 * Layout container whose single child is created lazily from ViewType by a static, app-wide
 * ResolveFunc. The first measure or arrange pass builds the child and adds it as both logical and
 * visual child. Measure and arrange then pass straight through to it. With no ResolveFunc, nothing
 * is created and the base layout is used.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;

namespace Symelor.Shared.Wpf 
{
    public class ViewResolver : FrameworkElement
    {
        /// <summary>
        /// Shared by every instance and read at layout time, so it must be set before the first
        /// layout pass.
        /// </summary>
        public static Func<Type, object> ResolveFunc { get; set; }

        public static readonly DependencyProperty ViewTypeProperty =
            DependencyProperty.Register("ViewType", typeof(Type), typeof(ViewResolver), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Type of the view.
        /// </summary>
        public Type ViewType
        {
            get { return (Type)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }

        /// <summary>
        /// Visual content for this container.
        /// </summary>
        private UIElement _content;

        public ViewResolver()
        {
            // The container itself never takes keyboard focus.
            Focusable = false;
        }

        /// <summary>
        /// The index is ignored; VisualChildrenCount is at most 1, so only index 0 is requested.
        /// </summary>
        protected override Visual GetVisualChild(int index )
        {
          return _content;
        }

        protected override IEnumerator LogicalChildren
        {
          get
          {
            if ( _content != null )
              yield return _content;
          }
        }

        protected override int VisualChildrenCount
        {
          get { return ( ( _content != null ) ? 1 : 0 ); }
        }

        protected override Size ArrangeOverride( Size finalSize )
        {
          EnsureContentCreated();
          if ( _content != null ) {
            // The child is placed at the origin and given the full final size.
            _content.Arrange( new Rect( finalSize ) );
            return finalSize;
          }
          else
            return ( base.ArrangeOverride( finalSize ) );
        }

        protected override Size MeasureOverride( Size availableSize )
        {
          EnsureContentCreated();
          if ( _content != null ) {
            _content.Measure( availableSize );
            return ( _content.DesiredSize );
          }
          else
            return ( base.MeasureOverride( availableSize ) );
        }

        private void EnsureContentCreated()
        {
          // The child is created once; later ViewType changes do not replace it. If ResolveFunc
          // returns null, _content stays null and the next layout pass calls it again.
          if ( ( ( ResolveFunc != null ) && ( _content == null ) ) ) {
            // The cast throws if the resolved object is not a UIElement.
            _content = (UIElement)ResolveFunc( ViewType );
            AddLogicalChild( _content );
            AddVisualChild( _content );
          }
        }
    }
}

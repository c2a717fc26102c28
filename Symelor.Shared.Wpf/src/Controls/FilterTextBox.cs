/*
 * Text box with a filter label and an icon flag, styled from its own theme dictionary. The static
 * constructor registers both dependency properties with no default metadata, so they start as null
 * and false. It also points the default style key at FilterTextBox. Each instance merges the theme
 * XAML into its own Resources and then sets IsShowingIcon to true. That is a local value, so it
 * takes precedence over a style setter for the property.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Symelor.Shared.Wpf.Controls
{
    public class FilterTextBox : TextBox
    {
        #region DependencyProperty

        public static readonly DependencyProperty FilterLabelTextProperty;
        public string FilterLabelText
        {
            get { return (string)GetValue(FilterLabelTextProperty); }
            set { SetValue(FilterLabelTextProperty, value); }
        }

        public static readonly DependencyProperty IsShowingIconProperty;
        public bool IsShowingIcon
        {
            get { return (bool)GetValue(IsShowingIconProperty); }
            set { SetValue(IsShowingIconProperty, value); }
        }
        #endregion

        static FilterTextBox()
        {
            FilterLabelTextProperty = DependencyProperty.Register("FilterLabelText", typeof(string), typeof(FilterTextBox));
            IsShowingIconProperty = DependencyProperty.Register("IsShowingIcon", typeof(bool), typeof(FilterTextBox));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterTextBox), new FrameworkPropertyMetadata(typeof(FilterTextBox)));
        }

        public FilterTextBox()
        {
            var resourceDictionary = new ResourceDictionary();
            // Assigning Source loads the dictionary at once, so this pack URI must resolve in the
            // assembly when the control is constructed.
            resourceDictionary.Source = new Uri( "/Symelor.Shared.Wpf;component/Controls/Themes/FilterTextBoxTheme.xaml", UriKind.RelativeOrAbsolute );
            this.Resources.MergedDictionaries.Add( resourceDictionary );
            IsShowingIcon = true;
        }
    }
}

/*
 * Walks up the visual tree to the nearest ancestor of type T.
 */
using System.Windows;
using System.Windows.Media;

namespace Symelor.Shared.Wpf.Extensions
{
    public static class VisualTreeHelperExtensions
    {
        public static T FindAncestor<T>(DependencyObject dependencyObject) where T : class
        {
            DependencyObject target = dependencyObject;
            // The search starts at the parent, so the starting object is never returned, and the
            // result is null when the root is passed.
            do
            {
                target = VisualTreeHelper.GetParent(target);
            }
            while (target != null && !(target is T));
            return target as T;
        }
    }
}

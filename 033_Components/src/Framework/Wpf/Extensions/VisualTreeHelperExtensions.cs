using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Components.Framework.Wpf.Extensions
{
    public static class VisualTreeHelperExtensions
    {
        /// <summary>
        /// The nearest ancestor of the given type, or null.
        /// </summary>
        public static T FindParent<T>(this DependencyObject element) where T : DependencyObject
        {
            var parent = element == null ? null : VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The top of the visual tree holding the element.
        /// </summary>
        public static DependencyObject GetRoot(this DependencyObject element)
        {
            var root = element;
            for (var parent = root == null ? null : VisualTreeHelper.GetParent(root); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                root = parent;
            }
            return root;
        }

        /// <summary>
        /// Scrolls the list so the container of the item is in view.
        /// </summary>
        public static void ScrollTo(this ItemsControl itemsControl, object item)
        {
            var container = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
            container?.BringIntoView();
        }
    }
}

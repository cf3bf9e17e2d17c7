/*
 * Code-behind that keeps the data table's scrolling in step with its content. Once the element has
 * loaded, the view finds its ScrollViewer and scrolls to the top whenever the table's items
 * change. On resize, it jumps to the top, forces a layout pass and returns to the old offset. A
 * mouse click moves focus to MoveFocusControl.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Components.Calendar.SystemData
{
    internal partial class SystemDataView
    {
        private ScrollViewer? scrollViewer;

        public SystemDataView()
        {
            InitializeComponent();
            //In order to scroll to top when filtering, there must be available CollectionChanged.
            ((INotifyCollectionChanged)this.DataTable.Items).CollectionChanged += this.CollectionChanged;
        }

        private void CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            this.scrollViewer?.ScrollToTop();
        }

        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Expects the sender's first visual child to be a Border that wraps a ScrollViewer. If
            // that child is not a ScrollViewer, the field stays null and the scroll handlers do
            // nothing.
            var border = VisualTreeHelper.GetChild(sender as DependencyObject, 0) as Border;
            this.scrollViewer = VisualTreeHelper.GetChild(border!, 0) as ScrollViewer;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoveFocusControl.Focus();
        }

        private void SystemDataView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // to force repaint and adjust UI after resize 
            if (this.scrollViewer != null)
            {
                this.UpdateScrollViewer();
            }
        }

        private void UpdateScrollViewer()
        {
            // Needs scrollViewer to be set. The offset is saved first because ScrollToTop resets
            // it, so the view can be laid out from the top and then put back where it was.
            double offset = this.scrollViewer.VerticalOffset;
            this.scrollViewer.ScrollToTop();
            this.UpdateLayout();
            this.scrollViewer.ScrollToVerticalOffset(offset);
        }
    }
}

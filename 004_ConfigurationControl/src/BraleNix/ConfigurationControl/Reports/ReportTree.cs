// The report device tree's WPF view and its items (ReportController, ReportViewModel), which no family holds in any
// version (036's ReportTreeController names the same ReportTree, WPFGraphicalReportElement and ToolBoxElement, and they are
// in no part either): written in their plainest form from their callers. The view shows the view model's title, its panel
// and list texts and the installed devices as a tree, whose expansion the controller toggles (AllExpanded) through the tree (DeviceTree);
// it is the view model's bitmap source. IBitmapSource is joined from ZENBEZA (036 InternalContracts.cs).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BraleNix.Utilities;

namespace BraleNix.ConfigurationControl.Reports
{
    /// <summary>
    /// Provides a WPF bitmap ready to be written out.
    /// </summary>
    internal interface IBitmapSource
    {
        RenderTargetBitmap GetBitmapToWrite();
    }

    /// <summary>
    /// The report's device tree: its data context is a ReportViewModel.
    /// </summary>
    internal sealed class ReportTree : UserControl, IBitmapSource
    {
        /// <summary>
        /// Whether the whole tree is expanded (ReportController.ToggleExpansion flips it).
        /// </summary>
        internal bool AllExpanded;

        /// <summary>
        /// The tree of installed devices; it shares the view's data context.
        /// </summary>
        internal readonly TreeView DeviceTree = new TreeView();

        internal ReportTree()
        {
            var model = new ReportViewModel();
            model.View = this;
            DataContext = model;

            var template = new HierarchicalDataTemplate(typeof(WPFGraphicalReportElement)) { ItemsSource = new Binding("ChildrenList") };
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding("DeviceName"));
            template.VisualTree = name;
            DeviceTree.ItemTemplate = template;
            DeviceTree.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("InstalledDevicesItemsSource"));

            var title = new TextBlock();
            title.SetBinding(TextBlock.TextProperty, new Binding("Title"));
            var panelInfo = new TextBlock();
            panelInfo.SetBinding(TextBlock.TextProperty, new Binding("PanelInfoText"));
            var listInfo = new TextBlock();
            listInfo.SetBinding(TextBlock.TextProperty, new Binding("ListInfoText"));
            var layout = new DockPanel();
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(panelInfo, Dock.Top);
            DockPanel.SetDock(listInfo, Dock.Bottom);
            layout.Children.Add(title);
            layout.Children.Add(panelInfo);
            layout.Children.Add(listInfo);
            layout.Children.Add(DeviceTree);
            Content = layout;
        }

        RenderTargetBitmap IBitmapSource.GetBitmapToWrite()
        {
            var bitmap = new RenderTargetBitmap((int)ActualWidth, (int)ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            return bitmap;
        }
    }

    /// <summary>
    /// A device in the report's tree: its type, index, database row and its children.
    /// </summary>
    internal sealed class WPFGraphicalReportElement
    {
        public ATSDevices DeviceType { get; set; }

        public string DeviceSpecificType { get; set; }

        public string DeviceName { get; set; }

        public int DeviceIndex { get; set; }

        public int DBIndex { get; set; }

        /// <summary>
        /// The device the element hangs under (ReportController finds an element's parent by these).
        /// </summary>
        public int ParentDeviceIndex { get; set; }

        public ATSDevices ParentDeviceType { get; set; }

        public List<WPFGraphicalReportElement> ChildrenList { get; set; }

        public int ChildrenCount => ChildrenList == null ? 0 : ChildrenList.Count;

        public bool IsExpanded { get; set; }

        public bool IsNew { get; set; }

        /// <summary>
        /// A node that only groups the devices of one type.
        /// </summary>
        public bool IfDeviceTypeGroupingNode { get; set; }
    }

    /// <summary>
    /// A device type of the report's tool box.
    /// </summary>
    internal sealed class ToolBoxElement
    {
        public ATSDevices DeviceType { get; set; }

        public string DeviceName { get; set; }
    }
}

// The report designer's views (ReportTree, AddDevice) and its tree and toolbox items
// (WPFGraphicalReportElement, ToolBoxElement), which no part holds: written in their plainest form
// from their view models and controllers (App/ViewModel.cs, App/DataBindingMagic.cs,
// ReportTreeController, AddDeviceController). WPF runs on Windows only; under Mono the designer is
// driven through its controllers and view models.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZENBEZA.ConfigurationControl.Reports.Framework;
using ZENBEZA.Utilities;

namespace ZENBEZA.ConfigurationControl.Reports
{
    /// <summary>
    /// A device in the report's tree: where it is (its index, its database index, its parent) and
    /// the devices below it.
    /// </summary>
    internal sealed class WPFGraphicalReportElement : ObservableObject
    {
        private bool isExpanded;
        private bool isNew;

        public ZENBEZADevices DeviceType { get; set; }

        public string DeviceSpecificType { get; set; }

        public string DeviceName { get; set; }

        public int DeviceIndex { get; set; }

        public int DBIndex { get; set; }

        public int ParentDeviceIndex { get; set; }

        public int ParentDeviceType { get; set; }

        /// <summary>
        /// A node that only groups devices of one kind (it stands for no device).
        /// </summary>
        public bool IfDeviceTypeGroupingNode { get; set; }

        public ObservableCollection<WPFGraphicalReportElement> ChildrenList { get; } = new ObservableCollection<WPFGraphicalReportElement>();

        public int ChildrenCount => ChildrenList.Count;

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { isExpanded = value; RaisePropertyChangedEvent(); }
        }

        /// <summary>
        /// Added since the tree was last shown.
        /// </summary>
        public bool IsNew
        {
            get { return isNew; }
            set { isNew = value; RaisePropertyChangedEvent(); }
        }
    }

    /// <summary>
    /// A device kind of the designer's toolbox.
    /// </summary>
    internal sealed class ToolBoxElement
    {
        public ZENBEZADevices DeviceType { get; set; }

        /// <summary>
        /// A toolbox entry that only groups kinds (it adds no device).
        /// </summary>
        public bool IfDeviceTypeGroupingNode { get; set; }

        public string DeviceName { get; set; }
    }

    /// <summary>
    /// The add-device dialog's view: the device's name, its position and its zone type, and the save.
    /// </summary>
    internal sealed class AddDevice : UserControl
    {
        public AddDevice()
        {
            var model = new App.DeviceEditorViewModel();
            DataContext = model;
            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(Bound(new TextBlock(), TextBlock.TextProperty, "HeaderText"));
            panel.Children.Add(Bound(new TextBlock(), TextBlock.TextProperty, "NameText"));
            panel.Children.Add(Bound(new TextBox(), TextBox.TextProperty, "DeviceName", BindingMode.TwoWay));
            panel.Children.Add(Bound(new TextBlock(), TextBlock.TextProperty, "LocationText"));
            var positions = Bound(new ComboBox(), ItemsControl.ItemsSourceProperty, "PossibleDeviceIndexes");
            Bound(positions, System.Windows.Controls.Primitives.Selector.SelectedIndexProperty, "SelectedIndex", BindingMode.TwoWay);
            Bound(positions, System.Windows.Controls.Primitives.Selector.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);
            panel.Children.Add(positions);
            panel.Children.Add(Bound(new TextBlock(), TextBlock.TextProperty, "ZoneTypeText"));
            var zoneTypes = Bound(new ComboBox(), ItemsControl.ItemsSourceProperty, "PossibleZoneTypes");
            Bound(zoneTypes, System.Windows.Controls.Primitives.Selector.SelectedIndexProperty, "SelectedZoneTypeIndex", BindingMode.TwoWay);
            Bound(zoneTypes, UIElement.IsEnabledProperty, "SettingZoneType");
            panel.Children.Add(zoneTypes);
            var save = Bound(new Button(), ContentControl.ContentProperty, "SaveButtonText");
            save.Click += (sender, e) =>
            {
                model.CommitEditor();
                Window.GetWindow(this)?.Close();
            };
            var cancel = Bound(new Button(), ContentControl.ContentProperty, "CancelText");
            cancel.Click += (sender, e) => Window.GetWindow(this)?.Close();
            panel.Children.Add(save);
            panel.Children.Add(cancel);
            Content = panel;
        }

        private static T Bound<T>(T element, DependencyProperty property, string path, BindingMode mode = BindingMode.OneWay) where T : FrameworkElement
        {
            element.SetBinding(property, new Binding(path) { Mode = mode });
            return element;
        }
    }

    /// <summary>
    /// The designer's view: the report's device tree, the toolbox of device kinds to add to it, and
    /// its commands (save as a picture, edit mode, expand all). A toolbox kind dropped on a tree
    /// node adds a device below it, a tree node dropped on another moves there.
    /// </summary>
    internal sealed class ReportTree : UserControl, IBitmapSource
    {
        public ReportTree()
        {
            var model = new App.ReportToolboxViewModel();
            DataContext = model;
            DevicesTreeView = new TreeView { AllowDrop = true };
            DevicesTreeView.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("InstalledDevicesItemsSource"));
            var node = new FrameworkElementFactory(typeof(TextBlock));
            node.SetBinding(TextBlock.TextProperty, new Binding("DeviceName"));
            DevicesTreeView.ItemTemplate = new HierarchicalDataTemplate(typeof(WPFGraphicalReportElement)) { ItemsSource = new Binding("ChildrenList"), VisualTree = node };
            var expansion = new Style(typeof(TreeViewItem));
            expansion.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay }));
            DevicesTreeView.ItemContainerStyle = expansion;
            DevicesTreeView.Drop += OnDrop;
            DevicesTreeView.PreviewMouseMove += (sender, e) => StartDrag(DevicesTreeView.SelectedItem, e);

            var toolbox = new ListBox { DisplayMemberPath = "DeviceName" };
            toolbox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("DevicesTypesItemsSource"));
            toolbox.PreviewMouseMove += (sender, e) => StartDrag(toolbox.SelectedItem, e);

            var commands = new StackPanel { Orientation = Orientation.Horizontal };
            commands.Children.Add(CommandButton("SaveButtonText", "SaveCommand", null));
            commands.Children.Add(CommandButton("ExpandAllButtonText", "ExpandAllElementsCommand", DevicesTreeView));

            var layout = new DockPanel();
            DockPanel.SetDock(commands, Dock.Top);
            DockPanel.SetDock(toolbox, Dock.Right);
            layout.Children.Add(commands);
            layout.Children.Add(toolbox);
            layout.Children.Add(DevicesTreeView);
            Content = layout;
            model.View = this;
        }

        /// <summary>
        /// The tree of the report's devices.
        /// </summary>
        internal TreeView DevicesTreeView { get; }

        /// <summary>
        /// Whether the last expand-all opened every node (ReportTreeController flips it).
        /// </summary>
        internal bool IsAllExpanded { get; set; }

        /// <summary>
        /// The view as a picture, for the save command.
        /// </summary>
        RenderTargetBitmap IBitmapSource.GetBitmapToWrite()
        {
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)ActualWidth), Math.Max(1, (int)ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            return bitmap;
        }

        private static Button CommandButton(string text, string command, object parameter)
        {
            var button = new Button { CommandParameter = parameter };
            button.SetBinding(ContentControl.ContentProperty, new Binding(text));
            button.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, new Binding(command));
            return button;
        }

        private void StartDrag(object item, System.Windows.Input.MouseEventArgs e)
        {
            if (item != null && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragDrop.DoDragDrop(this, item, DragDropEffects.Copy | DragDropEffects.Move);
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            var model = (App.ReportToolboxViewModel)DataContext;
            var target = ((FrameworkElement)e.OriginalSource).DataContext as WPFGraphicalReportElement;
            if (target == null)
            {
                return;
            }
            if (e.Data.GetData(typeof(ToolBoxElement)) is ToolBoxElement kind)
            {
                model.AddToolboxElement(kind, kind.DeviceName, target);
            }
            else if (e.Data.GetData(typeof(WPFGraphicalReportElement)) is WPFGraphicalReportElement element && element != target)
            {
                model.MoveElement(element, target);
            }
        }
    }
}

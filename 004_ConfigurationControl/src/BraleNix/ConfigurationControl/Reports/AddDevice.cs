// The add-device view (AddDeviceDialogController's AddDevice, hosted by AddDeviceForm), which no family holds in any version
// (036's AddDeviceController names the same view): written in its plainest form from its callers. Its data context is the
// DeviceAddViewModel the controller reads: the free device numbers, the device's name, its zone types, and the save that
// hands the choice to the controller.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace BraleNix.ConfigurationControl.Reports
{
    internal sealed class AddDevice : UserControl
    {
        internal AddDevice()
        {
            var model = new DeviceAddViewModel();
            DataContext = model;

            var header = new TextBlock();
            header.SetBinding(TextBlock.TextProperty, new Binding("HeaderText"));
            var indexes = new ComboBox();
            indexes.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("PossibleDeviceIndexes"));
            indexes.SetBinding(Selector.SelectedIndexProperty, new Binding("SelectedIndex"));
            indexes.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedItem"));
            var name = new TextBox();
            name.SetBinding(TextBox.TextProperty, new Binding("DeviceName"));
            var zoneTypes = new ComboBox();
            zoneTypes.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("PossibleZoneTypes"));
            zoneTypes.SetBinding(Selector.SelectedIndexProperty, new Binding("SelectedZoneTypeIndex"));
            zoneTypes.SetBinding(UIElement.IsEnabledProperty, new Binding("SettingZoneType"));
            var save = new Button();
            save.SetBinding(ContentControl.ContentProperty, new Binding("SaveButtonText"));
            save.Click += (sender, e) =>
            {
                model.CommitEditor();
                Window.GetWindow(this)?.Close();
            };
            var cancel = new Button { IsCancel = true };
            cancel.SetBinding(ContentControl.ContentProperty, new Binding("CancelText"));
            cancel.Click += (sender, e) => Window.GetWindow(this)?.Close();

            var layout = new StackPanel();
            layout.Children.Add(header);
            layout.Children.Add(indexes);
            layout.Children.Add(name);
            layout.Children.Add(zoneTypes);
            layout.Children.Add(save);
            layout.Children.Add(cancel);
            Content = layout;
        }
    }
}

// Joined from BraleNix 004 (BraleNix/ConfigurationControl/Reports/AddDeviceForm.xaml.cs, left out there) into ZENBEZA's report
// designer, on ZENBEZA's add-device controller (AddDeviceController: BraleNix's AddDeviceDialogController), its
// controller under the name ReportTreeController gives it (getPopup).
using System;
using System.Windows;
using ZENBEZA.Utilities;

namespace ZENBEZA.ConfigurationControl.Reports
{
    /// <summary>
    /// Window hosting the add-device view. The caller passes the action that writes the new device
    /// to the report database.
    /// </summary>
    public class AddDeviceForm : Window
    {
        /// <summary>
        /// Static, so it is shared by every instance: creating a second form replaces the
        /// controller the first one returns.
        /// </summary>
        private static AddDeviceController addDeviceVM;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddDeviceForm"/> class.
        /// </summary>
        public AddDeviceForm(Action<int, ZENBEZADevices, string, int, string> addDeviceToDBAction)
        {
            addDeviceVM = new AddDeviceController(addDeviceToDBAction);

            // The window has no XAML content of its own, so the controller's view becomes its
            // content.
            this.AddChild(addDeviceVM.addDeviceView);
            this.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
        }

        internal AddDeviceController getPopup()
        {
            return addDeviceVM;
        }
    }
}

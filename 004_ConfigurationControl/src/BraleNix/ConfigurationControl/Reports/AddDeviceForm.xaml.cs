/*
 * Shows an add-device dialog: the constructor wraps the given callback in an
 * AddDeviceDialogController, sets that controller's addDeviceView as the window's content and
 * sizes the window to fit it.
 */
using System;
using System.Windows;
using BraleNix.Utilities;

namespace BraleNix.ConfigurationControl.Reports
{
    public class AddDeviceForm : Window
    {
        /// <summary>
        /// Static, so each new form overwrites it for every instance.
        /// </summary>
        private static AddDeviceDialogController addDeviceVM;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddDeviceForm"/> class.
        /// </summary>
        public AddDeviceForm(Action<int, ATSDevices, string, int, string> addDeviceToDBAction)
        {
            addDeviceVM = new AddDeviceDialogController(addDeviceToDBAction);

            this.AddChild(addDeviceVM.addDeviceView);
            this.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
        }

        internal AddDeviceDialogController GetDeviceViewModel()
        {
            return addDeviceVM;
        }
    }
}

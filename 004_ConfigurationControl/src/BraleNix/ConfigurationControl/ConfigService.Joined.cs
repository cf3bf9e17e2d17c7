// Members the BraleNix device class (009 DevicePlugin) and the configuration service joined from EvteTix 012 call,
// which 012 keeps in other files: SelectCDC4Device is ZENBEZA 036's (DeviceConfigService), in BraleNix's device names.
using System;
using System.Windows.Forms;
using BraleNix.Utilities;
using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl
{
    public partial interface IConfigService
    {
        /// <summary>
        /// Selects the device the command names (args[0]: its number) in the device list.
        /// </summary>
        void SelectCDC4Device(params object[] args);
    }

    public partial class ConfigService
    {
        public void SelectCDC4Device(params object[] args)
        {
            int deviceNumber = Convert.ToInt32(args[0]);
            // BraleNix's door controllers are DGP devices.
            SelectEntityData?.Invoke(ATSDevices.DgpDev.ToString());
            // Only the first matching item is selected. When nothing matches, the list keeps its
            // current selection.
            foreach (DeviceItemData item in deviceItems.Items)
            {
                if (item.Index == deviceNumber)
                {
                    deviceItems.SelectedItem = item;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Table names of the configuration service (EvteTix 012's Constants).
    /// </summary>
    internal static class Constants
    {
        internal const string OUTPUT_USER_TABLE_NAME = nameof(ATSDevices.OUTPUT_USR);
    }
}

/// <summary>
/// The part's resource texts and images (EvteTix 012's ResourceStrings): the resources are not in the tree, so the
/// image is a blank placeholder and the text its hidden key.
/// </summary>
internal static class ResourceStrings
{
    internal static System.Drawing.Bitmap GetImage3()
    {
        return new System.Drawing.Bitmap(16, 16);
    }

    internal static string GetText15()
    {
        return StringTable.Get(653528555);
    }
}

using System.Drawing;

namespace BraleNix.Config
{
    /// <summary>
    /// Texts and images of the command and control views, from the culture resources. The images are
    /// not in the tree: each comes back as a blank 16x16 placeholder.
    /// </summary>
    public static class ConfigValues
    {
        public static string AccountCodeLabel() { return CultureResources.GetString("AccountCodeLabel"); }
        public static string AlarmAreasFormat() { return CultureResources.GetString("AlarmAreasFormat"); }
        public static string CancelBatteryTest() { return CultureResources.GetString("CancelBatteryTest"); }
        public static string CdcLiftDisabled() { return CultureResources.GetString("CdcLiftDisabled"); }
        public static string CdcLiftEnabled() { return CultureResources.GetString("CdcLiftEnabled"); }
        public static string DoorStatus() { return CultureResources.GetString("DoorStatus"); }
        public static string ForceActivate() { return CultureResources.GetString("ForceActivate"); }
        public static string ForceCancel() { return CultureResources.GetString("ForceCancel"); }
        public static string ForceInactivate() { return CultureResources.GetString("ForceInactivate"); }
        public static string ForcedSetAreasFailed() { return CultureResources.GetString("ForcedSetAreasFailed"); }
        public static string GetCdcAccessText() { return CultureResources.GetString("GetCdcAccessText"); }
        public static string GetCdcSecureText() { return CultureResources.GetString("GetCdcSecureText"); }
        public static string GetConnectionFailedText() { return CultureResources.GetString("GetConnectionFailedText"); }
        public static string GetFailureText() { return CultureResources.GetString("GetFailureText"); }
        public static string GetUserNumberFormat() { return CultureResources.GetString("GetUserNumberFormat"); }
        public static string InvertedWalkTestText() { return CultureResources.GetString("InvertedWalkTestText"); }
        public static string Isolate() { return CultureResources.GetString("Isolate"); }
        public static string PanelNameLabel() { return CultureResources.GetString("PanelNameLabel"); }
        public static string PcConnectText() { return CultureResources.GetString("PcConnectText"); }
        public static string PcDisconnectText() { return CultureResources.GetString("PcDisconnectText"); }
        public static string PhoneNumberError() { return CultureResources.GetString("PhoneNumberError"); }
        public static string PhoneNumberNotSet() { return CultureResources.GetString("PhoneNumberNotSet"); }
        public static string PinError() { return CultureResources.GetString("PinError"); }
        public static string PinNotSet() { return CultureResources.GetString("PinNotSet"); }
        public static string ResetSCKey() { return CultureResources.GetString("ResetSCKey"); }
        public static string SetAreasFailed() { return CultureResources.GetString("SetAreasFailed"); }
        public static string StartBatteryTest() { return CultureResources.GetString("StartBatteryTest"); }
        public static string StatusMissingMessage() { return CultureResources.GetString("StatusMissingMessage"); }
        public static string UnIsolate() { return CultureResources.GetString("UnIsolate"); }
        public static System.Resources.ResourceManager GetResourceManager() { return CultureResources.ResourceManager; }
        public static string aeq() { return CultureResources.GetString("aeq"); }
        public static string agv() { return CultureResources.GetString("agv"); }
        public static string aho() { return CultureResources.GetString("aho"); }
        public static string ahp() { return CultureResources.GetString("ahp"); }
        public static string ahq() { return CultureResources.GetString("ahq"); }
        public static string ajd() { return CultureResources.GetString("ajd"); }
        public static string ajp() { return CultureResources.GetString("ajp"); }
        public static string ajs() { return CultureResources.GetString("ajs"); }

        public static Image Ico16_DB2MotionCrossed() { return new Bitmap(16, 16); }
        public static Image Ico16_DB2MotionEmpty() { return new Bitmap(16, 16); }
        public static Image Ico_Camera() { return new Bitmap(16, 16); }
        public static Image Ico_Door() { return new Bitmap(16, 16); }
        public static Image Ico_GPIO() { return new Bitmap(16, 16); }
        public static Image Ico_Intercom() { return new Bitmap(16, 16); }
        public static Image Ico_Keypad() { return new Bitmap(16, 16); }
        public static Image Ico_Lift() { return new Bitmap(16, 16); }
        public static Image Ico_M() { return new Bitmap(16, 16); }
        public static Image Ico_Printer() { return new Bitmap(16, 16); }
        public static Image RefreshImage() { return new Bitmap(16, 16); }
    }
}

namespace SYTELOR.Config
{
    /// <summary>
    /// Message texts of the panel connection, from the culture resources (written from the callers in
    /// 020's CDC4Connection; a text missing from the resources is shown by its name).
    /// </summary>
    public static class Messages
    {
        public static string BadComms() { return CultureResources.GetString("BadComms"); }
        public static string ConnectionLost() { return CultureResources.GetString("ConnectionLost"); }
        public static string UcsError() { return CultureResources.GetString("UcsError"); }
        public static string FirmwareDowngradeWarning() { return CultureResources.GetString("FirmwareDowngradeWarning"); }
        public static string FirmwareUpgradeFromDb() { return CultureResources.GetString("FirmwareUpgradeFromDb"); }

        // The texts of 020's panel commands (PropertyUpdater, PanelCommandBase and its commands).
        public static string GetConnectionErrorFormat() { return CultureResources.GetString("ConnectionErrorFormat"); }
        public static string GetDefaultProfileDescription() { return CultureResources.GetString("DefaultProfileDescription"); }
        public static string GetLocalizedTexts() { return CultureResources.GetString("LocalizedTexts"); }
        public static string CRLSWLS { get { return CultureResources.GetString("CRLSWLS"); } }
        public static string AlreadyLoaded { get { return CultureResources.GetString("AlreadyLoaded"); } }
        public static string MaskZero { get { return CultureResources.GetString("MaskZero"); } }
        public static string ErrorMsg { get { return CultureResources.GetString("ErrorMsg"); } }
    }
}

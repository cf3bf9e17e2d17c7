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
    }
}

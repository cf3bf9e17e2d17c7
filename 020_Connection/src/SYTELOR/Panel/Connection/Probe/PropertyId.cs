namespace SYTELOR.Panel.Connection.Probe
{
    /// <summary>
    /// Message and property identifiers of the probe exchange, as the driver file names them.
    /// </summary>
    internal static class PropertyId
    {
        internal const string Login = "Login";
        internal const string NODE_ADDRESS = "NODE_ADDRESS";
        internal const string FACTORY_CONTROLLER_MODE = "FACTORY_CONTROLLER_MODE";
        internal const string FACTORY_CONTROLLER_PASSWORD = "FACTORY_CONTROLLER_PASSWORD";
        internal const string VersionName = "VersionName";
        internal const string UNIT_SERIAL_NUMBER = "UNIT_SERIAL_NUMBER";
        internal const string CURRENT_NODE_TYPE = "CURRENT_NODE_TYPE";
    }
}

namespace UdPluginApi.Data
{
    /// <summary>
    /// None is zero.
    /// </summary>
    public enum UdConnectionType
    {
        None,
        Server,
        Client,
        // CDC4 (023): a telephone line.
        Telco
    }
}

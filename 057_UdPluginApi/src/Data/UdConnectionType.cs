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
        Telco,
        // Classic (026): the panel called in, the host called out.
        Incoming = Server,
        Outgoing = Client
    }
}

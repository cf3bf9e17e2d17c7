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
        // CDC4 (020): a local link (the fixed local password is tried first).
        Local,
        // Classic (026): the panel called in, the host called out.
        Incoming = Server,
        Outgoing = Client
    }
}

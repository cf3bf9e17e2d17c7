namespace UdPluginApi.Data
{
    /// <summary>
    /// None is zero.
    /// </summary>
    public enum UdConnectionMode
    {
        None,
        Stream,
        Datagrams
    }
}

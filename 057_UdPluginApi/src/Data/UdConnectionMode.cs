namespace UdPluginApi.Data
{
    /// <summary>
    /// None is zero.
    /// </summary>
    public enum UdConnectionMode
    {
        None,
        Stream,
        Datagrams,
        // CDC4 (023): no usable connection, a serial neighbour link, a direct link-up.
        Invalid = None,
        Neighbor = Datagrams + 1,
        DirectLinkup
    }
}

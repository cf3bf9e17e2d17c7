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
        DirectLinkup,
        // Classic (026/029): a link through a UD5 receiver, a direct Classic link, and no link (interactive creation).
        UD5Series = Datagrams,
        ClassicSeries = Stream,
        Interactive = None,
        // ZENBEZA (040): a device without a usable connection.
        Offline = None
    }
}

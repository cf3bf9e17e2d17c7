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
        // CDC4 (020, 023): CDC4Connection's and PanelDevice's names for the neighbour link, the direct link-up and no link.
        Network = Neighbor,
        Direct = DirectLinkup,
        Disconnected = None,
        // Classic (026/029): a link through a UD5 receiver, a direct Classic link, and no link (interactive creation).
        UD5Series = Datagrams,
        ClassicSeries = Stream,
        Interactive = None,
        // BraleNix (009): a link of the service's online session, which device creation doesn't probe.
        // EvteTix (010): a client-mode stream link, and an online (not probed) link.
        ClientMode = Stream,
        Online = DirectLinkup + 1,
        // ZENBEZA (040): a device without a usable connection.
        Offline = None,

        // BraleNix (009): a client-mode link, as EvteTix's ClientMode.
        Client = ClientMode,
        // IXRIREL (001): a connection with no panel behind it, and the panel's serial (USB CDC) stream.
        Virtual = None,
        RS232 = Stream
    }
}

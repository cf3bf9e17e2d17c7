namespace UdPluginApi
{
    /// <summary>
    /// None is zero and therefore the default when no communication type is set.
    /// </summary>
    public enum UdCommunicationType
    {
        None,
        NAce,
        Direct,
        Probe,
        // EvteTix's [UdPlugin] name for a probe plug-in (010 serves IUdProbe and carries [UdProbe])
        PullManual = Probe,
        // 001's [UdPlugin] name for its probe plug-in (it serves IUdProbe and carries [UdProbe],
        // reaching the panel over USB); no other member follows from it
        Usb = Probe,
        // CDC4's [UdPlugin] name for its probe plug-in (it serves IUdProbe, reaching the panel over a serial or network link)
        Serial = Probe,
        // Classic's [UdPlugin] name for a probe plug-in (it serves IUdProbe)
        Test = Probe,
        // BraleNix's [UdPlugin] name for a probe plug-in (009 serves IUdProbe)
        ActiveUd2 = Probe
    }
}

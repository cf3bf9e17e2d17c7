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
        // EvteTix's [UdPlugin] name for a probe plug-in (010 serves IUdProbe and carries
        // [UdProbe]); Serial keeps its number.
        PullManual = Probe,
        Serial = Probe + 2,
        // Classic's [UdPlugin] name for a probe plug-in (it serves IUdProbe)
        Test = Probe
    }
}

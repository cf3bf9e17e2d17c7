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
        PullManual,
        Serial
    }
}

namespace UdPluginApi.Data
{
    /// <summary>
    /// None is zero.
    /// </summary>
    public enum UdGuiType
    {
        None,
        WinForms,
        Gui = WinForms
    }
}

namespace UdPluginApi.Data
{
    /// <summary>
    /// None is zero.
    /// </summary>
    public enum UdGuiType
    {
        None,
        WinForms,
        Gui = WinForms,
        // Classic (029): the WinForms host control, and a managed (WPF) view it refuses.
        Console = WinForms,
        Managed,
        // EvteTix (010 GuiProvider).
        View,
        Edit
    }
}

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
        // CDC4 (023): its configuration view is the WinForms control; the main (managed) view it refuses.
        Configuration = WinForms,
        Main = Managed,
        // EvteTix (010 GuiProvider).
        View,
        Edit,

        // BraleNix (009 GuiProvider): the WinForms host control, and the managed view it refuses.
        DeviceManager = WinForms,
        Control = Managed,
        // IXRIREL (001 GuiProvider): the WinForms host control, and a managed view it refuses.
        Features = WinForms,
        UserInterface = Managed
    }
}

// The rest of SettingsDialog, written from its calls: the kinds of file its options are set for.
internal sealed partial class SettingsDialog
{
    /// <summary>
    /// What the options are set for: a driver, a zip package or an osx package.
    /// </summary>
    internal enum DialogMode
    {
        driver,
        zip,
        osx,
    }
}

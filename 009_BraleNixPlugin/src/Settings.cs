/// <summary>
/// Names and values of the host settings DefaultParameterProvider answers, written from it. Their text is
/// named nowhere in the tree (the host asks by hidden names), so each constant holds its own member name:
/// no host setting matches them, and only DEVELOP_OPT and ENCRYPT_DATA_STORAGE are answered.
/// </summary>
internal static class Settings
{
    internal const string pathDriver = "pathDriver";
    internal const string pathResource = "pathResource";
    internal const string newAPI = "newAPI";
    internal const string slotContact = "slotContact";
    internal const string panelResetConfigPanel = "panelResetConfigPanel";
    internal const string panelResetConfigOffline = "panelResetConfigOffline";
    internal const string pathDriverValue = "pathDriverValue";
    internal const string pathResourceValue = "pathResourceValue";
}

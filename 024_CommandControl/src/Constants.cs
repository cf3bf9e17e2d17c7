/// <summary>
/// The file names and dialog settings of the status column chooser, whose choices are kept in the
/// user's documents folder.
/// </summary>
internal static class Constants
{
    /// <summary>
    /// Folder and file name.
    /// </summary>
    internal const string STR_USER_CONFIGURATION_PATH = "{0}\\{1}";

    internal const string STR_FILE_CONFIGURATION_SERIAL_WALK_TEST_RESULT = "ClassicDeviceStatus.dat";

    internal const string STR_FILE_CONFIGURATION_SERIAL_WALK_TEST_RESULT_SAVE = "ClassicDeviceStatus.sav";

    internal const string STR_FILE_CONFIGURATION_EXTENSION_SAVE = "sav";

    internal const string STR_FILE_CONFIGURATION_XML_FILTER = "(*.sav)|*.sav|(*.*)|*.*";
}

/// <summary>
/// The forms opened for each command, by command identifier.
/// </summary>
internal static class ExHelper
{
    internal static readonly System.Collections.Generic.Dictionary<int, System.Windows.Forms.Form> OwnerHandles =
        new System.Collections.Generic.Dictionary<int, System.Windows.Forms.Form>();
}

/// <summary>
/// Image keys of the walk-test list.
/// </summary>
internal static class ResourceImagesMif
{
    internal const string ImageButtonOk = "ImageButtonOk";
}

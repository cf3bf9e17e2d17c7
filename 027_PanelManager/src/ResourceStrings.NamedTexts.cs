/// <summary>
/// The named texts of ResourceStrings, looked up by their names.
/// </summary>
internal sealed partial class ResourceStrings
{
  internal static string LogFormatBackupDeviceFail()
  {
    return GetResourceManager().GetString("LogFormatBackupDeviceFail", culture);
  }

  internal static string ErrorInvalidVersion()
  {
    return GetResourceManager().GetString("ErrorInvalidVersion", culture);
  }

  internal static string ErrorUnsupportedVersion()
  {
    return GetResourceManager().GetString("ErrorUnsupportedVersion", culture);
  }

  internal static string ErrorPanelNotSupported()
  {
    return GetResourceManager().GetString("ErrorPanelNotSupported", culture);
  }

  internal static string LogFormatUnknownFileLoadFail()
  {
    return GetResourceManager().GetString("LogFormatUnknownFileLoadFail", culture);
  }

  internal static string ErrorCustomDescMessageValue()
  {
    return GetResourceManager().GetString("ErrorCustomDescMessageValue", culture);
  }

  internal static string ErrorCustomDescMessageNoValue()
  {
    return GetResourceManager().GetString("ErrorCustomDescMessageNoValue", culture);
  }

  internal static string ErrorInvalidFile()
  {
    return GetResourceManager().GetString("ErrorInvalidFile", culture);
  }

  internal static string MismatchedTemplateName()
  {
    return GetResourceManager().GetString("MismatchedTemplateName", culture);
  }
}

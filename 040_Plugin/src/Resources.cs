using ZENBEZA.Config;

/// <summary>
/// The plug-in's localized texts. Its resource table is not in the tree: each text is read by its
/// name from the family's culture resources (041), which give the name itself where the table has none.
/// </summary>
internal static class Resources
{
    internal static string Err_AssociatedDeviceIDTitle => CultureResources.GetString("Err_AssociatedDeviceIDTitle");
    internal static string Err_DuplicateHwIdTitle => CultureResources.GetString("Err_DuplicateHwIdTitle");
    internal static string Err_PhisicalDeviceIDTitle => CultureResources.GetString("Err_PhisicalDeviceIDTitle");
    internal static string FileLoad_BoardModelDefinition => CultureResources.GetString("FileLoad_BoardModelDefinition");
    internal static string FileLoad_FileStructureCorrupted => CultureResources.GetString("FileLoad_FileStructureCorrupted");
    internal static string FileLoad_IR_Panel_wrong_version => CultureResources.GetString("FileLoad_IR_Panel_wrong_version");
    internal static string ManagerDescription => CultureResources.GetString("ManagerDescription");
    internal static string ReceiverButtonParameters => CultureResources.GetString("ReceiverButtonParameters");
    internal static string ReceiverScheduledTask => CultureResources.GetString("ReceiverScheduledTask");
    internal static string ReceiverScheduledTaskHint => CultureResources.GetString("ReceiverScheduledTaskHint");
    internal static string ReceiverScriptError => CultureResources.GetString("ReceiverScriptError");
    internal static string ReceiverScriptErrorHint => CultureResources.GetString("ReceiverScriptErrorHint");
    internal static string ReceiverTriggeredPulse => CultureResources.GetString("ReceiverTriggeredPulse");
    internal static string ReceiverTriggeredPulseHint => CultureResources.GetString("ReceiverTriggeredPulseHint");
    internal static string ReceiverTriggeredTresspassAlarm => CultureResources.GetString("ReceiverTriggeredTresspassAlarm");
    internal static string ReceiverTriggeredTresspassAlarmHint => CultureResources.GetString("ReceiverTriggeredTresspassAlarmHint");
    internal static string cmdReadAndVerifyCommand => CultureResources.GetString("cmdReadAndVerifyCommand");
    internal static string cmdReadAndVerifyCommandDesc => CultureResources.GetString("cmdReadAndVerifyCommandDesc");
    internal static string cmdWriteCommand => CultureResources.GetString("cmdWriteCommand");
    internal static string cmdWriteCommandDesc => CultureResources.GetString("cmdWriteCommandDesc");
    internal static string WarningConnectingDifferentModel => CultureResources.GetString("WarningConnectingDifferentModel");
    internal static string WarningDifferentSerialNumber => CultureResources.GetString("WarningDifferentSerialNumber");

    internal static string GetAssociateHint() => CultureResources.GetString("GetAssociateHint");
    internal static string GetAssociateText() => CultureResources.GetString("GetAssociateText");
    internal static string GetDownloadDescription() => CultureResources.GetString("GetDownloadDescription");
    internal static string GetDownloadHint() => CultureResources.GetString("GetDownloadHint");
    internal static string GetDownloadText() => CultureResources.GetString("GetDownloadText");
    internal static string GetGenerateC4UsersDescription() => CultureResources.GetString("GetGenerateC4UsersDescription");
    internal static string GetGenerateC4UsersHint() => CultureResources.GetString("GetGenerateC4UsersHint");
    internal static string GetGenerateC4UsersText() => CultureResources.GetString("GetGenerateC4UsersText");
    internal static string GetImageFormatName() => CultureResources.GetString("GetImageFormatName");
    internal static string GetInfoHint() => CultureResources.GetString("GetInfoHint");
    internal static string GetInfoText() => CultureResources.GetString("GetInfoText");
    internal static string GetPluginName() => CultureResources.GetString("GetPluginName");
    internal static string UploadConditionHint() => CultureResources.GetString("UploadConditionHint");
    internal static string UploadConditionText() => CultureResources.GetString("UploadConditionText");
    internal static string aab() => CultureResources.GetString("aab");
    internal static string aad() => CultureResources.GetString("aad");
    internal static string vv() => CultureResources.GetString("vv");
    internal static string vx() => CultureResources.GetString("vx");
    internal static string yj() => CultureResources.GetString("yj");
    internal static string zf() => CultureResources.GetString("zf");
    internal static string zg() => CultureResources.GetString("zg");
}

using UdPluginApi.Plugin;


/// <summary>
/// The device jobs the commands run, one member for each; several take the command's argument
/// array.
/// </summary>
internal interface ICommandSink
{

    void ShowNewConfigurationView();

    void ShowConfigurationView();

    void SelectConfigurationDevice(
        object[] arguments);

    void ShowLog();

    void UploadLog();

    void ShowCommandAndControl();

    void UploadConfiguration();

    void DownloadConfiguration();

    void SelectFirmwareFile();

    void UpgradeFirmware(
        object[] arguments);

    void RunArmAll(
        object[] arguments);

    void RunDisarmAll(
        object[] arguments);

    void AskPanelIdChange();

    void ChangePanelIdAndPathKey(
        object[] arguments);
}

using UdPluginApi.Plugin;


/// <summary>
/// Each command has a no-argument form and, for several of them, a "With" form that takes an
/// argument array.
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

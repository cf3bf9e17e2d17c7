/// <summary>
/// What a menu command runs on: the device session (ClassicDevice) the host asks to execute a
/// command. The members are the ones MenuCommand's commands call; ClassicDevice.CommandContext.cs tells which
/// command runs each of the session's views and transfers.
/// </summary>
internal interface CommandContext
{
    void ShowConfigurationView();

    void StartBackgroundTransfer(object[] args);

    void StartFullUpload();

    void CreateRestorePoint(object[] args);

    void RunDisarmAllScript(object[] args);

    void ShowRestorePointComparison(object[] args);

    void StartLogUpload();

    void RunArmAllScript(object[] args);

    void ShowDiagnostics();

    void ShowPluginControl();

    void ShowLogView();

    void ShowFilteredLogView(object[] parameters);

    void StartFullDownload(bool sectionMemory);

    void StartAllDownload(bool sectionMemory, object[] parameters);
}

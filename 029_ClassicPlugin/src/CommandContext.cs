/// <summary>
/// What a menu command runs on: the device session (ClassicDevice) the host asks to execute a
/// command. The members are the ones MenuCommand's commands call; ClassicDevice.CommandContext.cs tells which of
/// the session's views and transfers each short name runs.
/// </summary>
internal interface CommandContext
{
    void Open();

    void Open(object[] args);

    void Clear();

    void Clear(object[] args);

    void Save(object[] args);

    void Import(object[] args);

    void Export();

    void Export(object[] args);

    void ShowDiagnostics();

    void ShowPluginControl();

    void ShowLogView();

    void ShowFilteredLogView(object[] parameters);

    void StartFullDownload(bool sectionMemory);

    void StartAllDownload(bool sectionMemory, object[] parameters);
}

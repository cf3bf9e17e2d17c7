// The device class's entry points that the plug-in's commands (DeviceEntry) run. No file of the
// tree declares it: written from DevicePlugin's implementations (its explicit ICommandSink members,
// and ShowConfiguration/Pause, the two views it offers publicly).
internal interface ICommandSink
{
    void ShowConfiguration();

    void Pause();

    void Stop4();

    void SelectDevices(object[] args);

    void CloseDiagnostics();

    void ResetState();

    void Transfer();

    void Abort();

    void Load();

    void Stop2(object[] args);

    void Pause(object[] args);

    void TransferConfiguration(object[] args);

    void ResetState(object[] args);

    void Save();

    void Open();

    void Transfer(object[] args);

    void Abort(object[] args);

    void Close();

    void Connect();

    void SynchronizeConfiguration(bool encrypt);

    void Disconnect3();

    void Rewind();

    void Stop3(bool encrypt);

    void Initialize();

    void Shutdown();

    void ChangeCredentials(string combined);

    void Clear();

    void Erase();

    void Verify();

    void Load(object[] args);

    void Wait();

    void Compare();

    void Save(object[] args);

    void Open(object[] args);

    void Close(object[] args);

    void Connect(object[] args);

    void Disconnect2(object[] args);

    void Ping();

    void Rewind(object[] args);

}

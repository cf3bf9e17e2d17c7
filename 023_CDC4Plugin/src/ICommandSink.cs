using UdPluginApi.Plugin;


/// <summary>
/// Each command has a no-argument form and, for several of them, a "With" form that takes an
/// argument array.
/// </summary>
internal interface ICommandSink
{

    void Start2();

    void Stop2();

    void StartWith(
        object[] arguments);

    void Run();

    void Apply();

    void Cancel2();

    void Flush();

    void Maintain();

    void Close();

    void StopWith(
        object[] arguments);

    void RunWith(
        object[] arguments);

    void ResumeWith(
        object[] arguments);

    void AddDevice();

    void CancelWith(
        object[] arguments);
}

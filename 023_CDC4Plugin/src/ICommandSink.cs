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

    void Pause2();

    void Resume2();

    void Cancel2();

    void Flush();

    void Reset2();

    void Close();

    void StopWith(
        object[] arguments);

    void PauseWith(
        object[] arguments);

    void ResumeWith(
        object[] arguments);

    void Refresh2();

    void CancelWith(
        object[] arguments);
}

/// <summary>
/// Declares sixteen status operations with opaque names, five of them taking a bool or an argument
/// array; PanelPlugin implements all of them.
/// </summary>
public interface IStatusSink
{
    void Start2();
    void Write5();
    void Log4();
    void Write4(bool restore);
    void Stop2();
    void Pause();
    void Log3(bool restore);
    void SaveReport();
    void Reset();
    void Write3(object[] args);
    void Resume();
    void Close();
    void Cancel2();
    void Refresh();
    void Log2(object[] args);
    void Notify(object[] args);
}

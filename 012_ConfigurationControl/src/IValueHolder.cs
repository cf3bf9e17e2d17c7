/// <summary>
/// Holds a value that can be checked for readiness, read and reset.
/// </summary>
internal interface IValueHolder
{
    bool IsReady();
    object GetValue();
    void Reset();
}

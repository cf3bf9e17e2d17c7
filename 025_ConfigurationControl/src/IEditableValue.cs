/// <summary>
/// A value that can report whether it was modified, give its current value, and apply it.
/// </summary>
internal interface IEditableValue
{
    bool IsModified();

    object GetCurrentValue();

    void Apply();
}

/// <summary>
/// Supplies a fixed device query format to the inherited device selector editor.
/// </summary>
sealed class DefaultTitle : DeviceSelectorEditor2
{
    protected override string GetDeviceQueryFormat()
    {
        return StringTable.GetString2(908977609);
    }
}

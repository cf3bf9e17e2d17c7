/// <summary>
/// Device selector editor using the default caption and its own query format.
/// </summary>
internal sealed class SecondaryTitle : DeviceSelectorEditor2
{
    protected override string GetDeviceQueryFormat()
    {
        return StringTable.GetString2(908976197);
    }
}

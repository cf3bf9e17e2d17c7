/// <summary>
/// Passes a looked-up string to DeviceListEditor and uses "ButtonsEditor.Stay" as its query.
/// </summary>
internal sealed class SensorTableDialog : DeviceListEditor
{
    public SensorTableDialog() : base(StringLookup.Lookup(653567657))
    {
    }

    protected override string GetDeviceQuery()
    {
        return "ButtonsEditor.Stay";
    }
}

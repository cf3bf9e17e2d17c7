/// <summary>
/// Supplies "ButtonsEditor.Schedule" as the device query for DeviceListEditor.
/// </summary>
internal sealed class DeviceTableDialog : DeviceListEditor
{
    protected override string GetDeviceQuery()
    {
        return "ButtonsEditor.Schedule";
    }
}

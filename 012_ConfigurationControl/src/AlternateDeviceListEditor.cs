/// <summary>
/// Same editor as DeviceListEditor, but it lists the devices returned by the alternate query.
/// </summary>
internal sealed class AlternateDeviceListEditor : DeviceListEditor
{
    public AlternateDeviceListEditor()
    {
    }

    protected override string GetDeviceQuery()
    {
        return "SelectAvailable4NewAction";
    }
}

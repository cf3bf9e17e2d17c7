
/// <summary>
/// Supplies the base editor with the query that lists company door devices.
/// </summary>
internal sealed class DoorGroupScheduleQuery : DeviceListEditor
{
    protected override string GetDeviceQuery()
    {
        return Literals.DbQuery.SelectDoorsCompanyDevices;
    }
}

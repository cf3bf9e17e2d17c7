/// <summary>
/// Supplies DeviceListEditor with a fixed query text looked up through StringLookup; nothing else
/// is overridden.
/// </summary>
internal sealed class NamedItem : DeviceListEditor
{
    public NamedItem()
    {
    }

    protected override string GetDeviceQuery()
    {
        return StringLookup.Lookup(653554381);
    }
}

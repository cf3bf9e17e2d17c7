/// <summary>
/// One function slot's mapped record ids (Low and High), keyed by Index; written from DeviceMappingEditor's
/// subclasses (DeviceDataLoader, DeviceLinkStore) and DeviceSelectionForm2, which read and fill it.
/// </summary>
internal sealed class SlotValues
{
    public SlotValues(int index, int? low, int? high)
    {
        Index = index;
        Low = low;
        High = high;
    }

    public int Index { get; private set; }

    public int? Low { get; set; }

    public int? High { get; set; }
}

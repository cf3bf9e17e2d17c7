/// <summary>
/// Record of kind 2 for ByteGenerator that holds a flag byte, a label, two single ConnectionState
/// values and two ConnectionState arrays, each behind a plain getter and setter. HasBitOne and
/// HasBitTwo test the two lowest bits of the flag byte through GetFlags; flags 3 makes both true,
/// flags 2 only HasBitTwo. The array getters return the stored arrays themselves, so callers share
/// them.
/// </summary>
internal sealed class DeviceRecord : ByteGenerator
{
    private byte flags;
    private ConnectionState primary;
    private string label;
    private ConnectionState[] items;
    private ConnectionState[] secondaryItems;
    private ConnectionState secondary;

    public byte GetFlags()
    {
        return flags;
    }

    public void SetFlags(byte value)
    {
        flags = value;
    }

    public bool HasBitTwo()
    {
        return (GetFlags() & 2) != 0;
    }

    public bool HasBitOne()
    {
        return (GetFlags() & 1) != 0;
    }

    public ConnectionState GetPrimary()
    {
        return primary;
    }

    public void SetPrimary(ConnectionState value)
    {
        primary = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public ConnectionState[] GetItems()
    {
        return items;
    }

    public void SetItems(ConnectionState[] value)
    {
        items = value;
    }

    public ConnectionState[] GetSecondaryItems()
    {
        return secondaryItems;
    }

    public void SetSecondaryItems(ConnectionState[] value)
    {
        secondaryItems = value;
    }

    public ConnectionState GetSecondary()
    {
        return secondary;
    }

    public void SetSecondary(ConnectionState value)
    {
        secondary = value;
    }

    public override byte RecordKind
    {
        get { return 2; }
    }
}

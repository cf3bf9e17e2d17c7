/// <summary>
/// List item whose ToString returns the caption, so list controls display the caption while the
/// code keeps the index.
/// </summary>
internal sealed class DeviceEntry
{
    private int deviceIndex;
    private string caption;

    internal DeviceEntry(int deviceIndex, string caption)
    {
        this.deviceIndex = deviceIndex;
        this.caption = caption;
    }

    public int DeviceIndex
    {
        get { return deviceIndex; }
    }

    public override string ToString()
    {
        return this.caption;
    }

    public string Caption
    {
        get { return this.caption; }
    }

    // Written from TableLayoutBuilder's device-point combo (its value and display members and its filter): the index is the
    // point's address, 256 points to a network, as the builder's own address arithmetic counts them.
    public int addressWithZero
    {
        get { return deviceIndex; }
    }

    public string NameAndAddress
    {
        get { return caption; }
    }

    public int network
    {
        get { return deviceIndex / 256; }
    }

    public int pointNumber
    {
        get { return deviceIndex % 256; }
    }
}

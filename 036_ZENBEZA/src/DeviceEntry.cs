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
}

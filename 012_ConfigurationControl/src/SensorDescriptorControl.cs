/// <summary>
/// Configures the base device list editor with one looked-up string passed to its constructor and
/// another returned as the device query.
/// </summary>
internal sealed class SensorDescriptorControl : DeviceListEditor
{
    public SensorDescriptorControl()
        : base(StringLookup.Lookup(653551992))
    {
    }

    protected override string GetDeviceQuery()
    {
        return StringLookup.Lookup(653554251);
    }
}

/// <summary>
/// Holds a device's id, index and label; ToString shows the localized "Device" word, the index, a
/// colon and the label.
/// </summary>
internal struct DeviceInfo
{
    public int Id;
    public int Index;
    public string Label;

    public DeviceInfo(int id, int index, string label)
    {
        Id = id;
        Index = index;
        Label = label;
    }

    public override string ToString()
    {
        return string.Format("{0} {1}: {2}", BraleNix.Config.CultureResources.GetString("Device"), Index, Label);
    }
}

/// <summary>
/// How the device list of the status view is filled: from the selected device's index, the
/// records with names, the enabled records (by id), or a range of numbers.
/// </summary>
internal enum DeviceSelection
{
    FromDeviceIndex,
    WithNames,
    WithId,
    Range
}

/// <summary>
/// Item pairing a selection mode with display text; ToString returns the label so list controls
/// show it.
/// </summary>
internal sealed class DeviceItem
{
    private readonly DeviceSelection selection;
    private readonly string label;

    internal DeviceItem(DeviceSelection selection, string label)
    {
        this.selection = selection;
        this.label = label;
    }

    internal DeviceSelection GetSelection() => selection;

    public override string ToString() => label;
}

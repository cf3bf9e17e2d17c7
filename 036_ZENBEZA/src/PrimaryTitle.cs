/// <summary>
/// Device selector editor with a fixed caption and its own query format.
/// </summary>
internal sealed class PrimaryTitle : DeviceSelectorEditor2
{
    public PrimaryTitle()
        : base(StringTable.GetString2(908968801))
    {
    }

    protected override string GetDeviceQueryFormat()
    {
        return StringTable.GetString2(908977407);
    }
}

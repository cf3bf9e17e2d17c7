/// <summary>
/// Supplies its device query format to DeviceSelectorEditor2 from the string table.
/// </summary>
internal sealed class DescriptionProvider : DeviceSelectorEditor2

{

    protected override string GetDeviceQueryFormat()

    {

        return StringTable.GetString2(908976154);

    }

}

using ZalvaRel.Configuration;
using System.Windows.Forms;

internal sealed class DisabledFieldDefaults: AlarmKeyEditor
{
    public DisabledFieldDefaults()
    {
    }

    /// <summary>
    /// Unlike EnabledFieldDefaults, this sets lastItem to 255 and listEditable to false and leaves firstItem untouched.
    /// </summary>
    protected override void ApplyDisabledDefaults(ZalvaRel.Configuration.TTableData tableData, System.Data.IDbCommand command)
    {
        maxCheckedItems = 255;
        lastItem = 255;
        selectCaption = Classic.Config.CultureResources.GetString(StringTable.ni(-593030497)) + StringTable.ni(-593027087);
        willBeSelectedCaption = Classic.Config.CultureResources.GetString(StringTable.ni(-593031871));
        listEditable = false;
    }
}

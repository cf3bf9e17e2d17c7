using ZalvaRel.Configuration;
using System.Windows.Forms;

internal sealed class DisabledFieldDefaults: AlarmKeyEditor
{
    public DisabledFieldDefaults()
    {
    }

    /// <summary>
    /// Unlike EnabledFieldDefaults, this sets fg to 255 and fj to false and leaves ff untouched.
    /// </summary>
    protected override void ApplyDisabledDefaults(ZalvaRel.Configuration.TTableData tableData, System.Data.IDbCommand command)
    {
        fe = 255;
        fg = 255;
        fh = Classic.Config.CultureResources.GetString(StringTable.ni(-593030497)) + StringTable.ni(-593027087);
        fi = Classic.Config.CultureResources.GetString(StringTable.ni(-593031871));
        fj = false;
    }
}

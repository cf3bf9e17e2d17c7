using ZalvaRel.Configuration;

internal sealed class EnabledFieldDefaults: StandardItemTemplate
{
    public EnabledFieldDefaults()
    {
    }

    /// <summary>
    /// The enabled variant sets ff to 1 and fj to true.
    /// </summary>
    protected override void ApplyDefaults(ZalvaRel.Configuration.TTableData tableData, System.Data.IDbCommand command)
    {
        fe = 255;
        ff = 1;
        fg = 138;
        fh = Classic.Config.CultureResources.GetString(StringTable.ni(-593027189)) + StringTable.ni(-593027087);
        fi = Classic.Config.CultureResources.GetString(StringTable.ni(-593031871));
        fj = true;
    }
}

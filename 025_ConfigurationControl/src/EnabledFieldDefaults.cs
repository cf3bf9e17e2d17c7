/*
 * Supplies fixed list settings to a StandardItemTemplate: at most 255 checked items, items running
 * from 1 to 138, and localized selection captions.
 */
using ZalvaRel.Configuration;

internal sealed class EnabledFieldDefaults: StandardItemTemplate
{
    public EnabledFieldDefaults()
    {
    }

    /// <summary>
    /// The enabled variant sets firstItem to 1 and listEditable to true.
    /// </summary>
    protected override void ApplyDefaults(ZalvaRel.Configuration.TTableData tableData, System.Data.IDbCommand command)
    {
        maxCheckedItems = 255;
        firstItem = 1;
        lastItem = 138;
        // The select caption is localized text followed by a fixed string-table suffix.
        selectCaption = Classic.Config.CultureResources.GetString(StringTable.ni(-593027189)) + StringTable.ni(-593027087);
        willBeSelectedCaption = Classic.Config.CultureResources.GetString(StringTable.ni(-593031871));
        listEditable = true;
    }
}

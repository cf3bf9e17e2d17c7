/*
 * Lays out the panel form rows with two state-name combo boxes, filled from the RevPointStateStr
 * type, and two value combo boxes for Icon and DisableInSummaryReport.
 */
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;

/// <summary>Fills the form rows: two state names and two options</summary>
internal sealed class PanelRowInitializer : TableFormBase, IFormPopulator
{
    public void FillRowDefaults(IDbCommand comm, TableLayoutPanel tb, TypeMaker tm, TextBox[] tbx, int pnlId)
    {
        Initialize(pnlId, comm, tb, 2, 7);
        var stateStr = tm.GetDefType("RevPointStateStr");
        // Only text boxes 0, 1, 5 and 6 are used, so tbx needs at least seven entries.
        AddEnumComboBox(tb, "PointState1Name", 2, stateStr, tbx[0]);
        AddEnumComboBox(tb, "PointState0Name", 3, stateStr, tbx[1]);
        AddValueComboBox(tb, "Icon", 5, ValueSourceKind.Default, tbx[5]);
        AddValueComboBox(tb, "DisableInSummaryReport", 6, ValueSourceKind.Default, tbx[6]);
    }
}

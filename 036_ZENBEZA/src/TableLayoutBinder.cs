/*
 * Initializes the table layout for the given drop-down table and adds one bit combo box bound to
 * the sixth text box, so inputFields needs at least six entries.
 */
using System.Windows.Forms;
using System.Data;
using ZalvaRel.Configuration;

internal sealed class TableLayoutBinder : TableLayoutBuilder, ILayoutBinder
{
    public TableLayoutBinder() { }

    public void BindControls(IDbCommand dbCommand, TableLayoutPanel panel, TypeMaker typeMaker, TextBox[] inputFields, int dropDownTableID)
    {
        Initialize(dropDownTableID, dbCommand, panel, 2, 1);
        AddBitComboBox(panel, "FtUr_Group1", 0, default(ValueScaleKind), inputFields[5]);
    }
}

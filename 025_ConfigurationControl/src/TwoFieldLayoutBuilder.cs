/*
 * Calls SetupGrid with 2 and 1, stores the command and device index on the base, then adds one
 * lookup combo box at position 0, tied to textBoxes[5]. textBoxes needs at least six entries.
 */
using Classic.ConfigurationControl.DGP;
using ZalvaRel.Configuration;

internal sealed class TwoFieldLayoutBuilder: FieldPanelBuilder, ITypeEditorBuilder
{
    public TwoFieldLayoutBuilder()
    {
    }

    public void BuildEditors(System.Data.IDbCommand command, System.Windows.Forms.TableLayoutPanel panel, ZalvaRel.Configuration.TypeMaker typeMaker, System.Windows.Forms.TextBox[] textBoxes, int deviceIndex)
    {
        SetupGrid(panel, 2, 1);
        this.dbCommand = command;
        this.deviceIndex = deviceIndex;
        AddLookupComboBox(panel, StringTable.ni(-593019223), 0, default(FieldPanelBuilder.ComboSourceKind), textBoxes[5]);
    }
}

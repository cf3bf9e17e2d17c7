/*
 * Calls SetupGrid with 2 and 2, stores the command and device index on the base, then adds an enum
 * combo box at position 0, fed by a TypeMaker type and tied to textBoxes[2], and a lookup combo
 * box at position 1 tied to textBoxes[5]. textBoxes needs at least six entries.
 */
using Classic.ConfigurationControl.DGP;
using ZalvaRel.Configuration;

internal sealed class ThreeFieldLayoutBuilder: FieldPanelBuilder, ITypeEditorBuilder
{
    public ThreeFieldLayoutBuilder()
    {
    }

    public void BuildEditors(System.Data.IDbCommand command, System.Windows.Forms.TableLayoutPanel panel, ZalvaRel.Configuration.TypeMaker typeMaker, System.Windows.Forms.TextBox[] textBoxes, int deviceIndex)
    {
        SetupGrid(panel, 2, 2);
        this.dbCommand = command;
        this.deviceIndex = deviceIndex;
        AddEnumComboBox(panel, StringTable.ni(-593020586), 0, typeMaker.GetDefType(StringTable.ni(-593020602)), textBoxes[2]);
        AddLookupComboBox(panel, StringTable.ni(-593019223), 1, default(FieldPanelBuilder.ComboSourceKind), textBoxes[5]);
    }
}

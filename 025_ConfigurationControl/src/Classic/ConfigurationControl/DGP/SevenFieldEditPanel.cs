using ZalvaRel.Configuration;
using System.Data;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// Summary description for SevenFieldEditPanel.
/// </summary>
internal class SevenFieldEditPanel : FieldPanelBuilder, ITypeEditorBuilder
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SevenFieldEditPanel"/> class.
    /// SevenFieldEditPanel constructor.
    /// </summary>
    public SevenFieldEditPanel()
    {
    }

    /// <summary>
    /// Builds the editors for the specified db comm.
    /// </summary>
    /// <param name="dbComm">The db comm.</param>
    /// <param name="tableLayoutPanel1">The table layout panel1.</param>
    /// <param name="typeMaker">The type maker.</param>
    /// <param name="txtBoxes">The txt boxes.</param>
    /// <param name="index">The index.</param>
    public void BuildEditors(IDbCommand dbComm, System.Windows.Forms.TableLayoutPanel tableLayoutPanel1, TypeMaker typeMaker, System.Windows.Forms.TextBox[] txtBoxes, int index)
    {
        // Two columns for label and editor, seven rows; SetupGrid also clears any editors built
        // before.
        SetupGrid(tableLayoutPanel1, 2, 7);

        // Both values must be set before the lookup combos are added, since those read dbCommand
        // and deviceIndex.
        dbCommand = dbComm;
        deviceIndex = index;

        // Each txtBoxes entry must hold an integer, or the parse inside the helper throws; the row
        // number matches the text box index.
        AddEnumComboBox(tableLayoutPanel1, StringTable.ni(-593019883), 0, typeMaker.GetDefType(StringTable.ni(-593019898)), txtBoxes[0]);
        AddEnumComboBox(tableLayoutPanel1, StringTable.ni(-593019806), 1, typeMaker.GetDefType(StringTable.ni(-593018988)), txtBoxes[1]);
        AddEnumComboBox(tableLayoutPanel1, StringTable.ni(-593019703), 2, typeMaker.GetDefType(StringTable.ni(-593018988)), txtBoxes[2]);
        AddEnumComboBox(tableLayoutPanel1, StringTable.ni(-593019707), 3, typeMaker.GetDefType("ListDelayT"), txtBoxes[3]);
        AddEnumComboBox(tableLayoutPanel1, StringTable.ni(-593019817), 4, typeMaker.GetDefType(StringTable.ni(-593019458)), txtBoxes[4]);
        // The last two rows list devices instead of enum values.
        AddLookupComboBox(tableLayoutPanel1, StringTable.ni(-593018907), 5, ComboSourceKind.Device, txtBoxes[5]);
        AddLookupComboBox(tableLayoutPanel1, StringTable.ni(-593018932), 6, ComboSourceKind.Device, txtBoxes[6]);
    }
}

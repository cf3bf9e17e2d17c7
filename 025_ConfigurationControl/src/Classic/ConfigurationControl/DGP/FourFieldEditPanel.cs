using ZalvaRel.Configuration;
using System.Data;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// Summary description for FourFieldEditPanel.
/// </summary>
internal class FourFieldEditPanel : FieldPanelBuilder, ITypeEditorBuilder
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="FourFieldEditPanel"/> class.
    /// FourFieldEditPanel constructor.
    /// </summary>
    public FourFieldEditPanel()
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
        // Four rows are set up, but the editors are placed at rows 2, 3, 5 and 6, matching their
        // text box indices.
        SetupGrid(tableLayoutPanel1, 2, 4);

        // These must be set before the lookup combos, which read them.
        dbCommand = dbComm;
        deviceIndex = index;

        AddEnumComboBox(tableLayoutPanel1, StringTable.ni(-593019703), 2, typeMaker.GetDefType(StringTable.ni(-593018988)), txtBoxes[2]);
        AddEnumComboBox(tableLayoutPanel1, StringTable.ni(-593019707), 3, typeMaker.GetDefType("ListDelayT"), txtBoxes[3]);
        AddLookupComboBox(tableLayoutPanel1, StringTable.ni(-593018907), 5, ComboSourceKind.Device, txtBoxes[5]);
        AddLookupComboBox(tableLayoutPanel1, StringTable.ni(-593018932), 6, ComboSourceKind.Device, txtBoxes[6]);
    }
}

using Classic.ConfigurationControl.DGP;

/// <summary>
/// Editor panel of a zone's tamper input (DGPSensor_PID's third layout of sensor type 5): a 2 by 1 grid whose combo
/// picks the device the tamper reports to, bound to item 5 as in TwoFieldLayoutBuilder. Its own class is not in the tree.
/// </summary>
internal sealed class ZoneTamperBuilder : FieldPanelBuilder, ITypeEditorBuilder
{
    public void BuildEditors(System.Data.IDbCommand command, System.Windows.Forms.TableLayoutPanel panel, ZalvaRel.Configuration.TypeMaker typeMaker, System.Windows.Forms.TextBox[] textBoxes, int deviceIndex)
    {
        SetupGrid(panel, 2, 1);
        this.dbCommand = command;
        this.deviceIndex = deviceIndex;
        AddLookupComboBox(panel, Classic.Config.CultureResources.GetString("DGP_Tamper"), 0, FieldPanelBuilder.ComboSourceKind.Device, textBoxes[5]);
    }
}

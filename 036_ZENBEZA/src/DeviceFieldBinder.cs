/*
 * Lays out the field controls for one device on a table panel: two combo boxes typed by the
 * _defacprx definition and two bit combo boxes, each tied to a text box.
 */
using System.Data;


using System.Windows.Forms;

using ZalvaRel.Configuration;


internal sealed class DeviceFieldBinder : TableLayoutBuilder, ILayoutBinder {
  public DeviceFieldBinder() : base() { }

  public void BindControls(System.Data.IDbCommand command, System.Windows.Forms.TableLayoutPanel panel, ZalvaRel.Configuration.TypeMaker typeMaker, System.Windows.Forms.TextBox[] textBoxes, int deviceId) {
    // textBoxes must hold at least seven entries, since the last binding reads index 6.
    this.Initialize(deviceId, command, panel, 2, 7);
    this.AddEnumComboBox(panel, "CtrlRennoria2X", 2, typeMaker.GetDefType("_defacprx"), textBoxes[0]);
    this.AddEnumComboBox(panel, "CtrlRennoria2Y", 3, typeMaker.GetDefType("_defacprx"), textBoxes[1]);
    this.AddBitComboBox(panel, "CtrlRennoria3", 5, TableLayoutBuilder.ValueScaleKind.None, textBoxes[5]);
    this.AddBitComboBox(panel, "FwszMZS3", 6, TableLayoutBuilder.ValueScaleKind.None, textBoxes[6]);
  }
}

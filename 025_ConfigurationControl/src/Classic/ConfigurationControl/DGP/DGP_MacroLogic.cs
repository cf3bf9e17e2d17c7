using System.Data;
using System.Windows.Forms;
using Classic.ConfigurationControl.Classic.Editor;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// The macro-logic editor as a dialog (MacroLogicDialogEditor): BaseMacroLogicEditor's slots, loaded when shown and
/// saved on OK (the editor writes the database itself); Clear answers Yes, which empties the property's text. Its own
/// class is not in the tree.
/// </summary>
internal sealed class DGP_MacroLogic : BaseMacroLogicEditor
{
    public DGP_MacroLogic(IDbCommand dbCommand, TypeMaker typeMaker, int id, int propertyId)
        : base(dbCommand, typeMaker, id, propertyId)
    {
        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
        var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        var clear = new Button { Text = "Clear", DialogResult = DialogResult.Yes };
        buttons.Controls.AddRange(new Control[] { cancel, ok, clear });
        Controls.Add(buttons);
        AcceptButton = ok;
        CancelButton = cancel;
        ok.Click += (sender, e) => SaveData();
        Load += (sender, e) => LoadData();
    }

    /// <summary>
    /// The text the property shows after OK: the dialog's caption of the saved macro.
    /// </summary>
    public string ResultText => Text;
}

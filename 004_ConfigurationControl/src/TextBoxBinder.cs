/*
 * Initializes the base form with the command and panel, then adds a channel-start enum combo tied
 * to text box 2 and a channel-end combo tied to text box 5. The array needs at least six entries.
 */
using System.Data;
using System.Windows.Forms;
using BraleNix.ConfigurationControl.Functions;
using BraleNix.Utilities;
using ZalvaRel.Configuration;

internal sealed class TextBoxBinder : TableFormBase, IFormPopulator
{
	public void BindTextBoxes(IDbCommand dbc, TableLayoutPanel panel, TypeMaker typeMaker, TextBox[] objAllTextBoxArray, int idScopeLength)
	{
		Initialize(idScopeLength, dbc, panel, 2, 2);
		AddEnumComboBox(panel, "ChannelStart", 0, typeMaker.GetDefType("ChannelTypeStart"), objAllTextBoxArray[2]);
		AddValueComboBox(panel, "ChannelEnd", 1, TableFormBase.ValueSourceKind.ChannelSection, objAllTextBoxArray[5]);
	}
}

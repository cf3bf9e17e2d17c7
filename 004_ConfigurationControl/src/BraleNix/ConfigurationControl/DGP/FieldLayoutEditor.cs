// Joined from EvteTix 012 (FieldLayoutEditor.cs): a field layout of DGPSensor_PID's device types.
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed class FieldLayoutEditor : FieldLayoutBase, IDbTablePopulator
{
	public FieldLayoutEditor()
	{
	}

	public void PopulateTable(IDbCommand command, TableLayoutPanel table, TypeMaker typeMaker, TextBox[] textBoxes, int id)
	{
		// Sets the layout up with the two fields added below.
		this.Initialize(id, command, table, 2, 2);
		// Each field is bound to a fixed slot of the caller's text box array, here indices 2 and
		// 5.
		this.AddEnumField(table, StringLookup.Lookup(653586004), 0, typeMaker.GetDefType(StringLookup.Lookup(653586084)), textBoxes[2]);
		this.AddLookupField(table, StringLookup.Lookup(653586103), 1, FieldLayoutBase.LookupKind.Default, textBoxes[5]);
	}
}

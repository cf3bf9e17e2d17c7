// Joined from EvteTix 012 (SimpleLayoutEditor.cs): a field layout of DGPSensor_PID's device types.
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed class SimpleLayoutEditor : FieldLayoutBase, IDbTablePopulator
{
	public SimpleLayoutEditor()
	{
	}

	public void PopulateTable(IDbCommand command, TableLayoutPanel table, TypeMaker typeMaker, TextBox[] textBoxes, int id)
	{
		// One lookup field, bound to text box slot 5.
		this.Initialize(id, command, table, 2, 1);
		this.AddLookupField(table, StringLookup.Lookup(653586103), 0, FieldLayoutBase.LookupKind.Default, textBoxes[5]);
	}
}

// Written: the schedule editor of AtsDeviceConfigurator's editor map: picks one of the panel's schedules (by the number
// 004's SelectionDialog reads them with) for a property that refers to a schedule.
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Lists the panel's schedule numbers; a click picks one and closes the drop-down. The value is the picked number.
/// </summary>
internal sealed class ScheduleEditor : DropDownEditorBase<ListBox>
{
	public ScheduleEditor()
	{
	}

	protected override ListBox CreateControl(ITypeDescriptorContext context, object value)
	{
		ListBox listBox = new ListBox();
		listBox.Height = 200;
		PropBag propBag = context.Instance as PropBag;
		if (propBag != null)
		{
			IDbCommand command = propBag.DBCommand;
			command.Parameters.Clear();
			command.CommandText = "SELECT seq FROM schedules WHERE id_panel=@panelid ORDER BY seq";
			command.AddParameter("@panelid", DbType.Int32).Value = propBag.PanelID;
			using (IDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					int number = Convert.ToInt32(reader.GetValue(0), CultureInfo.InvariantCulture);
					int index = listBox.Items.Add(number);
					if (value != null && !(value is DBNull) && value.ToString() == number.ToString(CultureInfo.InvariantCulture))
						listBox.SelectedIndex = index;
				}
			}
			command.Parameters.Clear();
		}
		listBox.Click += (sender, e) => EditorService.CloseDropDown();
		return listBox;
	}

	protected override object ReadValue(ListBox control, object value)
	{
		return control.SelectedItem ?? value;
	}
}

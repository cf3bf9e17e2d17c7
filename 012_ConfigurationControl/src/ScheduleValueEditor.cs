/*
 * Lets a property grid edit a record's special days in a modal form and shows them as text.
 * EditValue loads the stored days for the record's first key value, opens the dialog, writes the
 * changes back through SpecialDayRepository and returns the new text. ToDisplayValue turns rows
 * whose first column holds day values into the same kind of sorted text.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using ZalvaRel.Configuration;

internal sealed class ScheduleValueEditor : UITypeEditorDisplay
{
	public ScheduleValueEditor()
	{
	}

	public override void PaintValue(PaintValueEventArgs e)
	{
	}

	public override bool GetPaintValueSupported(ITypeDescriptorContext e)
	{
		return false;
	}

	/// <summary>
	/// Without a context there is no instance to read the database command from, so no edit button
	/// is offered.
	/// </summary>
	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext e)
	{
		if (e == null)
		{
			return UITypeEditorEditStyle.None;
		}
		return UITypeEditorEditStyle.Modal;
	}

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext e, IServiceProvider s, object @as)
	{
		// Uses the base behaviour when there is no instance; otherwise the cast assumes the grid
		// object is a PropBag.
		if (e == null || s == null || e.Instance == null)
		{
			return base.EditValue(s, @as);
		}
		PropBag propBag = (PropBag)e.Instance;
		IDbCommand dBCommand = propBag.DBCommand;
		TTableData additionlData = propBag.AdditionlData;
		ScheduleEditorForm val = new ScheduleEditorForm();
		val.LoadTypeNames(propBag.TypeMaker);
		System.Collections.Generic.List<RecurrenceRule> storedDays = SpecialDayRepository.GetSpecialDays(dBCommand, (int)additionlData.keyValuesList[0]);
		val.SetOriginalItems(SpecialDayRepository.GetSpecialDaysFiltered(dBCommand, (int)additionlData.keyValuesList[0], propBag.PanelID));
		val.LoadItems(storedDays);
		val.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		// Cancelling the dialog, or a sync that reports failure, leaves the property unchanged
		// because the incoming value is returned.
		if (val.ShowDialog() != System.Windows.Forms.DialogResult.OK)
		{
			return @as;
		}
		System.Collections.Generic.List<RecurrenceRule> editedDays = val.GetItems();
		if (!SpecialDayRepository.SyncSpecialDays(dBCommand, propBag.PanelID, (int)additionlData.keyValuesList[0], storedDays, editedDays))
		{
			return @as;
		}
		return FormatDates(editedDays);
	}

	private static string FormatDates(System.Collections.Generic.IEnumerable<RecurrenceRule> e)
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		// Each rule's day value becomes a YearDate, followed by the separator, in the order the
		// dialog returned.
		foreach (YearDate item in e.Select((RecurrenceRule e2) => new YearDate(e2.GetDayValue())))
		{
			stringBuilder.Append(item + StringLookup.Lookup(653558247));
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Skips empty rows and rows whose first cell is null, then sorts the values in ascending
	/// order. For example, rows [5], [], [null], [2] produce the dates for 2 and then 5, each
	/// followed by the separator.
	/// </summary>
	public override object ToDisplayValue(System.Collections.Generic.List<object[]> e, TypeMaker s)
	{
		if (e.Count == 0)
		{
			return string.Empty;
		}
		System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		foreach (object[] item in e)
		{
			if (item.Length != 0)
			{
				int? num = (int?)item[0];
				if (num.HasValue)
				{
					list.Add(num.Value);
				}
			}
		}
		foreach (YearDate date in from n in list.AsQueryable()
			orderby n
			select n into e2
			select new YearDate(e2))
		{
			stringBuilder.Append(date.ToString() + StringLookup.Lookup(653558247));
		}
		return stringBuilder.ToString();
	}
}

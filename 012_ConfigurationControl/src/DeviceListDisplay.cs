/*
 * Provides a modal property-grid editor for the device bindings of one logical line, and builds
 * the text shown for them. EditValue loads the panel's devices and gates, opens a MappingDialog
 * filled with the line's stored bindings and, on OK, passes the edited model to SaveBindings.
 * SaveBindings runs a series of statements on one command: it writes the line's binding values row
 * by row, then makes several query passes over the panel's gate ids and passes new and restored
 * assignments to FunctionAssignment. ToDisplayValue turns raw rows into one summary string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// An in-place editor for device type code widgets.
/// </summary>
internal sealed partial class DeviceListDisplay : UITypeEditorDisplay
{
	public DeviceListDisplay()
		: base()
	{ }

	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	/// <summary>
	/// Modal when a context is given; None without one, so the grid offers no editor.
	/// </summary>
	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		if (context == null)
		{
			return UITypeEditorEditStyle.None;
		}

		return UITypeEditorEditStyle.Modal;
	}

	/// <summary>
	/// Edits an instance of a type code widget.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		// Without a context, provider or instance there is no PropBag to read, so the base editor
		// handles the value.
		if (context == null || provider == null || context.Instance == null)
		{
			return base.EditValue(provider, value);
		}

		PropBag propBag = (PropBag)context.Instance;
		TTableData additionalData = propBag.AdditionlData;
		IList<long> keyValues = additionalData.keyValuesList;

		if (keyValues == null || keyValues.Count <= 0)
		{
			return value;
		}

		// The first key value is the logical line id, narrowed from long to int; when there are no
		// keys the value is returned unchanged.
		int logicalLineId = (int)keyValues[0];
		PropertySpecDescriptor propertySpecDdescriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
		int panelId = propBag.PanelID;
		// ToDictionary runs the lazy LoadDeviceData query at this point and throws on duplicate
		// codes or gate ids.
		Dictionary<int, UIDeviceData> availableUIDevices =
			LoadDeviceData(propBag.DBCommand, panelId).ToDictionary(t => t.Code);

		Dictionary<int, ValidityPeriod> availableGates =
			LoadMappings(propBag.DBCommand, panelId).ToDictionary(t => t.GetId());

		// If either collection is empty, the user is told and the value is returned unchanged.
		if (!availableUIDevices.Any() || !availableGates.Any())
		{
			MessageBox.Show(ResourceStrings.GetText23(), ResourceStrings.GetText25(), MessageBoxButtons.OK,
				MessageBoxIcon.Asterisk);

			return value;
		}

		// The dialog is disposed in finally, whether it closes by OK, by cancel or through an
		// exception.
		MappingDialog editor = new MappingDialog(availableUIDevices, availableGates, propBag);
		
		try
		{
			editor.LoadChildren(LoadBindings(propBag.DBCommand, logicalLineId));
			
			if(editor.ShowDialog() == DialogResult.OK)
			{
				SaveBindings(propBag.DBCommand, panelId, logicalLineId, editor.GetMainDataModel(),
					availableGates);

				// A successful save returns the constant 1 in place of the incoming value; the
				// RefreshProperties attribute asks the grid to refresh every property.
				return 1;
			}
		}
		finally
		{
			editor.Dispose();
		}

		return value;
	}

	/// <summary>
	/// This is an iterator: the command and reader open only when it is enumerated and close when
	/// enumeration ends. The PORT number is passed on as its decimal string.
	/// </summary>
	private IEnumerable<UIDeviceData> LoadDeviceData(IDbCommand cmd, int panelId)
	{
		using (IDbCommand c = cmd.Connection.CreateCommand())
		{
			c.CommandText = @"SELECT CODE,PORT,UNIT,PANEL_ID,ID,TYPE FROM HDWR_UIDEVICE WHERE PANEL_ID=@A";

			c.AddParameter("A", DbType.Int32).Value = panelId;

			using(IDataReader reader = c.ExecuteReader())
			{
				int codeOrdinal = reader.GetOrdinal("CODE");
				int portOrdinal = reader.GetOrdinal("PORT");
				int unitOrdinal = reader.GetOrdinal("UNIT");
				int idOrdinal = reader.GetOrdinal("ID");
				int typeOrdinal = reader.GetOrdinal("TYPE");

				while(reader.Read())
				{
                    UIDeviceData data = new UIDeviceData(reader.GetInt32(codeOrdinal), reader.GetInt32(unitOrdinal),
                        Convert.ToString(reader.GetInt32(portOrdinal)));
                    data.Id = reader.GetInt32(idOrdinal);
                    data.Type = reader.GetInt32(typeOrdinal);
                    
                    yield return data;
				}
			}
		}
	}

	/// <summary>
	/// Groups rows by code: the first value seen for a code becomes the minimum, the second becomes
	/// the maximum, and later ones are ignored. Example: rows (5,10), (5,20), (5,30) give code 5
	/// with 10 and 20.
	/// </summary>
	private IDictionary<int, IntRange> LoadBindings(IDbCommand cmd, int logicalLineId)
	{
		Dictionary<int, IntRange> bindings = new Dictionary<int, IntRange>();

		using(IDbCommand c = cmd.Connection.CreateCommand())
		{
			c.CommandText = StringLookup.Lookup(653550259);

			c.AddParameter(StringLookup.Lookup(653550282), DbType.Int32).Value = logicalLineId;

			using (IDataReader reader = c.ExecuteReader())
			{
				while (reader.Read())
				{
					int code = reader.GetInt32(0);
					int boundValue = reader.GetInt32(1);

					IntRange range;
					if (!bindings.TryGetValue(code, out range))
					{
						range = new IntRange(code, boundValue, null);
						bindings.Add(code, range);
					}
					else if (!range.maxValue.HasValue)
					{
						range.maxValue = boundValue;
					}
				}
			}
		}

		return bindings;
	}

	/// <summary>
	/// Saves a configuration to the database file.
	/// </summary>
	/// <param name="cmd"></param>
	/// <param name="panelId">panel identifier associated with the stess line</param>
	/// <param name="logicalLineId">stess line identifier</param>
	/// <param name="bindings">configuration</param>
	/// <param name="mappings">gate data associated with this panel</param>
	private void SaveBindings(IDbCommand cmd, int panelId, int logicalLineId, IDictionary<int, IntRange> bindings,
		IDictionary<int, ValidityPeriod> mappings)
	{
		// A null model writes nothing, and stored data is left as it is.
		if (bindings == null)
		{
			return;
		}

		// One command serves every step, and its parameters are cleared before each new statement
		// so names don't carry over.
		using (IDbCommand c = cmd.Connection.CreateCommand())
		{
			c.CommandText = StringLookup.Lookup(653550300);

			c.AddParameter(StringLookup.Lookup(653550282), DbType.Int32).Value = logicalLineId;
			
			// Runs once for the line before any binding value is written.
			c.ExecuteNonQuery();
			c.Parameters.Clear();

			c.CommandText = StringLookup.Lookup(653549838);

			c.AddParameter(StringLookup.Lookup(653550282), DbType.Int32).Value = logicalLineId;

			IDbDataParameter codeParameter = c.AddParameter(StringLookup.Lookup(653549997), DbType.Int32);
			IDbDataParameter valueParameter = c.AddParameter(StringLookup.Lookup(653549985), DbType.Int32);
			
			// Prepared once and then executed per bound value: a range with both bounds writes two
			// rows, a range with one bound writes one row, and a range with none writes nothing.
			c.Prepare();

			foreach (IntRange range in bindings.Values)
			{
				codeParameter.Value = range.code;

				if(range.minValue.HasValue)
				{
					valueParameter.Value = range.minValue.Value;
					c.ExecuteNonQuery();
				}

				if(range.maxValue.HasValue)
				{
					valueParameter.Value = range.maxValue.Value;
					c.ExecuteNonQuery();
				}
			}

			// Ids already present for the panel; mappings outside this set are looked up in the
			// next pass.
			HashSet<int> existingIds = new HashSet<int>();
			c.Parameters.Clear();
			c.CommandText = StringLookup.Lookup(653550001);
			c.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;

			using (IDataReader reader = c.ExecuteReader())
			{
				while (reader.Read())
				{
					existingIds.Add(reader.GetInt32(0));
				}
			}

			HashSet<int> restoredIds = new HashSet<int>();
			Dictionary<int, int> newAssignments = new Dictionary<int, int>();

			c.CommandText = StringLookup.Lookup(653549580);
			c.Parameters.Clear();
			c.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;

			IDbDataParameter idParameter = c.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);

			// Each mapping key equals its GetId(), so key and id are the same number. Only
			// non-null int scalar results are added to newAssignments.
			foreach (KeyValuePair<int, ValidityPeriod> o in mappings.Where(o => !existingIds.Contains(o.Key)))
			{
				idParameter.Value = o.Value.GetId();
				object result = c.ExecuteScalar();

				if(result != DBNull.Value && result != null && result is int)
				{
					newAssignments.Add(o.Value.GetId(), (int)result);
				}
			}

			FunctionAssignment.WriteSlotValues(c, panelId, newAssignments, false);
			FunctionAssignment.WriteSlotIds(c, panelId, newAssignments);

			HashSet<int> missingIds = new HashSet<int>();
			c.Parameters.Clear();
			c.CommandText = StringLookup.Lookup(653549697);
			c.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			IDbDataParameter countParameter = c.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);

			// Every existing id must be a key of mappings, or the indexer throws. A count of zero
			// or less marks the id as missing.
			foreach(int id in existingIds)
			{
				countParameter.Value = mappings[id].GetId();

				if(Convert.ToInt32(c.ExecuteScalar()) <= 0)
				{
					missingIds.Add(id);
				}
			}

			Dictionary<int, int> restoredAssignments = new Dictionary<int, int>(missingIds.Count);

			c.Parameters.Clear();
			c.CommandText = StringLookup.Lookup(653551382);
			c.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;
			IDbDataParameter lookupParameter = c.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);

			foreach(int id in missingIds)
			{
				lookupParameter.Value = mappings[id].GetId();
				// Convert.ToInt32 of a null scalar gives 0, so a lookup that returns no row
				// records hardware id 0.
				int hardwareId = Convert.ToInt32(c.ExecuteScalar());

				restoredAssignments.Add(mappings[id].GetId(), hardwareId);
			}

			c.Parameters.Clear();
			c.CommandText = StringLookup.Lookup(653551586);
			c.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;

			IDbDataParameter hardwareParameter = c.AddParameter(StringLookup.Lookup(653551230), DbType.Int32);
			IDbDataParameter keyParameter = c.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);

			foreach(KeyValuePair<int, int> e in restoredAssignments)
			{
				keyParameter.Value = e.Key;
				hardwareParameter.Value = e.Value;

				// Only ids whose statement affected at least one row count as restored and reach
				// the final loop.
				if(c.ExecuteNonQuery() >= 1)
				{
					restoredIds.Add(e.Key);
				}
			}

			// Passes every entry of restoredAssignments, including those whose statement affected
			// no row, with the flag set to true.
			FunctionAssignment.WriteSlotValues(c, panelId, restoredAssignments, true);

			c.Parameters.Clear();
			c.CommandText = StringLookup.Lookup(653551182);
			c.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = panelId;

			IDbDataParameter deleteParameter = c.AddParameter(StringLookup.Lookup(653582478), DbType.Int32);

			foreach(int id in restoredIds)
			{
				deleteParameter.Value = id;
				c.ExecuteNonQuery();
			}
		}
	}

	/// <summary>
	/// For each row: columns 0 and 1 go through the first format; then the pairs 2–3 and 4–5 are
	/// added when their first column isn't DBNull, with the separator GetSummary also uses placed
	/// between them only when both appear; a closing string ends the row. Each row needs at least
	/// six columns.
	/// </summary>
	public override object ToDisplayValue(List<object[]> value, TypeMaker typeMaker)
	{
		StringBuilder sb = new StringBuilder();

		for (int i = 0; i < value.Count; i++)
		{
			sb.AppendFormat(StringLookup.Lookup(653551259), value[i][0], value[i][1]);

			bool hasFirst = false;

			if (!(value[i][2] is DBNull))
			{
				sb.AppendFormat(StringLookup.Lookup(653580417), value[i][2], value[i][3]);
				hasFirst = true;
			}

			if (!(value[i][4] is DBNull))
			{
				if (hasFirst)
				{
					sb.Append(StringLookup.Lookup(653567595));
				}

				sb.AppendFormat(StringLookup.Lookup(653580417), value[i][4], value[i][5]);
			}

			sb.Append(StringLookup.Lookup(653551333));
		}

		return sb.ToString();
	}
}

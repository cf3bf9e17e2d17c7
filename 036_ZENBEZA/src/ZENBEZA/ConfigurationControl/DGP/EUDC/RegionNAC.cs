/*
 * Dialog that assigns a NAC value to one row, either a value picked from a list or the reserved
 * value 256 set by the "always" checkbox. LoadData must run first: it fills the regions dictionary
 * and the combo from REGIONS_DATA for one panel, records the target row id and the escaped column
 * and table names in fields, then reads the stored value and preselects it through
 * LoadCurrentRegionValues. SaveData writes the chosen value back to that same row and returns text
 * for the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ZENBEZA.ConfigurationControl.DGP.EUDC
{
	public partial class RegionNAC : Form
	{
		/// <summary>
		/// Keyed by the NAC number from the second column of each REGIONS_DATA row, so
		/// LoadCurrentRegionValues can look up a stored value. Duplicate NAC numbers make Add throw
		/// ArgumentException, and nothing clears the dictionary or the combo, so LoadData is meant
		/// to run once per form.
		/// </summary>
		private readonly Dictionary<int, RegionItem> regions = new Dictionary<int, RegionItem>();
		/// <summary>
		/// Row id recorded by LoadData; SaveData's UPDATE targets the row with this id.
		/// </summary>
		private int entryId;
		private string propertyId;
		private string tableName;
		private System.ComponentModel.IContainer components;
		private CheckBox checkBoxAlways;
		private ComboBox comboBoxRegion;
		/// <summary>
		/// NAC type which is option.
		/// 256
		/// </summary>
		private int currentNac = 256;

		/// <summary>
		/// constructor of NAC form
		/// </summary>
		public RegionNAC()
		{
			InitializeComponent();
		}

	    /// <summary>
		/// Load NAC type data
		/// </summary>
		/// <param name="command">IDbCommand</param>
		/// <param name="propID">Region/Sub Region key field</param>
		/// <param name="tablename">Region/Sub Region table name</param>
		/// <param name="panelID">Region/Sub Region FK</param>
		/// <param name="idValue">Region/Sub Region Primary Key</param>
		public void LoadData(IDbCommand command, string propID, string tablename, int panelID, int idValue)
		{
			//Save parameters
			entryId = idValue;
			// Identifiers cannot be bound as parameters, so they are escaped here and later
			// spliced between square brackets in the SQL text.
			propertyId = EscapeIdentifier(propID);
			tableName = EscapeIdentifier(tablename);

			//load Region/SubRegion Data
			var commandText = "SELECT [DefaultRegion], " +
							  "[RegionNamePrefix]," +
							  "[RegionNamePostfix] " +
							  "FROM [REGIONS_DATA]" +
							  "WHERE [ID_REGIONS_REGIONS]=?" +
							  "ORDER BY [DefaultRegion]";

			command.CommandText = commandText;
			command.Parameters.Clear();

			var parameter = command.CreateParameter();
			parameter.ParameterName = "?PanelID";
			parameter.DbType = DbType.Int32;
			parameter.Value = panelID;
			command.Parameters.Add(parameter);

			object[] values = null;
			using (var reader = command.ExecuteReader())
				while (reader.Read())
				{
					values = new object[reader.FieldCount];
					reader.GetValues(values);
					// values[0] becomes the item id, values[1] the NAC and the dictionary key, and
					// values[2] the display name.
					regions.Add(Convert.ToInt32(values[1]), new RegionItem(Convert.ToInt32(values[0]), Convert.ToInt32(values[1]), values[2].ToString()));
				}
			comboBoxRegion.Items.AddRange(regions.Values.ToArray());
			// An empty result leaves nothing selected, which SaveData reports as an error unless
			// the checkbox is ticked.
			if (comboBoxRegion.Items.Count > 0)
			{
				comboBoxRegion.SelectedIndex = 0;
			}

			//Load assigned nac entry
			commandText = $@"SELECT [{propertyId}] FROM [{tableName}] WHERE [ID_DATA] = ?";
			command.CommandText = commandText;
			command.Parameters.Clear();

			parameter = command.CreateParameter();
			parameter.ParameterName = "?IDValue";
			parameter.DbType = DbType.Int32;
			parameter.Value = entryId;
			command.Parameters.Add(parameter);

			var scalar = command.ExecuteScalar();
			// A NULL column becomes 0 rather than 256, so the row opens with the list enabled, and
			// 0 is only preselected if some region has NAC 0.
			currentNac = scalar is DBNull ? 0 : Convert.ToInt32(scalar);
			LoadCurrentRegionValues();
		}

		/// <summary>
		/// Save NAC type data
		/// </summary>
		/// <param name="command">IDbCommand</param>
		/// <param name="idValue">Region/Sub Region Primary Key</param>
		/// <returns>Text for undolog or error message.</returns>
		public string SaveData(IDbCommand command, int idValue)
		{
			int nac;
			string message;

			// A ticked checkbox stores 256, the value LoadCurrentRegionValues tests for, whatever
			// the combo shows.
			if (checkBoxAlways.Checked)
			{
				nac = 256;
				message = StringTable.GetString2(908870231);
			}
			else
			{
				var selectedNac = comboBoxRegion.SelectedItem as RegionItem;
				if (selectedNac == null)
				{
					// Returns before any SQL runs, so the caller gets the string-table error text
					// instead of an undo message.
					return StringTable.GetString2(908870232);
				}

				nac = selectedNac.GetNac();
				message = selectedNac.ToString();
			}

			var commandText = $@"UPDATE [{tableName}] SET [{propertyId}]=? WHERE [ID_DATA] = ?";
			command.CommandText = commandText;
			command.Parameters.Clear();

			var parameter = command.CreateParameter();
			parameter.ParameterName = "?NAC";
			parameter.DbType = DbType.Int32;
			parameter.Value = nac;
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "?IDValue";
			parameter.DbType = DbType.Int32;
			parameter.Value = entryId;
			command.Parameters.Add(parameter);

			// ExecuteNonQuery returns the number of rows affected; 0 means no row had entryId, and
			// a different string-table text replaces the undo message.
			return command.ExecuteNonQuery() != 0 ? message : StringTable.GetString2(908870193);
		}

		/// <summary>
		/// To load current NAC value and select it.
		/// </summary>
		private void LoadCurrentRegionValues()
		{
			// select always (256)
			if (currentNac == 256)
			{
				// Set directly as well as through the checkbox handler, because setting Checked
				// raises CheckedChanged only when the value actually changes.
				comboBoxRegion.Enabled = false;
				checkBoxAlways.Checked = true;
				return;
			}
			// find and select current NAC
			if (regions.ContainsKey(currentNac))
			{
				// A stored value missing from the dictionary leaves the combo on the first item
				// selected by LoadData.
				comboBoxRegion.SelectedItem = regions[currentNac];
			}
		}

		private void checkBoxAlways_CheckedChanged(object sender, EventArgs e)
		{
			comboBoxRegion.Enabled = !checkBoxAlways.Checked;
		}

		private static string EscapeIdentifier(string identifier)
		{
			// Doubles each closing bracket, so a name like a]b becomes a]]b and stays inside its [
			// ] delimiters; null passes through as null.
			return identifier?.Replace("]", "]]");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the checkbox and combo, applies their resources, wires the checkbox handler and
		/// takes the control and form names from the string table.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(RegionNAC));
			checkBoxAlways = new CheckBox();
			comboBoxRegion = new ComboBox();
			SuspendLayout();
			resources.ApplyResources(checkBoxAlways, StringTable.GetString2(908870597));
			checkBoxAlways.Name = StringTable.GetString2(908870597);
			checkBoxAlways.UseVisualStyleBackColor = true;
			checkBoxAlways.CheckedChanged += new EventHandler(checkBoxAlways_CheckedChanged);
			resources.ApplyResources(comboBoxRegion, StringTable.GetString2(908870612));
			comboBoxRegion.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxRegion.FormattingEnabled = true;
			comboBoxRegion.Name = StringTable.GetString2(908870612);
			resources.ApplyResources(this, StringTable.GetString2(908908028));
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(checkBoxAlways);
			Controls.Add(comboBoxRegion);
			Name = StringTable.GetString2(908882284);
			ResumeLayout(false);
			PerformLayout();
		}

		private sealed partial class RegionItem
		{
			private int id;
			private int nac;
			private string name;

			public RegionItem(int id, int nac, string name)
			{
				SetId(id);
				SetNac(nac);
				SetName(name);
			}

			public override string ToString()
			{
				// The combo shows this text, and SaveData returns it as the undo message.
				return string.Format(StringTable.GetString2(908869951), GetNac(), GetName());
			}
		}
	}
}

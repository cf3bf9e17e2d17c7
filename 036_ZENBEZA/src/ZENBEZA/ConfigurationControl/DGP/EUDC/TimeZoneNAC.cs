/*
 * Dialog that assigns a time-zone number to one row, either the schedule picked from a list or the
 * reserved value 65535 set by the "always" checkbox. The list is keyed by schedule number but the
 * column stores time-zone numbers. LoadData therefore converts the stored value with
 * TryConvertTimezoneToSchedule to preselect it, and SaveData converts back with
 * TryConvertScheduleToTimezone before writing. LoadData must run before SaveData because it
 * records the row id and the escaped identifiers. The SQL texts are string-table fragments with
 * those identifiers spliced between them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ZENBEZA.ConfigurationControl.DGP.EUDC
{
	public partial class TimeZoneNAC : Form
	{
		/// <summary>
		/// Keyed by schedule number, and key 0 goes to the entry added first in LoadData, so a
		/// fetched row with schedule 0, or any duplicate, makes Add throw ArgumentException.
		/// </summary>
		private readonly Dictionary<int, TimeZoneItem> schedules = new Dictionary<int, TimeZoneItem>();
		private int entryId;
		private string propertyId;
		private string tableName;
		private System.ComponentModel.IContainer components;
		private ComboBox comboBoxSchedule;
		private CheckBox checkBoxAlways;
		private int currentTimezone = 65535;

		public TimeZoneNAC()
		{
			InitializeComponent();
		}

		public void LoadData(IDbCommand command, string propID, string tablename, int panelID, int idValue)
		{
			// Seed entry with schedule 0; ToString shows only its name, and saving it writes time
			// zone 0.
			schedules.Add(0, new TimeZoneItem(0, 0, Resources2.GetCBit_SwTh4_ImgLocation()));

			entryId = idValue;
			propertyId = EscapeIdentifier(propID);
			tableName = EscapeIdentifier(tablename);

			//load Timezone Data
			var commandText = StringTable.GetString2(908882300);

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
					schedules.Add(Convert.ToInt32(values[1]), new TimeZoneItem(Convert.ToInt32(values[0]), Convert.ToInt32(values[1]), values[2].ToString()));
				}

			comboBoxSchedule.Items.AddRange(schedules.Values.ToArray());
			// Index 0 always exists because of the seed entry, even when the query returns no
			// rows.
			comboBoxSchedule.SelectedIndex = 0;

			//Load assigned nac entry
			commandText = StringTable.GetString2(908882643) + propertyId + StringTable.GetString2(908882661) + tableName + StringTable.GetString2(908882664);

			command.CommandText = commandText;
			command.Parameters.Clear();

			parameter = command.CreateParameter();
			parameter.ParameterName = "?IDValue";
			parameter.DbType = DbType.Int32;
			parameter.Value = entryId;
			command.Parameters.Add(parameter);

			var scalar = command.ExecuteScalar();
			// A NULL column keeps the default 65535, so an unset row opens in the "always" state,
			// whereas RegionNAC maps NULL to 0.
			if (!(scalar is DBNull))
				currentTimezone = Convert.ToInt32(scalar);
			LoadCurrentRegionValues();
		}

		public string SaveData(IDbCommand command, int idValue)
		{
			int selectedTimezone;
			string message;

			if (checkBoxAlways.Checked)
			{
				selectedTimezone = 65535;
				message = StringTable.GetString2(908870231);
			}
			else
			{
				var selectedTimezoneItem = comboBoxSchedule.SelectedItem as TimeZoneItem;
				// Fails when nothing is selected or the schedule lies outside 0–46; either way the
				// string-table error text is returned and no SQL runs.
				if (selectedTimezoneItem != null && TryConvertScheduleToTimezone(selectedTimezoneItem.GetSchedule(), out selectedTimezone))
				{
					message = selectedTimezoneItem.ToString();
				}
				else
				{
					return StringTable.GetString2(908870232);
				}
			}

			var commandText = StringTable.GetString2(908883729) + tableName + StringTable.GetString2(908883747) + propertyId + StringTable.GetString2(908882562);
			command.CommandText = commandText;
			command.Parameters.Clear();

			var parameter = command.CreateParameter();
			parameter.ParameterName = StringTable.GetString2(908882592);
			parameter.DbType = DbType.Int32;
			parameter.Value = selectedTimezone;
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "?IDValue";
			parameter.DbType = DbType.Int32;
			parameter.Value = entryId;
			command.Parameters.Add(parameter);

			// The rows-affected count decides between the undo message and the string-table
			// failure text.
			return command.ExecuteNonQuery() != 0 ? message : StringTable.GetString2(908870193);
		}

		/// <summary>
		/// Maps a stored time zone to its list schedule: 0 maps to 0, 1–24 stay unchanged, and
		/// 42–63 map to 25–46. Anything else, including 25–41 and 65535, returns false with
		/// schedule 0.
		/// </summary>
		public static bool TryConvertTimezoneToSchedule(int timezone, out int schedule)
		{
			if (timezone == 0)
			{
				schedule = 0;
				return true;
			}

			if (timezone >= 1 && timezone <= 24)
			{
				schedule = timezone;
				return true;
			}

			if (timezone >= 42 && timezone <= 63)
			{
				// Example: time zone 42 gives 42 − 42 + 24 + 1 = 25 and 63 gives 46, so the upper
				// block follows straight after schedule 24.
				schedule = timezone - 42 + 24 + 1;
				return true;
			}

			// Incorrect timezone is impossible config!
			schedule = 0;
			return false;
		}

		/// <summary>
		/// Inverse of TryConvertTimezoneToSchedule over the same ranges, so a value that converts
		/// one way round-trips unchanged.
		/// </summary>
		public static bool TryConvertScheduleToTimezone(int schedule, out int timezone)
		{
			if (schedule == 0)
			{
				timezone = 0;
				return true;
			}

			if (schedule >= 1 && schedule <= 24)
			{
				timezone = schedule;
				return true;
			}

			if (schedule >= 25 && schedule <= 46)
			{
				// Example: schedule 30 gives 30 − 25 + 42 = 47, and converting 47 back yields 30.
				timezone = schedule - 25 + 42;
				return true;
			}

			// Incorrect timezone is impossible config!
			timezone = 0;
			return false;
		}

		/// <summary>
		/// To load current NAC value and select it.
		/// </summary>
		private void LoadCurrentRegionValues()
		{
			// select always (65535)
			if (currentTimezone == 65535)
			{
				// Set directly because CheckedChanged does not fire when the checkbox is already
				// ticked.
				comboBoxSchedule.Enabled = false;
				checkBoxAlways.Checked = true;
				return;
			}
			// find and select current NAC
			if (TryConvertTimezoneToSchedule(currentTimezone, out int schedule) && schedules.TryGetValue(schedule, out TimeZoneItem item))
			{
				comboBoxSchedule.SelectedItem = item;
			}
		}

		private void checkBoxAlways_CheckedChanged(object sender, EventArgs e)
		{
			comboBoxSchedule.Enabled = !checkBoxAlways.Checked;
		}

		private static string EscapeIdentifier(string identifier)
		{
			// Doubles each closing bracket so the name stays inside its [ ] delimiters; null stays
			// null.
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

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeZoneNAC));
			comboBoxSchedule = new ComboBox();
			checkBoxAlways = new CheckBox();
			SuspendLayout();
			comboBoxSchedule.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxSchedule.FormattingEnabled = true;
			resources.ApplyResources(comboBoxSchedule, StringTable.GetString2(908870612));
			comboBoxSchedule.Name = StringTable.GetString2(908870612);
			resources.ApplyResources(checkBoxAlways, StringTable.GetString2(908870597));
			checkBoxAlways.Name = StringTable.GetString2(908870597);
			checkBoxAlways.UseVisualStyleBackColor = true;
			checkBoxAlways.CheckedChanged += new EventHandler(checkBoxAlways_CheckedChanged);
			resources.ApplyResources(this, StringTable.GetString2(908908028));
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(checkBoxAlways);
			Controls.Add(comboBoxSchedule);
			Name = StringTable.GetString2(908882608);
			ResumeLayout(false);
			PerformLayout();
		}

		private sealed partial class TimeZoneItem
		{
			private readonly int id;
			private readonly int schedule;
			private readonly string name;

			public TimeZoneItem(int id, int schedule, string name)
			{
				this.id = id;
				this.schedule = schedule;
				this.name = name;
			}

			public override string ToString()
			{
				// The seed entry, and any entry with a negative schedule, shows only its name; the
				// others are formatted with their schedule number.
				if (GetSchedule() <= 0)
				{
					return GetName();
				}
				return string.Format(StringTable.GetString2(908870506), GetSchedule(), GetName());
			}
		}
	}
}

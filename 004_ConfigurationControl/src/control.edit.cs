/*
 * Edits one entrance's device settings in a Windows Forms dialog that reads and writes through a
 * database connection. Flag ranges are loaded from an XML resource into two static, name-keyed
 * tables of EnumRangeItem. These tables fill four device-flag combos and one control combo, and
 * each combo's Tag links it to the NumericUpDown that holds a 1-based offset within the chosen
 * range. The constructor must build the tables and combos before LoadSettings runs, because
 * loading maps each stored absolute value back to a range and an offset. Saving and deleting both
 * end by removing related device records and updating a sensor row. LookupCachedText builds the
 * same summary text without a form, caching all rows of an interface from a single query.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using BraleNix.Config;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class DeviceSettingsForm : Form
{
	/// <summary>
	/// Owned by the caller; every command in this class is created from it, and none of them closes
	/// it.
	/// </summary>
	private readonly IDbConnection connection;
	private readonly Int32 interfaceId;
	private readonly Int32 entranceIndex;
	/// <summary>
	/// Read once in the constructor from the first row of the lookup query. Save and delete later
	/// pass it to DeviceDataCleaner.
	/// </summary>
	private readonly Int32 deviceId;
	private readonly Int32 deviceSubId;

	/// <summary>
	/// Static, so every form instance and LookupCachedText share one table. Each LoadFlags call
	/// replaces it, and the combos of an open form keep the items they were filled with.
	/// </summary>
	private static IDictionary<String, DeviceSettingsForm.EnumRangeItem> deviceFlags;
	private static IDictionary<String, DeviceSettingsForm.EnumRangeItem> controlFlags;

	private IContainer components;
	private Label labelType;
	private ComboBox comboType;
	private Label labelValue;
	private NumericUpDown numericValue;
	private TableLayoutPanel tableFlags;
	private NumericUpDown numericFlag3;
	private NumericUpDown numericFlag4;
	private CheckBox checkFlag3;
	private CheckBox checkFlag4;
	private ComboBox comboOption3;
	private Label labelControl;
	private NumericUpDown numericControl;
	private CheckBox checkControl;
	private Button buttonOk;
	private Button buttonDelete;
	private Button buttonCancel;
	private Label labelFlags;
	private Label labelNumbers;
	private NumericUpDown numericFlag1;
	private NumericUpDown numericFlag2;
	private CheckBox checkFlag1;
	private CheckBox checkFlag2;
	private Label labelOptions;
	private ComboBox comboOption1;
	private ComboBox comboOption2;
	private ComboBox comboFlag1;
	private ComboBox comboFlag2;
	private ComboBox comboFlag3;
	private ComboBox comboFlag4;
	private ComboBox comboControl;

	/// <summary>
	/// Order matters here. LoadFlags and FillFlagCombos must run before LoadSettings, because
	/// SelectDeviceFlag needs the tables and the numeric Tags. FillEnumCombo must run before
	/// anything that calls GetEnumValue or SetEnumValue, because those read the enum Type from Tag.
	/// </summary>
	internal DeviceSettingsForm(Int32 interfaceId, Int32 entranceIndex, IDbConnection dbConnection, TypeMaker typeMaker)
	{
		InitializeComponent();

		// Caps the maximum width at the narrowest screen, or keeps the current cap if that is
		// larger. For example, with screens 1280 and 1920 wide and a current cap of 800, the cap
		// becomes 1280. With no screens the result is 0, so the current cap stays.
		MaximumSize = new Size(Math.Max(MaximumSize.Width, CollectionHelper.HasItems(Screen.AllScreens) ? Screen.AllScreens.Select(screen => screen.Bounds.Width).Min() : 0), MaximumSize.Height);

		this.interfaceId = interfaceId;
		this.entranceIndex = entranceIndex;
		this.connection = dbConnection;
		LoadFlags(typeMaker);

		FillFlagCombos();

		using (IDbCommand dbCommand = dbConnection.CreateCommand())
		{
			dbCommand.CommandText = StringTable.bdb(-1942039282);
			dbCommand.AddParameter(StringTable.bdb(-1942055979), DbType.Int32).Value = interfaceId;
			using (IDataReader dataReader = dbCommand.ExecuteReader())
			{
				dataReader.Read();
				this.deviceId = dataReader.GetInt32(0);
				this.deviceSubId = dataReader.GetInt32(1);
			}
		}

		Type defType;

		FillEnumCombo(this.comboType, typeMaker.GetDefType(StringTable.bdb(-1942035834)));
		typeMaker.GetDefType(StringTable.bdb(-1942035871));
		defType = typeMaker.GetDefType(StringTable.bdb(-1942035879));
		FillEnumCombo(this.comboOption1, defType);
		FillEnumCombo(this.comboOption2, defType);
		FillEnumCombo(this.comboOption3, defType);
		// These resets set each numeric's maximum from rangeLimits before LoadSettings. Selecting
		// a flag later overrides that maximum with the range's count.
		this.ResetFlagNumeric(this.numericFlag1);
		this.ResetFlagNumeric(this.numericFlag2);
		this.ResetFlagNumeric(this.numericFlag3);
		this.ResetFlagNumeric(this.numericFlag4);
		this.ResetControlNumeric(this.numericControl);
		this.LoadSettings();
		this.UpdateOkButton();
		// Enables the value box to match whichever type LoadSettings selected. OnTypeCommitted
		// then keeps it in step with user changes.
		UpdateValueEnabled(this.comboType, this.numericValue);
	}

	/// <summary>
	/// Upper bounds used by ApplyFlagLimit and ApplyControlLimit: 255 for the four device-flag
	/// numerics and 511 for the control numeric.
	/// </summary>
	private static readonly IDictionary<String, Int32> rangeLimits = new Dictionary<String, Int32>
	{
		{ StringTable.bdb(-1942088315), 0xff },
		{ StringTable.bdb(-1942056504), 0x1ff },
	};

	/// <summary>
	/// Each LoadFlags call points these at the newly built tables.
	/// </summary>
	private static WeakReference deviceFlagsReference = new WeakReference(null);
	private static WeakReference controlFlagsReference = new WeakReference(null);

	/// <summary>
	/// Writes "name offset " for each of the four flag combos that has a selection, then the
	/// control entry after its prefix. This matches the layout that AppendDeviceFlag and
	/// AppendControlFlag produce from stored rows. The result is empty only when no combo has a
	/// selection, and UpdateOkButton relies on that.
	/// </summary>
	internal String BuildSelectionText()
	{
		StringBuilder text = new StringBuilder();

		if (this.comboFlag1.SelectedItem != null)
		{
			text.Append(this.comboFlag1.SelectedItem.ToString());
			text.Append(' ');
			text.Append(this.numericFlag1.Value);
			text.Append(' ');
		}

		if (this.comboFlag2.SelectedItem != null)
		{
			text.Append(this.comboFlag2.SelectedItem.ToString());
			text.Append(' ');
			text.Append(this.numericFlag2.Value);
			text.Append(' ');
		}

		if (this.comboFlag3.SelectedItem != null)
		{
			text.Append(this.comboFlag3.SelectedItem.ToString());
			text.Append(' ');
			text.Append(this.numericFlag3.Value);
			text.Append(' ');
		}

		if (this.comboFlag4.SelectedItem != null)
		{
			text.Append(this.comboFlag4.SelectedItem.ToString());
			text.Append(' ');
			text.Append(this.numericFlag4.Value);
			text.Append(' ');
		}

		if (this.comboControl.SelectedItem != null)
		{
			text.Append(StringTable.bdb(-1942088335));
			text.Append(this.comboControl.SelectedItem.ToString());
			text.Append(' ');
			text.Append(this.numericControl.Value);
		}

		return text.ToString();
	}

	/// <summary>
	/// Fills the cache once per dictionary, keyed by the row's first column. The key -1 marks it as
	/// filled and is added only after all rows have been added. Later calls just look up
	/// entranceIndex and return an empty string when it is absent. The command is reused: its text
	/// and parameters are replaced here.
	/// </summary>
	internal static String LookupCachedText(IDbCommand dbCommand, Int32 interfaceId, Int32 entranceIndex, TypeMaker typeMaker, Dictionary<Int32, String> cache)
	{
		LoadFlags(typeMaker);

		if (!cache.ContainsKey(-1))
		{
			dbCommand.CommandText = StringTable.bdb(-1942088349);
			dbCommand.Parameters.Clear();
			dbCommand.AddParameter(StringTable.bdb(-1942055979), DbType.Int32).Value = interfaceId;

			StringBuilder text = new StringBuilder();

			try
			{
				foreach (Object[] row in (List<Object[]>)DBMgr.GetArray(dbCommand, dbCommand.CommandText))
				{
					Int32 index = Convert.ToInt32(row[0]);
					// Device-flag values sit at columns 2, 4, 6 and 8, and the control value sits
					// at column 15. A value that falls in no known range adds nothing to the text.
					AppendDeviceFlag(row, 2, text);
					AppendDeviceFlag(row, 4, text);
					AppendDeviceFlag(row, 6, text);
					AppendDeviceFlag(row, 8, text);
					AppendControlFlag(row, 15, text);
					cache.Add(index, text.ToString());
					// The builder is cleared so that each row's text holds only its own entries.
					text.Clear();
				}

				cache.Add(-1, String.Empty);
			}
			catch (Exception)
			{
			}
		}

		if (cache.ContainsKey(entranceIndex))
		{
			return cache[entranceIndex];
		}

		return String.Empty;
	}

	/// <summary>
	/// Converts an absolute stored value to "name offset ". For example, a range starting at 16
	/// with value 18 yields offset 3.
	/// </summary>
	private static void AppendDeviceFlag(Object[] row, Int32 column, StringBuilder text)
	{
		Int32 value = Convert.ToInt32(row[column]);
		EnumRangeItem flags = FindDeviceFlag(value);

		if (flags != null)
		{
			text.Append(flags.ToString());
			text.Append(' ');
			text.Append(GetOffset(value, flags));
			text.Append(' ');
		}
	}

	private static void AppendControlFlag(Object[] row, Int32 column, StringBuilder text)
	{
		Int32 value = Convert.ToInt32(row[column]);
		EnumRangeItem flags = FindControlFlag(value);

		if (flags != null)
		{
			text.Append(StringTable.bdb(-1942088335));
			text.Append(flags.ToString());
			text.Append(' ');
			text.Append(GetOffset(value, flags));
		}
	}

	/// <summary>
	/// Rebuilds both tables from scratch on every call. Each child of a matching XML element
	/// supplies a code, a start and a count, and is kept only if the code is defined in the
	/// corresponding enum. The entry's name comes from the enum, so two children with the same code
	/// make Add throw ArgumentException.
	/// </summary>
	private static void LoadFlags(TypeMaker typeMaker)
	{
		XmlDocument xmlDocument = null;

		using (Stream xmlStream = new LoaderStream(StringTable.bdb(-1942088636)))
		{
			xmlDocument = new XmlDocument();
			xmlDocument.Load(xmlStream);
		}

		deviceFlags = new Dictionary<String, DeviceSettingsForm.EnumRangeItem>();
		XmlNodeList deviceNodes = xmlDocument.GetElementsByTagName(StringTable.bdb(-1942088642));
		Type deviceType = typeMaker.GetDefType(StringTable.bdb(-1942088662));

		foreach (Object deviceGroup in deviceNodes)
		{
			foreach (XmlNode deviceNode in ((XmlNode)deviceGroup).ChildNodes)
			{
				Int32 deviceCode = Int32.Parse(deviceNode.Attributes[StringTable.bdb(-1942088700)].Value);
				Int32 deviceStart = Int32.Parse(deviceNode.Attributes[StringTable.bdb(-1942088689)].Value);
				Int32 deviceCount = Int32.Parse(deviceNode.Attributes[StringTable.bdb(-1942087687)].Value);

				if (Enum.IsDefined(deviceType, deviceCode))
				{
					EnumRangeItem deviceItem = new EnumRangeItem(Enum.GetName(deviceType, deviceCode),
						deviceStart, deviceCount);

					// Keyed by enum name, which is also what ToString shows in the combos.
					deviceFlags.Add(deviceItem.GetName(), deviceItem);
				}
			}
		}

		deviceFlagsReference.Target = deviceFlags;

		controlFlags = new Dictionary<String, DeviceSettingsForm.EnumRangeItem>();
		XmlNodeList controlNodes = xmlDocument.GetElementsByTagName(StringTable.bdb(-1942087707));
		Type controlType = typeMaker.GetDefType(StringTable.bdb(-1942087725));

		foreach (Object controlGroup in controlNodes)
		{
			foreach (XmlNode controlNode in ((XmlNode)controlGroup).ChildNodes)
			{
				Int32 controlStart = Int32.Parse(controlNode.Attributes[StringTable.bdb(-1942088689)].Value);
				Int32 controlCount = Int32.Parse(controlNode.Attributes[StringTable.bdb(-1942087687)].Value);
				Int32 controlCode = Int32.Parse(controlNode.Attributes[StringTable.bdb(-1942088700)].Value);

				if (Enum.IsDefined(controlType, controlCode))
				{
					EnumRangeItem controlItem = new EnumRangeItem(
						Enum.GetName(controlType, controlCode), controlStart, controlCount);

					controlFlags.Add(controlItem.GetName(), controlItem);
				}
			}
		}

		controlFlagsReference.Target = controlFlags;
	}

	/// <summary>
	/// All four device combos receive the same EnumRangeItem instances. Setting Tag to the paired
	/// numeric is what GetRangeValue, SelectDeviceFlag and OnFlagComboChanged depend on.
	/// </summary>
	private void FillFlagCombos()
	{
		this.comboFlag1.Items.AddRange(deviceFlags.Values.ToArray());
		this.comboFlag1.Tag = this.numericFlag1;

		this.comboFlag2.Items.AddRange(deviceFlags.Values.ToArray());
		this.comboFlag2.Tag = this.numericFlag2;

		this.comboFlag3.Items.AddRange(deviceFlags.Values.ToArray());
		this.comboFlag3.Tag = this.numericFlag3;

		this.comboFlag4.Items.AddRange(deviceFlags.Values.ToArray());
		this.comboFlag4.Tag = this.numericFlag4;

		this.comboControl.Items.AddRange(controlFlags.Values.ToArray());
		this.comboControl.Tag = this.numericControl;
	}

	/// <summary>
	/// Requires a selection and a Type in Tag, which FillEnumCombo sets. The selected item's name
	/// is parsed back through that enum to get its integer value.
	/// </summary>
	private static Int32 GetEnumValue(ComboBox combo)
	{
		String flagName = combo.SelectedItem.ToString();
		return (Int32)Enum.Parse(combo.Tag as Type, flagName);
	}

	/// <summary>
	/// Selects the boxed enum value that matches flagValue. A value not in the enum's list selects
	/// nothing.
	/// </summary>
	private static void SetEnumValue(ComboBox combo, Int32 flagValue)
	{
		Type enumType = combo.Tag as Type;
		combo.SelectedItem = Enum.ToObject(enumType, flagValue);
	}

	/// <summary>
	/// Tag is set to the enum type before the items are added, so the Get and Set helpers can find
	/// the type later.
	/// </summary>
	private static void FillEnumCombo(ComboBox combo, Type enumType)
	{
		combo.Tag = enumType;
		combo.Items.Clear();
		Array values = Enum.GetValues(enumType);
		Object[] items = new Object[values.Length];
		values.CopyTo(items, 0);
		combo.Items.AddRange(items);
	}

	/// <summary>
	/// Throws ArgumentOutOfRangeException for any key not in rangeLimits.
	/// </summary>
	private static Int32 GetRangeLimit(String key)
	{
		Int32 limit;

		if (rangeLimits.TryGetValue(key, out limit))
		{
			return limit;
		}

		throw new ArgumentOutOfRangeException();
	}

	/// <summary>
	/// Looks up the row for this interface and entrance. When there is none, defaults are applied:
	/// all options 0, type 0 and value 1 (the value box's minimum). Otherwise each stored absolute
	/// flag value is split into a range selection plus an offset.
	/// </summary>
	private void LoadSettings()
	{
		using (IDbCommand dbCommand = this.connection.CreateCommand())
		{
			dbCommand.CommandText = StringTable.bdb(-1942087732);

			dbCommand.AddParameter(StringTable.bdb(-1942055979), DbType.Int32).Value = this.interfaceId;
			dbCommand.AddParameter(StringTable.bdb(-1942052955), DbType.Int32).Value = this.entranceIndex;

			using (IDataReader dataReader = dbCommand.ExecuteReader())
			{
				if (!dataReader.Read())
				{
					SetEnumValue(this.comboOption1, 0);
					SetEnumValue(this.comboOption2, 0);
					SetEnumValue(this.comboOption3, 0);
					this.SetTypeValue(this.comboType, 0, this.numericValue);
					this.numericValue.Value = 1;
					return;
				}

				dataReader.GetOrdinal(StringTable.bdb(-1942029144));

				// Setting SelectedItem raises OnFlagComboChanged, which resets the numeric to 1
				// and caps it at the range count. SelectDeviceFlag writes the real offset only
				// after that, so the loaded value is the one that remains.
				this.SelectDeviceFlag(dataReader.GetInt32(dataReader.GetOrdinal(StringTable.bdb(-1942029172))), this.comboFlag1);
				this.checkFlag1.Checked = dataReader.GetBoolean(dataReader.GetOrdinal(StringTable.bdb(-1942029192)));

				this.SelectDeviceFlag(dataReader.GetInt32(dataReader.GetOrdinal(StringTable.bdb(-1942029245))), this.comboFlag2);
				this.checkFlag2.Checked = dataReader.GetBoolean(dataReader.GetOrdinal(StringTable.bdb(-1942029233)));

				this.SelectDeviceFlag(dataReader.GetInt32(dataReader.GetOrdinal(StringTable.bdb(-1942029290))), this.comboFlag3);
				this.checkFlag3.Checked = dataReader.GetBoolean(dataReader.GetOrdinal(StringTable.bdb(-1942029310)));

				this.SelectDeviceFlag(dataReader.GetInt32(dataReader.GetOrdinal(StringTable.bdb(-1942028307))), this.comboFlag4);
				this.checkFlag4.Checked = dataReader.GetBoolean(dataReader.GetOrdinal(StringTable.bdb(-1942028327)));

				SetEnumValue(this.comboOption1, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.bdb(-1942028343))));
				SetEnumValue(this.comboOption2, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.bdb(-1942028359))));
				SetEnumValue(this.comboOption3, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.bdb(-1942028375))));
				this.SetTypeValue(this.comboType, dataReader.GetInt32(dataReader.GetOrdinal(StringTable.bdb(-1942028391))), this.numericValue);

				this.numericValue.Value = dataReader.GetInt32(dataReader.GetOrdinal(StringTable.bdb(-1942028412)));
				this.SelectControlFlag(dataReader.GetInt32(dataReader.GetOrdinal(StringTable.bdb(-1942028462))), this.comboControl);
				this.checkControl.Checked = dataReader.GetBoolean(dataReader.GetOrdinal(StringTable.bdb(-1942028477)));
			}
		}
	}

	/// <summary>
	/// Sends every field as a parameter. A combo with no selection is stored as 0. If the first
	/// command affects no rows, the same parameters run again under a second command text. The
	/// parameters are then cleared so the command can be reused for record cleanup, and the sensor
	/// row is updated last.
	/// </summary>
	private void SaveSettings()
	{
		using (IDbCommand dbCommand = this.connection.CreateCommand())
		{
			dbCommand.CommandText = StringTable.bdb(-1942088026);

			dbCommand.AddParameter(StringTable.bdb(-1942055979), DbType.Int32).Value = this.interfaceId;
			dbCommand.AddParameter(StringTable.bdb(-1942052955), DbType.Int32).Value = this.entranceIndex;

			dbCommand.AddParameter(StringTable.bdb(-1942029859), DbType.String).Value = String.Empty;
			// Converts a range and offset back to an absolute value. For example, start 16 with
			// offset 3 stores 18.
			dbCommand.AddParameter(StringTable.bdb(-1942029995), DbType.Int32).Value = this.GetRangeValue(this.comboFlag1);
			dbCommand.AddParameter(StringTable.bdb(-1942030016), DbType.Int32).Value = this.GetRangeValue(this.comboFlag2);
			dbCommand.AddParameter(StringTable.bdb(-1942030001), DbType.Int32).Value = this.GetRangeValue(this.comboFlag3);
			dbCommand.AddParameter(StringTable.bdb(-1942030022), DbType.Int32).Value = this.GetRangeValue(this.comboFlag4);
			dbCommand.AddParameter(StringTable.bdb(-1942030039), DbType.Boolean).Value = this.checkFlag1.Checked;
			dbCommand.AddParameter(StringTable.bdb(-1942030056), DbType.Boolean).Value = this.checkFlag2.Checked;
			dbCommand.AddParameter(StringTable.bdb(-1942030069), DbType.Boolean).Value = this.checkFlag3.Checked;
			dbCommand.AddParameter(StringTable.bdb(-1942030086), DbType.Boolean).Value = this.checkFlag4.Checked;
			dbCommand.AddParameter(StringTable.bdb(-1942030099), DbType.Int32).Value = GetEnumValue(this.comboOption1);
			dbCommand.AddParameter(StringTable.bdb(-1942030116), DbType.Int32).Value = GetEnumValue(this.comboOption2);
			dbCommand.AddParameter(StringTable.bdb(-1942030129), DbType.Int32).Value = GetEnumValue(this.comboOption3);
			dbCommand.AddParameter(StringTable.bdb(-1942030146), DbType.Int32).Value = GetEnumValue(this.comboType);
			dbCommand.AddParameter(StringTable.bdb(-1942030164), DbType.Int32).Value = Convert.ToInt32(this.numericValue.Value);
			dbCommand.AddParameter(StringTable.bdb(-1942030209), DbType.Int32).Value = this.GetRangeValue(this.comboControl);
			dbCommand.AddParameter(StringTable.bdb(-1942030225), DbType.Boolean).Value = this.checkControl.Checked;

			if (dbCommand.ExecuteNonQuery() == 0)
			{
				// Could've been an insert
				dbCommand.CommandText = StringTable.bdb(-1942089328);

				dbCommand.ExecuteNonQuery();
			}

			dbCommand.Parameters.Clear();
			DeviceDataCleaner.DeleteDeviceRecords(this.deviceId, BraleNix.Utilities.ATSDevices.x02_Ext2VC_1000W, this.deviceSubId, dbCommand);
			this.UpdateSensors(this.interfaceId, this.entranceIndex);
		}
	}

	/// <summary>
	/// Uses its own command with three parameters: the interface id, the constant 17, and the
	/// entrance index passed in as sensorId.
	/// </summary>
	private void UpdateSensors(Int32 byInterfaceId, Int32 sensorId)
	{
		using (IDbCommand dbCommand = this.connection.CreateCommand())
		{
			String SQL = StringTable.bdb(-1942045991);
			dbCommand.Parameters.Clear();
			dbCommand.CommandText = SQL;

			dbCommand.AddParameter(StringTable.bdb(-1942054286), DbType.Int32).Value = byInterfaceId;
			dbCommand.AddParameter(StringTable.bdb(-1942046093), DbType.Int32).Value = 17;
			dbCommand.AddParameter(StringTable.bdb(-1942046081), DbType.Int32).Value = sensorId;

			dbCommand.ExecuteNonQuery();
			dbCommand.Parameters.Clear();
		}
	}

	/// <summary>
	/// Returns start + offset - 1, which is the inverse of GetOffset. The combo's Tag must be its
	/// NumericUpDown.
	/// </summary>
	private Int32 GetRangeValue(ComboBox combo)
	{
		if (combo.SelectedItem == null) {
			return 0;
		}

		EnumRangeItem flags = combo.SelectedItem as EnumRangeItem;
		NumericUpDown tag = combo.Tag as NumericUpDown;

		return flags.GetStart() + Convert.ToInt32(tag.Value) - 1;
	}

	/// <summary>
	/// Gives a 1-based position within the range. For example, val 16 with start 16 gives 1.
	/// </summary>
	private static Int32 GetOffset(Int32 val, EnumRangeItem flags)
	{
		return val - flags.GetStart() + 1;
	}

	private void SelectDeviceFlag(Int32 val, ComboBox comboBox)
	{
		EnumRangeItem flags = FindDeviceFlag(val);

		if (flags != null) {
			comboBox.SelectedItem = flags;

			NumericUpDown tag = comboBox.Tag as NumericUpDown;
			tag.Value = GetOffset(val, flags);
		}
	}

	/// <summary>
	/// A range covers values from start up to, but not including, start + count. The first matching
	/// range in dictionary order wins, and null means no range covers the value.
	/// </summary>
	private static EnumRangeItem FindDeviceFlag(Int32 value)
	{
		foreach (EnumRangeItem flags in deviceFlags.Values) {

			if (value >= flags.GetStart() && value < flags.GetStart() + flags.GetCount()) {
				return flags;
			}
		}

		return null;
	}

	/// <summary>
	/// Same as SelectDeviceFlag, but looks the value up in the control table.
	/// </summary>
	private void SelectControlFlag(Int32 value, ComboBox combo) {
		EnumRangeItem flags = FindControlFlag(value);

		if (flags != null) {
			combo.SelectedItem = flags;
			NumericUpDown tag = combo.Tag as NumericUpDown;
			tag.Value = GetOffset(value, flags);
		}
	}

	private static EnumRangeItem FindControlFlag(Int32 value)
	{
		foreach (EnumRangeItem flags in controlFlags.Values) {
			if (value >= flags.GetStart() && value < flags.GetStart() + flags.GetCount()) {
				return flags;
			}
		}

		return null;
	}

	/// <summary>
	/// Mirrors the tail of SaveSettings. After removing the row, it clears the parameters, cleans
	/// up device records and updates the sensor row in the same order.
	/// </summary>
	private void DeleteSettings()
	{
		using (IDbCommand dbCommand = this.connection.CreateCommand())
		{
			dbCommand.CommandText = StringTable.bdb(-1942029601);
			dbCommand.AddParameter(StringTable.bdb(-1942055979), DbType.Int32).Value = this.interfaceId;
			dbCommand.AddParameter(StringTable.bdb(-1942052955), DbType.Int32).Value = this.entranceIndex;
			dbCommand.ExecuteNonQuery();

			dbCommand.Parameters.Clear();
			DeviceDataCleaner.DeleteDeviceRecords(this.deviceId, BraleNix.Utilities.ATSDevices.x02_Ext2VC_1000W, this.deviceSubId, dbCommand);
			this.UpdateSensors(this.interfaceId, this.entranceIndex);
		}
	}

	/// <summary>
	/// Accepts only 0 to 10 and throws ArgumentOutOfRangeException otherwise, before selecting the
	/// value in the type combo.
	/// </summary>
	private void SetTypeValue(ComboBox combo, Int32 value, NumericUpDown numeric)
	{
		if (value < 0 || value > 10) {
			throw new ArgumentOutOfRangeException(StringTable.bdb(-1942089604), (Object)value, String.Empty);
		}

		SetEnumValue(combo, value);
	}

	/// <summary>
	/// Type values 0, 1 and 10 disable the value box, and all other types enable it.
	/// </summary>
	private static void UpdateValueEnabled(ComboBox combo, NumericUpDown num)
	{
		Int32 value = GetEnumValue(combo);

		if (value == 0 || value == 1 || value == 10) {
			num.Enabled = false;
			return;
		}

		num.Enabled = true;
	}

	private void ResetFlagNumeric(NumericUpDown num)
	{
		num.Value = 0;
		ApplyFlagLimit(num);
	}

	/// <summary>
	/// A numeric is left disabled when its minimum is not below its maximum.
	/// </summary>
	private static void ApplyFlagLimit(NumericUpDown num)
	{
		num.Maximum = GetRangeLimit(StringTable.bdb(-1942088315));
		num.Enabled = num.Minimum < num.Maximum;
	}

	private void ResetControlNumeric(NumericUpDown num)
	{
		num.Value = 0;
		ApplyControlLimit(num);
	}

	private static void ApplyControlLimit(NumericUpDown num)
	{
		num.Maximum = GetRangeLimit(StringTable.bdb(-1942056504));
		num.Enabled = num.Minimum < num.Maximum;
	}

	/// <summary>
	/// OK becomes enabled as soon as any flag or the control combo has a selection.
	/// </summary>
	private void UpdateOkButton()
	{
		this.buttonOk.Enabled = !String.IsNullOrEmpty(this.BuildSelectionText());
	}

	private void OnTypeCommitted(Object s, EventArgs e)
	{
		UpdateValueEnabled(this.comboType, this.numericValue);
	}

	/// <summary>
	/// Runs before the form closes, because the button's DialogResult is OK.
	/// </summary>
	private void OnOkClick(Object s, EventArgs e)
	{
		this.SaveSettings();
	}

	/// <summary>
	/// The Delete button's DialogResult is Ignore, so the caller can tell a delete apart from OK or
	/// Cancel.
	/// </summary>
	private void OnDeleteClick(Object s, EventArgs e)
	{
		this.DeleteSettings();
	}

	/// <summary>
	/// Shared by all five flag combos, which find their numeric through Tag. The offset restarts at
	/// 1 and is capped at the range count, and a range with only one value leaves the numeric
	/// disabled.
	/// </summary>
	private void OnFlagComboChanged(object s, EventArgs e)
	{
		ComboBox combo = s as ComboBox;
		EnumRangeItem item = combo.SelectedItem as EnumRangeItem;
		NumericUpDown numeric = combo.Tag as NumericUpDown;

		numeric.Value = 1;
		numeric.Maximum = item.GetCount();
		numeric.Enabled = item.GetCount() != 1;

		this.UpdateOkButton();
	}

	/// <summary>
	/// Disposes the designer container only when called from Dispose, not from a finalizer.
	/// </summary>
	protected override void Dispose(Boolean disposing)
	{
		if (disposing && (this.components != null))
			this.components.Dispose();
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the controls and lays them out in tableFlags. It wires the type combo's
	/// SelectionChangeCommitted and each flag combo's SelectedIndexChanged, and sets the value
	/// box's range to 1 through 255. Resources are applied before the explicit property settings,
	/// so those settings take precedence.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceSettingsForm));
		this.labelType = new Label();
		this.comboType = new ComboBox();
		this.labelValue = new Label();
		this.numericValue = new NumericUpDown();
		this.tableFlags = new TableLayoutPanel();
		this.labelFlags = new Label();
		this.labelNumbers = new Label();
		this.numericFlag1 = new NumericUpDown();
		this.numericFlag2 = new NumericUpDown();
		this.numericFlag3 = new NumericUpDown();
		this.numericFlag4 = new NumericUpDown();
		this.checkFlag1 = new CheckBox();
		this.checkFlag2 = new CheckBox();
		this.checkFlag3 = new CheckBox();
		this.checkFlag4 = new CheckBox();
		this.labelOptions = new Label();
		this.comboOption1 = new ComboBox();
		this.comboOption2 = new ComboBox();
		this.comboOption3 = new ComboBox();
		this.labelControl = new Label();
		this.numericControl = new NumericUpDown();
		this.checkControl = new CheckBox();
		this.comboFlag1 = new ComboBox();
		this.comboFlag2 = new ComboBox();
		this.comboFlag3 = new ComboBox();
		this.comboFlag4 = new ComboBox();
		this.comboControl = new ComboBox();
		this.buttonOk = new Button();
		this.buttonDelete = new Button();
		this.buttonCancel = new Button();

		((ISupportInitialize)(this.numericValue)).BeginInit();
		this.tableFlags.SuspendLayout();
		((ISupportInitialize)(this.numericFlag1)).BeginInit();
		((ISupportInitialize)(this.numericFlag2)).BeginInit();
		((ISupportInitialize)(this.numericFlag3)).BeginInit();
		((ISupportInitialize)(this.numericFlag4)).BeginInit();
		((ISupportInitialize)(this.numericControl)).BeginInit();

		this.SuspendLayout();

		resources.ApplyResources(this.labelType, StringTable.bdb(-1942029735));
		this.labelType.Name = StringTable.bdb(-1942029735);

		resources.ApplyResources(this.comboType, StringTable.bdb(-1942029747));
		this.comboType.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboType.FormattingEnabled = true;
		this.comboType.Name = StringTable.bdb(-1942029747);
		this.comboType.SelectionChangeCommitted += new EventHandler(OnTypeCommitted);

		resources.ApplyResources(this.labelValue, StringTable.bdb(-1942029790));
		this.labelValue.Name = StringTable.bdb(-1942029790);

		resources.ApplyResources(this.numericValue, StringTable.bdb(-1942029802));
		this.numericValue.Maximum = new Decimal(new Int32[] {255, 0, 0, 0});
		this.numericValue.Minimum = new Decimal(new Int32[] {1, 0, 0, 0});
		this.numericValue.Name = StringTable.bdb(-1942029802);
		this.numericValue.Value = new Decimal(new Int32[] {1, 0, 0, 0});

		resources.ApplyResources(this.tableFlags, StringTable.bdb(-1942035457));
		this.tableFlags.Controls.Add(this.labelFlags, 0, 0);
		this.tableFlags.Controls.Add(this.labelNumbers, 1, 0);
		this.tableFlags.Controls.Add(this.numericFlag1, 1, 1);
		this.tableFlags.Controls.Add(this.numericFlag2, 1, 2);
		this.tableFlags.Controls.Add(this.numericFlag3, 1, 3);
		this.tableFlags.Controls.Add(this.numericFlag4, 1, 4);
		this.tableFlags.Controls.Add(this.checkFlag1, 2, 1);
		this.tableFlags.Controls.Add(this.checkFlag2, 2, 2);
		this.tableFlags.Controls.Add(this.checkFlag3, 2, 3);
		this.tableFlags.Controls.Add(this.checkFlag4, 2, 4);
		this.tableFlags.Controls.Add(this.labelOptions, 3, 0);
		this.tableFlags.Controls.Add(this.comboOption1, 3, 1);
		this.tableFlags.Controls.Add(this.comboOption2, 3, 2);
		this.tableFlags.Controls.Add(this.comboOption3, 3, 3);
		this.tableFlags.Controls.Add(this.labelControl, 0, 5);
		this.tableFlags.Controls.Add(this.numericControl, 1, 7);
		this.tableFlags.Controls.Add(this.checkControl, 2, 7);
		this.tableFlags.Controls.Add(this.comboFlag1, 0, 1);
		this.tableFlags.Controls.Add(this.comboFlag2, 0, 2);
		this.tableFlags.Controls.Add(this.comboFlag3, 0, 3);
		this.tableFlags.Controls.Add(this.comboFlag4, 0, 4);
		this.tableFlags.Controls.Add(this.comboControl, 0, 7);
		this.tableFlags.Name = StringTable.bdb(-1942035457);

		resources.ApplyResources(this.labelFlags, StringTable.bdb(-1942030862));
		this.labelFlags.Name = StringTable.bdb(-1942030862);

		resources.ApplyResources(this.labelNumbers, StringTable.bdb(-1942030888));
		this.labelNumbers.Name = StringTable.bdb(-1942030888);

		this.numericFlag1.BorderStyle = BorderStyle.None;
		resources.ApplyResources(this.numericFlag1, StringTable.bdb(-1942031116));
		this.numericFlag1.Maximum = new Decimal(new Int32[] {255, 0, 0, 0});
		this.numericFlag1.Name = StringTable.bdb(-1942031116);
		this.numericFlag1.Value = new Decimal(new Int32[] {1, 0, 0, 0});

		this.numericFlag2.BorderStyle = BorderStyle.None;
		resources.ApplyResources(this.numericFlag2, StringTable.bdb(-1942031150));
		this.numericFlag2.Maximum = new Decimal(new Int32[] {255, 0, 0, 0});
		this.numericFlag2.Name = StringTable.bdb(-1942031150);
		this.numericFlag2.Value = new Decimal(new Int32[] {1, 0, 0, 0});

		this.numericFlag3.BorderStyle = BorderStyle.None;
		resources.ApplyResources(this.numericFlag3, StringTable.bdb(-1942031184));
		this.numericFlag3.Maximum = new Decimal(new Int32[] {255, 0, 0, 0});
		this.numericFlag3.Name = StringTable.bdb(-1942031184);
		this.numericFlag3.Value = new Decimal(new Int32[] {1, 0, 0, 0});

		this.numericFlag4.BorderStyle = BorderStyle.None;
		resources.ApplyResources(this.numericFlag4, StringTable.bdb(-1942031186));
		this.numericFlag4.Maximum = new Decimal(new Int32[] {255, 0, 0, 0});
		this.numericFlag4.Name = StringTable.bdb(-1942031186);
		this.numericFlag4.Value = new Decimal(new Int32[] {1, 0, 0, 0});

		resources.ApplyResources(this.checkFlag1, StringTable.bdb(-1942031220));
		this.checkFlag1.Name = StringTable.bdb(-1942031220);
		this.checkFlag1.UseVisualStyleBackColor = true;

		resources.ApplyResources(this.checkFlag2, StringTable.bdb(-1942031256));
		this.checkFlag2.Name = StringTable.bdb(-1942031256);
		this.checkFlag2.UseVisualStyleBackColor = true;

		resources.ApplyResources(this.checkFlag3, StringTable.bdb(-1942031292));
		this.checkFlag3.Name = StringTable.bdb(-1942031292);
		this.checkFlag3.UseVisualStyleBackColor = true;

		resources.ApplyResources(this.checkFlag4, StringTable.bdb(-1942031328));
		this.checkFlag4.Name = StringTable.bdb(-1942031328);
		this.checkFlag4.UseVisualStyleBackColor = true;

		resources.ApplyResources(this.labelOptions, StringTable.bdb(-1942031332));
		this.labelOptions.Name = StringTable.bdb(-1942031332);

		resources.ApplyResources(this.comboOption1, StringTable.bdb(-1942030352));
		this.comboOption1.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboOption1.FormattingEnabled = true;
		this.comboOption1.Name = StringTable.bdb(-1942030352);

		resources.ApplyResources(this.comboOption2, StringTable.bdb(-1942030360));
		this.comboOption2.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboOption2.FormattingEnabled = true;
		this.comboOption2.Name = StringTable.bdb(-1942030360);

		resources.ApplyResources(this.comboOption3, StringTable.bdb(-1942030400));
		this.comboOption3.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboOption3.FormattingEnabled = true;
		this.comboOption3.Name = StringTable.bdb(-1942030400);

		resources.ApplyResources(this.labelControl, StringTable.bdb(-1942030408));
		this.labelControl.Name = StringTable.bdb(-1942030408);

		this.numericControl.BorderStyle = BorderStyle.None;
		resources.ApplyResources(this.numericControl, StringTable.bdb(-1942030482));
		this.numericControl.Maximum = new Decimal(new Int32[] {255, 0, 0, 0});
		this.numericControl.Name = StringTable.bdb(-1942030482);
		this.numericControl.Value = new Decimal(new Int32[] {1, 0, 0, 0});

		resources.ApplyResources(this.checkControl, StringTable.bdb(-1942030544));
		this.checkControl.Name = StringTable.bdb(-1942030544);
		this.checkControl.UseVisualStyleBackColor = true;

		resources.ApplyResources(this.comboFlag1, StringTable.bdb(-1942089623));
		this.comboFlag1.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboFlag1.FormattingEnabled = true;
		this.comboFlag1.Name = StringTable.bdb(-1942089623);
		this.comboFlag1.SelectedIndexChanged += new EventHandler(OnFlagComboChanged);

		resources.ApplyResources(this.comboFlag2, StringTable.bdb(-1942089642));
		this.comboFlag2.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboFlag2.FormattingEnabled = true;
		this.comboFlag2.Name = StringTable.bdb(-1942089642);
		this.comboFlag2.SelectedIndexChanged += new EventHandler(OnFlagComboChanged);

		resources.ApplyResources(this.comboFlag3, StringTable.bdb(-1942089657));
		this.comboFlag3.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboFlag3.FormattingEnabled = true;
		this.comboFlag3.Name = StringTable.bdb(-1942089657);
		this.comboFlag3.SelectedIndexChanged += new EventHandler(OnFlagComboChanged);

		resources.ApplyResources(this.comboFlag4, StringTable.bdb(-1942089676));
		this.comboFlag4.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboFlag4.FormattingEnabled = true;
		this.comboFlag4.Name = StringTable.bdb(-1942089676);
		this.comboFlag4.SelectedIndexChanged += new EventHandler(OnFlagComboChanged);

		resources.ApplyResources(this.comboControl, StringTable.bdb(-1942089691));
		this.comboControl.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboControl.FormattingEnabled = true;
		this.comboControl.Name = StringTable.bdb(-1942089691);
		this.comboControl.SelectedIndexChanged += new EventHandler(OnFlagComboChanged);

		resources.ApplyResources(this.buttonOk, StringTable.bdb(-1942040313));
		this.buttonOk.DialogResult = DialogResult.OK;
		this.buttonOk.Name = StringTable.bdb(-1942040313);
		this.buttonOk.UseVisualStyleBackColor = true;
		this.buttonOk.Click += new EventHandler(OnOkClick);

		resources.ApplyResources(this.buttonDelete, StringTable.bdb(-1942040302));
		this.buttonDelete.DialogResult = DialogResult.Ignore;
		this.buttonDelete.Name = StringTable.bdb(-1942040302);
		this.buttonDelete.UseVisualStyleBackColor = true;
		this.buttonDelete.Click += new EventHandler(OnDeleteClick);

		resources.ApplyResources(this.buttonCancel, StringTable.bdb(-1942040287));
		this.buttonCancel.DialogResult = DialogResult.Cancel;
		this.buttonCancel.Name = StringTable.bdb(-1942040287);
		this.buttonCancel.UseVisualStyleBackColor = true;

		resources.ApplyResources(this, StringTable.bdb(-1942057782));
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Controls.Add(this.buttonCancel);
		this.Controls.Add(this.buttonDelete);
		this.Controls.Add(this.buttonOk);
		this.Controls.Add(this.tableFlags);
		this.Controls.Add(this.numericValue);
		this.Controls.Add(this.labelValue);
		this.Controls.Add(this.comboType);
		this.Controls.Add(this.labelType);
		this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = StringTable.bdb(-1942089706);

		((ISupportInitialize)(this.numericValue)).EndInit();
		this.tableFlags.ResumeLayout(false);
		this.tableFlags.PerformLayout();
		((ISupportInitialize)(this.numericFlag1)).EndInit();
		((ISupportInitialize)(this.numericFlag2)).EndInit();
		((ISupportInitialize)(this.numericFlag3)).EndInit();
		((ISupportInitialize)(this.numericFlag4)).EndInit();
		((ISupportInitialize)(this.numericControl)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private sealed partial class EnumRangeItem
	{
		/// <summary>
		/// This is the name shown in the combos and used as the key in the flag tables.
		/// </summary>
		private String name;
		/// <summary>
		/// This is the first absolute value the range covers.
		/// </summary>
		private Int32 start;
		/// <summary>
		/// This is how many consecutive values the range covers, and it becomes the numeric's
		/// maximum when the range is selected.
		/// </summary>
		private Int32 count;

		public EnumRangeItem(String itemName, Int32 itemStart, Int32 itemCount)
		{
			SetName(itemName);
			SetStart(itemStart);
			SetCount(itemCount);
		}

		/// <summary>
		/// Combos display this name, and both BuildSelectionText and GetEnumValue read it.
		/// </summary>
		public override String ToString()
		{
			return GetName();
		}
	}
}

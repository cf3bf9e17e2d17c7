/*
 * Defines several configuration-control types. AtsSettings reads two integer indexes from XML
 * child elements. ZoneNameStore loads zone-name mappings from an XML file chosen by the panel's
 * model and firmware, then rewrites a zone's database row when the zone is empty or still holds
 * its mapped text. ItemCatalog reads two groups of limit entries from XML and chains each entry to
 * the one read after it. The remaining types are property-grid editors, item templates and a
 * sensor list used by the configuration UI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Data;
using System.Xml;
using udutil = ZalvaRel.Configuration;
using ZalvaRel.Configuration;
using UdPluginApi.Utilities;
using Classic;
using Classic.Utilities;
using Classic.Config;
using Classic.ConfigurationControl.DGP;

sealed partial class AtsSettings
{
	/// <summary>
	/// Set only through SetPrimaryIndex from the constructor, so it stays 0 when the XML has no
	/// ATS_NODE element.
	/// </summary>
	private int mAtsNodeAddr;
	private int mVesdaNodeAddr;

	public AtsSettings(XmlNode xmlNode)
		: base()
	{
		// Only children named ATS_NODE or VESDA_NODE are read, and other children are ignored.
		// int.Parse throws on non-numeric text. If an element appears twice, the later value wins.
		foreach (XmlNode node in xmlNode.ChildNodes)
		{
			switch (node.Name)
			{
				case ATS_NODE:
					this.SetPrimaryIndex(int.Parse(node.InnerText));
					break;
				case VESDA_NODE:
					this.SetSecondaryIndex(int.Parse(node.InnerText));
					break;
			}
		}
	}

	public int GetPrimaryIndex()
	{
		return mAtsNodeAddr;
	}

	private void SetPrimaryIndex(int value)
	{
		mAtsNodeAddr = value;
	}

	public int GetSecondaryIndex()
	{
		return mVesdaNodeAddr;
	}

	private void SetSecondaryIndex(int value)
	{
		mVesdaNodeAddr = value;
	}

	/// <summary>
	/// Gives the secondary index only for ATSDevices.VESDA and null for every other type, so
	/// callers can tell "not applicable" apart from an index of 0.
	/// </summary>
	public int? GetSecondaryIndexForDevice(ATSDevices type)
	{
		int? result = null;

		if (type == ATSDevices.VESDA)
		{
			result = GetSecondaryIndex();
		}

		return result;
	}
}


sealed partial class ZoneNameStore
{
	private System.Data.IDbConnection dbConn;
	private int panelId;
	/// <summary>
	/// Keyed by each mapping's panel number. The entry under -1 is the fallback that FindZone
	/// returns for unknown keys.
	/// </summary>
	private IDictionary<int, PanelMapping> dict;

	internal ZoneNameStore(IDbCommand dbCmd, int panelId)
	{
		this.dbConn = dbCmd.Connection;
		this.panelId = panelId;
		this.dict = new Dictionary<int, PanelMapping>();

		// The definitions file depends on both the panel model and its firmware version, so panels
		// on different firmware can load different zone tables.
		var paneldata = Classic.Utilities.Configuration.PanelModelData.GetPanelData(dbCmd, this.panelId);
		var filename = Classic.Utilities.Configuration.PanelModelData.ValueOf((Classic.Utilities.Configuration.PanelModel)paneldata.Model).GetZoneNameDefinitions(paneldata.FwVersion);

		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.Load(new LoaderStream(filename));
		foreach (XmlNode xmlNode in xmlDocument.GetElementsByTagName(ZONENAME))
		{
			var zone = new PanelMapping(xmlNode);
			// Dictionary.Add throws on a repeated panel number, so a definitions file with
			// duplicates makes the constructor fail.
			dict.Add(zone.GetPanelNumber(), zone);
		}
	}

	/// <summary>
	/// An unknown key falls back to the -1 entry. For example, with keys -1, 1 and 2, FindZone(7)
	/// returns dict[-1]. If the file had no -1 entry, the indexer throws KeyNotFoundException.
	/// </summary>
	internal PanelMapping FindZone(int zoneid)
	{
		PanelMapping zn;
		if (!dict.TryGetValue(zoneid, out zn))
		{
			zn = dict[-1];
		}
		return zn;
	}

	/// <summary>
	/// Returns false only when additionalData is not a TTableData. In every other case it returns
	/// true, even when no zone row exists or nothing is written. The zone id comes from the first
	/// key value, and the mapping is looked up by the device's Language value.
	/// </summary>
	internal bool TryUpdateItem(object additionalData, int nonLocText, udutil.DeviceItemData mDeviceInfo)
	{
		if (!(additionalData is udutil.TTableData tdata))
			return false;

		var zoneId = (int)tdata.keyValuesList[0];
		SlotSet zc;
		PanelMapping zn;
		int langIndex;
		// A zone id with no database row leaves nothing to update.
		if ((zc = GetZoneConfig(zoneId, out langIndex)) == null)
		{
			return true;
		}
		if ((zn = FindZone(mDeviceInfo.Language)) == null)
		{
			return true;
		}
		// The row is rewritten only if the zone is empty or its current text equals the mapping's
		// entry for the zone's base value in this language. Any other text is left untouched.
		var nonLocTextOfZone = zn.FindEntryValue(zc.BaseValue(), langIndex);
		if (zc.IsEmpty() || zc.Matches(nonLocTextOfZone))
		{
			// If the mapping has no entry for the requested text in this language, FindEntryValue
			// yields null and no write happens.
			var newzc = zn.FindEntryValue(nonLocText, langIndex);
			if (newzc != null)
				WriteZoneConfig(newzc, zoneId);
		}
		return true;
	}

	/// <summary>
	/// Reads only the first result row and takes ten integer columns by position, so GETZONE must
	/// return them in exactly this order. Column 9 is returned as langIndex and is not stored in
	/// the SlotSet. If there is no row, it returns null with langIndex 0.
	/// </summary>
	private SlotSet GetZoneConfig(int zoneId, out int langIndex)
	{
		using (var dbcmd = dbConn.CreateCommand())
		{
			dbcmd.CommandText = GETZONE;
			dbcmd.AddParameter(ID_ZONE, DbType.Int32).Value = zoneId;
			using (var dataReader = dbcmd.ExecuteReader())
			{
				if (!dataReader.Read())
				{
					langIndex = 0;
					return null;
				}
				var dbid = dataReader.GetInt32(0);
				var address = dataReader.GetInt32(1);
				var loopId = dataReader.GetInt32(2);
				var zoneNumber = dataReader.GetInt32(3);
				var nonlocText = dataReader.GetInt32(4);
				var active = dataReader.GetInt32(5);
				var upd = dataReader.GetInt32(6);
				var def = dataReader.GetInt32(7);
				var extra = dataReader.GetInt32(8);
				langIndex = dataReader.GetInt32(9);
				return new SlotSet(dbid, address, loopId, zoneNumber, nonlocText, active, upd, def, extra);
			}
		}
	}

	/// <summary>
	/// ValueOne through ValueEight are bound, in that order, to the address, loop, zone number,
	/// text, active, update, default and extra parameters. zoneId selects the row, and the
	/// SlotSet's own database id is not written.
	/// </summary>
	private void WriteZoneConfig(SlotSet zc, int zoneId)
	{
		using (var dbcmd = dbConn.CreateCommand())
		{
			dbcmd.CommandText = UPDATEZONE;
			dbcmd.AddParameter(ADDRESS, DbType.Int32).Value = zc.ValueOne();
			dbcmd.AddParameter(LOOP_ID, DbType.Int32).Value = zc.ValueTwo();
			dbcmd.AddParameter(ZONE_NUM, DbType.Int32).Value = zc.ValueThree();
			dbcmd.AddParameter(NLOCTEXT, DbType.Int32).Value = zc.ValueFour();
			dbcmd.AddParameter(ACTIVE, DbType.Int32).Value = zc.ValueFive();
			dbcmd.AddParameter(UPD, DbType.Int32).Value = zc.ValueSix();
			dbcmd.AddParameter(DEFAULT, DbType.Int32).Value = zc.ValueSeven();
			dbcmd.AddParameter(EXTRA, DbType.Int32).Value = zc.ValueEight();
			dbcmd.AddParameter(ID_ZONE, DbType.Int32).Value = zoneId;
			dbcmd.ExecuteNonQuery();
		}
	}
}

sealed class PlaceholderEditor { }

partial class StandardItemTemplate : AlarmKeyEditor
{
	/// <summary>
	/// Uses a range of 1 to 255 with a default of 138 and turns off the default setting.
	/// </summary>
	protected override void ApplyDefaults(TTableData tableData, IDbCommand dbCommand)
	{
		this.maxValue = 255;
		this.minValue = 1;
		this.defaultValue = 138;
		this.EN54_conf_sounder = Classic.Config.CultureResources.GetString(DESCRIPTIONCONFIGURATIONEN54) + CONFSOUNDER;
		this.EN54_tstep_sounder = Classic.Config.CultureResources.GetString(DESCRIPTIONSTEPCONFIGURATIONEN54);
		this.useDefaultSetting = false;
	}
}

sealed partial class AlternateItemTemplate : AlarmKeyEditor
{
	/// <summary>
	/// Sets the default to 255 and the minimum to 1. maxValue is not assigned here, so it keeps
	/// whatever value it already had. Unlike the standard template, it turns the default setting
	/// on.
	/// </summary>
	protected override void ApplyDefaults(TTableData tableData, IDbCommand dbCommand)
	{
		this.defaultValue = 255;
		this.minValue = 1;
		this.EN54_conf_sounder = Classic.Config.CultureResources.GetString(DESCRIPTIONALTCONFIGURATIONEN54) + CONFSOUNDER;
		this.EN54_tstep_sounder = Classic.Config.CultureResources.GetString(DESCRIPTIONSTEPCONFIGURATIONEN54);
		this.useDefaultSetting = true;
	}
}

sealed partial class ZoneNameEditor : UITypeEditorDisplay
{
	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	/// <summary>
	/// A modal dialog is offered only when a descriptor context is supplied.
	/// </summary>
	public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		if (context != null)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}
		return System.Drawing.Design.UITypeEditorEditStyle.None;
	}

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		// Without a context, provider or instance, editing falls through to the base editor.
		if (context == null || provider == null || context.Instance == null)
		{
			return base.EditValue(provider, value);
		}

		PropBag propBag = (PropBag)(context.Instance);
		// For TableName, KeyFieldName and KeyValue.
		TTableData tableData = propBag.AdditionlData;
		PropertySpecDescriptor propInfo = (PropertySpecDescriptor)context.PropertyDescriptor;

		Dictionary<string, int> keyValuePair = new Dictionary<string, int>();
		tableData = propBag.AdditionlData;
		// Both keys go into one dictionary, so Add throws if the key field name and the selected
		// field name are the same.
		keyValuePair.Add(tableData.keyFieldName, (int)tableData.keyValuesList[0]);
		keyValuePair.Add(tableData.selectedFieldName, Convert.ToInt32(propInfo.GetPropId));

		DeviceSettingsDialog dropDownDlg = new DeviceSettingsDialog(keyValuePair, CONFRPCC, propBag.DBCommand, propBag.TypeMaker);
		dropDownDlg.StartPosition = FormStartPosition.CenterParent;
		var result = dropDownDlg.ShowDialog();
		// OK and No both take the dialog's filter text. Any other result returns the incoming
		// value unchanged.
		if (result == DialogResult.OK || result == DialogResult.No)
		{
			value = dropDownDlg.BuildFilterText;
		}
		return value;
	}
}

sealed class NoOpTypeEditor : UITypeEditor
{
	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		if (context != null)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}
		return System.Drawing.Design.UITypeEditorEditStyle.None;
	}

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		if (context == null || provider == null || context.Instance == null)
		{
			return base.EditValue(provider, value);
		}

		PropBag propBag = (PropBag)(context.Instance);
		// For TableName, KeyFieldName and KeyValue.
		TTableData tableData = propBag.AdditionlData;
		PropertySpecDescriptor propInfo = (PropertySpecDescriptor)context.PropertyDescriptor;
		return value;
	}
}

sealed partial class SensorNameList : DGPBaseItemList
{
	private System.ComponentModel.IContainer components = null;
	public SensorNameList(IUdFailureLog log, DGPItemData da, IDbCommand cmd, udutil.XmlPropertyParser xmlParser, udutil.TypeMaker typeMaker, udutil.TypeEditorClass miniEditor)
		: base(log, da, cmd, xmlParser, typeMaker, GetTextModified, miniEditor)
	{
		this.InitializeComponent();
	}

	/// <summary>
	/// Identity transform passed to the base list, so text is shown exactly as stored.
	/// </summary>
	private static string GetTextModified(string text)
	{
		return text;
	}

	/// <summary>
	/// Returns an empty string when the query finds no row. Otherwise it formats the first row:
	/// column 0 as is, column 1 as a name from the sensor-type enum, the localized user text, and
	/// column 2 as a name from the SENSORTEXT enum. A value not defined in an enum gives a null
	/// name, which String.Format prints as empty.
	/// </summary>
	protected override string GetSensorName(int deviceId)
	{
		List<object[]> sensor = null;

		string sqlQuery = String.Format(SELECTSENSOR, mExtraData.tableName, mExtraData.keyFieldName, mExtraData.keyValuesList[0].ToString(), mExtraData.selectedFieldName, deviceId);

		sensor = udutil.DBMgr.GetArray(mDbComm, sqlQuery);

		string deviceKind;
		string sensorName = String.Empty;

		if (sensor.Count > 0)
		{
			deviceKind = String.Empty;
			deviceKind = System.Enum.GetName(mDGPSensorType, sensor[0][1]);
			var enumName = System.Enum.GetName(mTypeMaker.GetDefType(SENSORTEXT), sensor[0][2]);
			return String.Format(INDICATORNAME, sensor[0][0], deviceKind, Classic.Config.CultureResources.GetString(USERTEXT), enumName);
		}

		return sensorName;
	}

	/// <summary>
	/// Disposes the designer container before the base class releases its own resources.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code


	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		this.AutoScaleMode = AutoScaleMode.Font;
	}


	#endregion
}

sealed partial class ItemCatalog
{
	/// <summary>
	/// Both maps are keyed by the isolator id attribute. Add throws if an id repeats within one
	/// map.
	/// </summary>
	internal Dictionary<int, PageWindow> primaryItems;
	internal Dictionary<int, PageWindow> secondaryItems;


	public ItemCatalog()
		: base()
	{
		primaryItems = new Dictionary<int, PageWindow>();
		secondaryItems = new Dictionary<int, PageWindow>();
		using (var stream = new LoaderStream(DEFINEDALGOCONFIG))
		{
			var algoConfig = new XmlDocument();
			algoConfig.Load(stream);
			LoadItems(algoConfig);
		}
	}

	/// <summary>
	/// Each entry calls ClampLimitTo with the entry read right after it. tmpIsolatorEntry is not
	/// reset between the two groups, so the last loop entry is clamped to the first node entry. For
	/// example, loop entries A and B followed by node entry C give A.ClampLimitTo(B) and then
	/// B.ClampLimitTo(C). A missing attribute or unparsable value throws and stops loading.
	/// </summary>
	internal void LoadItems(XmlDocument algoConfig)
	{
		XmlNodeList loopLimits = algoConfig.GetElementsByTagName(LOOPLIMITS);
		PageWindow tmpIsolatorEntry = null, newIsolatorEntry;
		foreach (XmlNode loopLimit in loopLimits)
		{
			foreach (XmlNode entry in loopLimit.ChildNodes)
			{
				// Every child of a limit element must carry all four attributes.
				int id = Int32.Parse(entry.Attributes[ISOLATORID].Value);
				int recordedRange= Int32.Parse(entry.Attributes[RECORDEDRANGE].Value);
				int algoKFactor = Int32.Parse(entry.Attributes[ALGOKFACTOR].Value);
				bool enabled = Boolean.Parse(entry.Attributes[ENABLED].Value);

				newIsolatorEntry = new PageWindow(id, recordedRange, algoKFactor, enabled);
				if (tmpIsolatorEntry != null)
				{
					tmpIsolatorEntry.ClampLimitTo(newIsolatorEntry);
				}
				primaryItems.Add(id, newIsolatorEntry);
				tmpIsolatorEntry = newIsolatorEntry;
			}
		}

		XmlNodeList nodeLimits = algoConfig.GetElementsByTagName(NODELIMITS);
		foreach (XmlNode nodeLimit in nodeLimits)
		{
			foreach (XmlNode entry in nodeLimit.ChildNodes)
			{
				int id = Int32.Parse(entry.Attributes[ISOLATORID].Value);
				int recordedRange = Int32.Parse(entry.Attributes[RECORDEDRANGE].Value);
				int algoKFactor = Int32.Parse(entry.Attributes[ALGOKFACTOR].Value);
				bool enabled = Boolean.Parse(entry.Attributes[ENABLED].Value);

				newIsolatorEntry = new PageWindow(id, recordedRange, algoKFactor, enabled);
				if (tmpIsolatorEntry != null)
				{
					tmpIsolatorEntry.ClampLimitTo(newIsolatorEntry);
				}
				secondaryItems.Add(id, newIsolatorEntry);
				tmpIsolatorEntry = newIsolatorEntry;
			}
		}
	}

	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for an id the XML did not define.
	/// </summary>
	public PageWindow GetPrimaryItem(int id)
	{
		return primaryItems[id];
	}

	/// <summary>
	/// ToArray returns a separate array, so callers cannot add to or remove from the catalog
	/// through it.
	/// </summary>
	public KeyValuePair<int, PageWindow>[] GetPrimaryItems()
	{
		return primaryItems.ToArray();
	}

	public PageWindow GetSecondaryItem(int id)
	{
		return secondaryItems[id];
	}

	public KeyValuePair<int, PageWindow>[] GetSecondaryItems()
	{
		return secondaryItems.ToArray();
	}
}

sealed partial class SensorLayoutBinder : FieldPanelBuilder, ITypeEditorBuilder
{
	/// <summary>
	/// textBoxes must hold at least seven elements, because index 6 is used. Only indexes 0, 1, 5
	/// and 6 are bound to combo boxes, which are placed at positions 2, 3, 5 and 6.
	/// </summary>
	public void BuildEditors(IDbCommand dbCommand, TableLayoutPanel panel, udutil.TypeMaker typeMaker, TextBox[] textBoxes, int deviceIndex)
	{
		SetupGrid(panel, 2, 7);
		this.dbCommand = dbCommand;
		this.deviceIndex = deviceIndex;
		AddEnumComboBox(panel, SENSORLABEL1, 2, typeMaker.GetDefType(SENSORTYPENAME), textBoxes[0]);
		AddEnumComboBox(panel, SENSORLABEL2, 3, typeMaker.GetDefType(SENSORTYPENAME), textBoxes[1]);
		AddLookupComboBox(panel, LOOKUPLABEL1, 5, ComboSourceKind.Sensors, textBoxes[5]);
		AddLookupComboBox(panel, LOOKUPLABEL2, 6, ComboSourceKind.Sensors, textBoxes[6]);
	}
}

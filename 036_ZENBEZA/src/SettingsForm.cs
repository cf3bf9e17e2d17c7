/*
 * Loads, edits and saves one row of the AiCard table, keyed by an equipment number (ConNo) and a
 * card number (CardNo). Card range definitions are parsed from an embedded XML resource into
 * static name-keyed tables that every instance shares. The constructor fills the combo boxes,
 * reads the board and connection numbers, and then copies the stored row into the controls. Each
 * slot combo box holds its paired NumericUpDown in Tag, and each enum combo holds its enum Type in
 * Tag; the helper methods rely on that pairing. A stored card code packs both a definition and a
 * count as StartIndex + count - 1: CPanelValue builds the code, and LookupAiCardDef with
 * LookupAiCardCount splits it again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class SettingsForm : Form
{
	/// <summary>
	/// Caller-supplied connection; each query in this form creates its own command from it.
	/// </summary>
	private readonly IDbConnection db;

	/// <summary>
	/// eqpNo is used as ConNo and inNo as CardNo in every AiCard query.
	/// </summary>
	private readonly Int32 eqpNo;
	private readonly Int32 inNo;

	/// <summary>
	/// boardId and conNo come from the constructor's lookup and are only passed on to
	/// DeviceSqlHelper.DeleteDeviceRow.
	/// </summary>
	private readonly Int32 boardId;
	private readonly Int32 conNo;

	/// <summary>
	/// Upper limits for the count spinners: "ADI" applies to slot1Count–slot4Count and "DI" to
	/// acqMuxSlotCount, looked up through ConvertToIntFromString.
	/// </summary>
	private static readonly IDictionary<String, Int32> maxValueForType = new Dictionary<String, Int32>
	{
		{ "ADI", 255 },
		{ "DI", 511 }
	};

	/// <summary>
	/// Set at the end of LoadSlotDefs from the weak references below; lookups and PopulateSlot5
	/// read these fields, not the weak references.
	/// </summary>
	private static IDictionary<String, ListItem> cardDefsByName;
	private static IDictionary<String, ListItem> openCardDefsByName;

	/// <summary>
	/// LoadSlotDefs reparses the XML only when a target is null; while the static fields above
	/// point at the same dictionaries, the targets stay alive.
	/// </summary>
	private static readonly WeakReference refCardSlotDefs = new WeakReference(null);
	private static readonly WeakReference refOpenCardSlotDefs = new WeakReference(null);

	private sealed partial class ListItem
	{
		/// <summary>
		/// Name is the enum member name for the definition's Type attribute; it is both the
		/// dictionary key and the combo text.
		/// </summary>
		private String name;
		/// <summary>
		/// A definition covers the codes StartIndex through StartIndex + CardCount - 1; for
		/// example, StartIndex 10 with CardCount 4 covers codes 10–13.
		/// </summary>
		private Int32 startIndex;
		private Int32 cardCount;

		public ListItem(String name, Int32 startIndex, Int32 cardCount)
		{
			SetName(name);
			SetStartIndex(startIndex);
			SetCardCount(cardCount);
		}

		/// <summary>
		/// The combo boxes display this text, and BuildDescription and SaveAiCard append it.
		/// </summary>
		public override String ToString()
		{
			return GetName();
		}
	}

	/// <summary>
	/// The order of calls matters here. LoadSlotDefs must fill the static tables before
	/// PopulateSlot5 adds them to the combos, and the Tag pairings and enum types must be in place
	/// before PopulateFromDb selects stored values.
	/// </summary>
	internal SettingsForm(Int32 eqpNo, Int32 inNo, IDbConnection db, TypeMaker typeMaker)
	{
		InitializeComponent();
		// Widens the maximum width to at least the narrowest screen's working-area width; with no
		// screens, the existing maximum stays.
		MaximumSize = new Size(
			Math.Max(MaximumSize.Width, Screen.AllScreens.Any() ? Screen.AllScreens.Min(screen => screen.WorkingArea.Width) : 0),
			MaximumSize.Height);

		this.eqpNo = eqpNo;
		this.inNo = inNo;
		this.db = db;

		LoadSlotDefs(typeMaker);
		PopulateSlot5();

		using (var select = db.CreateCommand())
		{
			// The query text comes from the string table, and its only parameter is @eqpNo; column
			// 0 becomes boardId and column 1 becomes conNo.
			select.CommandText = StringTable.GetString2(908893035);
			select.AddParameter("@eqpNo", DbType.Int32).Value = eqpNo;

			using (var reader = select.ExecuteReader())
			{
				reader.Read();
				boardId = reader.GetInt32(0);
				conNo = reader.GetInt32(1);
			}
		}

		// slot5Def becomes an enum combo, and its value is stored as OperationMode.
		PopulateDefinitions(slot5Def, typeMaker.GetDefType(StringTable.GetString2(908899061)));
		typeMaker.GetDefType(StringTable.GetString2(908898956));
		var definitionType = typeMaker.GetDefType(StringTable.GetString2(908898980));
		PopulateDefinitions(slot5Combo, definitionType);
		PopulateDefinitions(slot6Combo, definitionType);
		PopulateDefinitions(slot7Combo, definitionType);

		// Resets each count to 0 and sets its maximum to 255 before the stored row overwrites the
		// values.
		SetMuxRange(slot1Count);
		SetMuxRange(slot2Count);
		SetMuxRange(slot3Count);
		SetMuxRange(slot4Count);
		SetOwRange(acqMuxSlotCount);

		// Loaded here so that the SelectedIndexChanged handlers, which fire during loading, have
		// their ranges and Tag pairings ready.
		PopulateFromDb();
		// OK stays disabled until at least one slot definition is selected.
		UpdateOkButtonEnable();
		// Enables or disables slotCount according to the loaded operation mode.
		SetSlotRange(slot5Def, slotCount);
	}

	/// <summary>
	/// Each selected slot among slot1Def–slot4Def adds "Name count ", and slot6Def adds "OW" + name
	/// + " " + count with no trailing space. With A (3) in slot 1 and B (2) in slot 6, the result
	/// is "A 3 OWB 2". With nothing selected, the result is empty.
	/// </summary>
	internal String BuildDescription()
	{
		var slots = new StringBuilder();

		if (slot1Def.SelectedItem != null)
		{
			slots.Append(slot1Def.SelectedItem);
			slots.Append(' ');
			slots.Append(slot1Count.Value);
			slots.Append(' ');
		}

		if (slot2Def.SelectedItem != null)
		{
			slots.Append(slot2Def.SelectedItem);
			slots.Append(' ');
			slots.Append(slot2Count.Value);
			slots.Append(' ');
		}

		if (slot3Def.SelectedItem != null)
		{
			slots.Append(slot3Def.SelectedItem);
			slots.Append(' ');
			slots.Append(slot3Count.Value);
			slots.Append(' ');
		}

		if (slot4Def.SelectedItem != null)
		{
			slots.Append(slot4Def.SelectedItem);
			slots.Append(' ');
			slots.Append(slot4Count.Value);
			slots.Append(' ');
		}

		if (slot6Def.SelectedItem != null)
		{
			slots.Append("OW");
			slots.Append(slot6Def.SelectedItem);
			slots.Append(' ');
			slots.Append(acqMuxSlotCount.Value);
		}

		return slots.ToString();
	}

	/// <summary>
	/// Builds the same text as BuildDescription for every card of conID and caches it in
	/// slotDefsCache by CardNo. Key -1 marks the cache as filled, so the query runs only once per
	/// dictionary; one dictionary must therefore serve only one conID. An unknown slot returns an
	/// empty string.
	/// </summary>
	internal static String GetCachedDescription(IDbCommand db, Int32 conID, Int32 slot, TypeMaker typeMaker, Dictionary<Int32, String> slotDefsCache)
	{
		LoadSlotDefs(typeMaker);

		if (!slotDefsCache.ContainsKey(-1))
		{
			db.CommandText =
				"SELECT CardNo, AiType, DiType, RelayType, AcqMuxType, OwType " +
				"FROM AiCard WITH (NoLock) " +
				"WHERE ConNo = @eqpNo ";

			// The caller supplies the command, so earlier parameters are cleared before @eqpNo is
			// added.
			db.Parameters.Clear();
			db.AddParameter("@eqpNo", DbType.Int32).Value = conID;

			using (var reader = db.ExecuteReader())
			{
				StringBuilder def;

				var cardNoOrdinal = reader.GetOrdinal("CardNo");

				var t0Ordinal = reader.GetOrdinal("AiType");
				var t1Ordinal = reader.GetOrdinal("DiType");
				var t2Ordinal = reader.GetOrdinal("RelayType");
				var t3Ordinal = reader.GetOrdinal("AcqMuxType");
				var t4Ordinal = reader.GetOrdinal("OwType");

				while (reader.Read())
				{
					def = new StringBuilder();

					var cardNo = reader.GetInt32(cardNoOrdinal);
					SaveAiCard(reader.GetInt32(t0Ordinal), def);
					SaveAiCard(reader.GetInt32(t1Ordinal), def);
					SaveAiCard(reader.GetInt32(t2Ordinal), def);
					SaveAiCard(reader.GetInt32(t3Ordinal), def);
					SaveOwCard(reader.GetInt32(t4Ordinal), def);

					// A CardNo that appears twice makes Dictionary.Add throw.
					slotDefsCache.Add(cardNo, def.ToString());
				}

				// Written after all rows so that later calls skip the query.
				slotDefsCache.Add(-1, String.Empty);
			}
		}

		String slotDef;
		if (!slotDefsCache.TryGetValue(slot, out slotDef))
		{
			return String.Empty;
		}

		return slotDef;
	}

	/// <summary>
	/// A code that falls outside every card range adds nothing. Otherwise it adds "Name count ",
	/// with the count recovered from the code.
	/// </summary>
	private static void SaveAiCard(Int32 cardType, StringBuilder def)
	{
		var type = LookupAiCardDef(cardType);
		if (type != null)
		{
			def.Append(type.ToString());
			def.Append(' ');
			def.Append(LookupAiCardCount(cardType, type));
			def.Append(' ');
		}
	}

	/// <summary>
	/// Same as SaveAiCard, but it uses the open card ranges, adds the "OW" prefix and leaves no
	/// trailing space, matching the slot6Def part of BuildDescription.
	/// </summary>
	private static void SaveOwCard(Int32 cardType, StringBuilder def)
	{
		var type = LookupOwCardDef(cardType);
		if (type != null)
		{
			def.Append("OW");
			def.Append(type.ToString());
			def.Append(' ');
			def.Append(LookupAiCardCount(cardType, type));
		}
	}

	/// <summary>
	/// Each child of a CardDefs element becomes a ListItem named by Enum.GetName of its Type on the
	/// "AICardDef" enum. A Type that is not defined gives a null name, and a repeated name makes
	/// Dictionary.Add throw.
	/// </summary>
	private static void LoadSlotDefs(TypeMaker typeMaker)
	{
		// Load card slot definitions
		XmlDocument xmlDef = null;
		IDictionary<String, ListItem> cardDefs;
		if (refCardSlotDefs.Target == null)
		{
			using (var slotDefsXmlStream = new LoaderStream("ConfigurationControl.ai_do_slot_defs.xml"))
			{
				xmlDef = new XmlDocument();
				xmlDef.Load(slotDefsXmlStream);
			}
			cardDefs = new Dictionary<String, ListItem>();

			var aiCardDefs = xmlDef.GetElementsByTagName("CardDefs");
			var aiCardDefType = typeMaker.GetDefType("AICardDef");
			foreach (var aiCardDefs1 in aiCardDefs)
			{
				foreach (XmlNode aiCardDefNode in ((XmlNode)aiCardDefs1).ChildNodes)
				{
					var name = aiCardDefNode.Attributes["Name"].Value;
					var type = Int32.Parse(aiCardDefNode.Attributes["Type"].Value);
					var startIndex = Int32.Parse(aiCardDefNode.Attributes["StartIndex"].Value);
					var cardCount = Int32.Parse(aiCardDefNode.Attributes["CardCount"].Value);
					var aiCardDef = new ListItem(
						Enum.GetName(aiCardDefType, type),
						startIndex,
						cardCount);

					cardDefs.Add(aiCardDef.GetName(), aiCardDef);
				}
			}

			refCardSlotDefs.Target = cardDefs;
		}

		// Load open card slot defs
		if (refOpenCardSlotDefs.Target == null)
		{
			// The resource is loaded again only when the first block did not just load it.
			if (xmlDef == null)
			{
				using (var slotDefsXmlStream = new LoaderStream("ConfigurationControl.ai_do_slot_defs.xml"))
				{
					xmlDef = new XmlDocument();
					xmlDef.Load(slotDefsXmlStream);
				}
			}

			var openCardDefs = new Dictionary<String, ListItem>();

			var openCardDef = xmlDef.GetElementsByTagName("OpenCardDefs");
			// Open card definitions use the "OpenCardDef" enum to name their Type values.
			var openCardDefType = typeMaker.GetDefType("OpenCardDef");
			foreach (var drc in openCardDef)
			{
				foreach (XmlNode aiCardDefNode in ((XmlNode)drc).ChildNodes)
				{
					var name = aiCardDefNode.Attributes["Name"].Value;
					var startIndex = Int32.Parse(aiCardDefNode.Attributes["StartIndex"].Value);
					var cardCount = Int32.Parse(aiCardDefNode.Attributes["CardCount"].Value);
					var aiCardDef = new ListItem(
						Enum.GetName(openCardDefType, Int32.Parse(aiCardDefNode.Attributes["Type"].Value)),
						startIndex,
						cardCount);

					openCardDefs.Add(aiCardDef.GetName(), aiCardDef);
				}
			}

			refOpenCardSlotDefs.Target = openCardDefs;
		}

		// Both tables are published together after any reload.
		cardDefsByName = (IDictionary<String, ListItem>)refCardSlotDefs.Target;
		openCardDefsByName = (IDictionary<String, ListItem>)refOpenCardSlotDefs.Target;
	}

	/// <summary>
	/// Every slot list contains the same ListItem objects, so a definition found by lookup can be
	/// assigned as SelectedItem in any of them. The Tag links each combo to the count that
	/// CPanelValue and PopulateSlot5(int, ComboBox) use.
	/// </summary>
	private void PopulateSlot5()
	{
		slot1Def.Items.AddRange(cardDefsByName.Values.ToArray());
		slot1Def.Tag = slot1Count;

		slot2Def.Items.AddRange(cardDefsByName.Values.ToArray());
		slot2Def.Tag = slot2Count;

		slot3Def.Items.AddRange(cardDefsByName.Values.ToArray());
		slot3Def.Tag = slot3Count;

		slot4Def.Items.AddRange(cardDefsByName.Values.ToArray());
		slot4Def.Tag = slot4Count;

		slot6Def.Items.AddRange(openCardDefsByName.Values.ToArray());
		slot6Def.Tag = acqMuxSlotCount;
	}

	/// <summary>
	/// Converts the selected enum item back to its integer through the Type held in Tag. It throws
	/// if nothing is selected.
	/// </summary>
	private static Int32 GetIntFromDef(ComboBox comboBox)
	{
		var value = comboBox.SelectedItem.ToString();
		return (Int32)Enum.Parse(comboBox.Tag as Type, value);
	}

	private static void SetIntToDef(ComboBox comboBox, Int32 value)
	{
		var type = comboBox.Tag as Type;
		comboBox.SelectedItem = Enum.ToObject(type, value);
	}

	/// <summary>
	/// Tag must hold the enum Type before GetIntFromDef or SetIntToDef is used on this combo. The
	/// items are the boxed values in Enum.GetValues order.
	/// </summary>
	private static void PopulateDefinitions(ComboBox panelDefinition, Type definitionType)
	{
		panelDefinition.Tag = definitionType;
		panelDefinition.Items.Clear();

		var enumValues = Enum.GetValues(definitionType);
		var items = new Object[enumValues.Length];
		enumValues.CopyTo(items, 0);

		panelDefinition.Items.AddRange(items);
	}

	/// <summary>
	/// When no row exists, the enum combos and operation mode are set to 0 and slotCount to 1, and
	/// the slot combos stay empty.
	/// </summary>
	private void PopulateFromDb()
	{
		using (var select = db.CreateCommand())
		{
			select.CommandText = "SELECT AiType, Is20APatt, DiType, Is1To5OverLoadPresent, RelayType, Is1To5PeakingPresent, AcqMuxType, Is4To20PeakingPresent, " +
								  "Slot5Definition, Slot6Definition, Slot7Definition, OperationMode, TotalCards, OwType, OperateErrorCheckEnable FROM AiCard WHERE ConNo = @eqpNo AND CardNo = @inNo";

			select.AddParameter("@eqpNo", DbType.Int32).Value = eqpNo;
			select.AddParameter("@inNo", DbType.Int32).Value = inNo;

			using (var reader = select.ExecuteReader())
			{
				if (!reader.Read())
				{
					SetIntToDef(slot5Combo, 0);
					SetIntToDef(slot6Combo, 0);
					SetIntToDef(slot7Combo, 0);
					SetNumericRange(slot5Def, 0, slotCount);
					slotCount.Value = decimal.One;
					return;
				}

				// Each stored code is split into a selected definition and a count; codes outside
				// every range leave the slot empty.
				PopulateSlot5(reader.GetInt32(reader.GetOrdinal("AiType")), slot1Def);
				peakCheck.Checked = reader.GetBoolean(reader.GetOrdinal("Is20APatt"));

				PopulateSlot5(reader.GetInt32(reader.GetOrdinal("DiType")), slot2Def);
				ovldMonCheck.Checked = reader.GetBoolean(reader.GetOrdinal("Is1To5OverLoadPresent"));

				PopulateSlot5(reader.GetInt32(reader.GetOrdinal("RelayType")), slot3Def);
				ovlrMonCheck.Checked = reader.GetBoolean(reader.GetOrdinal("Is1To5PeakingPresent"));

				PopulateSlot5(reader.GetInt32(reader.GetOrdinal("AcqMuxType")), slot4Def);
				peakingOnCheck.Checked = reader.GetBoolean(reader.GetOrdinal("Is4To20PeakingPresent"));

				SetIntToDef(slot5Combo, reader.GetInt32(reader.GetOrdinal("Slot5Definition")));
				SetIntToDef(slot6Combo, reader.GetInt32(reader.GetOrdinal("Slot6Definition")));
				SetIntToDef(slot7Combo, reader.GetInt32(reader.GetOrdinal("Slot7Definition")));

				// SetNumericRange throws when OperationMode is outside 0–10.
				SetNumericRange(slot5Def, reader.GetInt32(reader.GetOrdinal("OperationMode")), slotCount);
				// TotalCards must lie within slotCount's designer range of 1–255, or NumericUpDown
				// throws.
				slotCount.Value = reader.GetInt32(reader.GetOrdinal("TotalCards"));

				PopulateSlot6(reader.GetInt32(reader.GetOrdinal("OwType")), slot6Def);
				owtsCheck.Checked = reader.GetBoolean(reader.GetOrdinal("OperateErrorCheckEnable"));
			}
		}
	}

	/// <summary>
	/// Tries an UPDATE first. When no row matches, it reuses the same parameters for an INSERT, so
	/// the form both creates and updates the row.
	/// </summary>
	private void UpdateSlot5Info()
	{
		using (var update = db.CreateCommand())
		{
			update.CommandText =
				"UPDATE AiCard SET AiType = @ai5Type, DiType = @di5Type, RelayType = @ai5DefinitionType, AcqMuxType = @acqMuxType, " +
					"Is20APatt = @ai5Is20A, Is1To5OverLoadPresent = @ai5IsOverLoadPresent, Is1To5PeakingPresent = @ai5IsPeakingPresent, Is4To20PeakingPresent = @ai5IsAiOnPeaking, " +
					"Slot5Definition = @slot5Definition, Slot6Definition = @slot6Definition, Slot7Definition = @slot7Definition, OperationMode = @acqMuxDefinition, " +
					"TotalCards = @ai5CardCount, OwType = @ow5Type, OperateErrorCheckEnable = @operateErrorCheckEnable " +
				"WHERE ConNo = @eqpNo AND CardNo = @inNo";

			update.AddParameter("@eqpNo", DbType.Int32).Value = eqpNo;
			update.AddParameter("@inNo", DbType.Int32).Value = inNo;
			// Example: a definition with StartIndex 10 and a count of 3 is stored as 12; an empty
			// slot is stored as 0.
			update.AddParameter("@ai5Type", DbType.Int32).Value = CPanelValue(slot1Def);
			update.AddParameter("@di5Type", DbType.Int32).Value = CPanelValue(slot2Def);
			update.AddParameter("@ai5DefinitionType", DbType.Int32).Value = CPanelValue(slot3Def);
			update.AddParameter("@acqMuxType", DbType.Int32).Value = CPanelValue(slot4Def);
			update.AddParameter("@ai5Is20A", DbType.Boolean).Value = peakCheck.Checked;
			update.AddParameter("@ai5IsOverLoadPresent", DbType.Boolean).Value = ovldMonCheck.Checked;
			update.AddParameter("@ai5IsPeakingPresent", DbType.Boolean).Value = ovlrMonCheck.Checked;
			update.AddParameter("@ai5IsAiOnPeaking", DbType.Boolean).Value = peakingOnCheck.Checked;
			update.AddParameter("@slot5Definition", DbType.Int32).Value = GetIntFromDef(slot5Combo);
			update.AddParameter("@slot6Definition", DbType.Int32).Value = GetIntFromDef(slot6Combo);
			update.AddParameter("@slot7Definition", DbType.Int32).Value = GetIntFromDef(slot7Combo);
			// slot5Def must have a selection, or GetIntFromDef throws; the slot combos fall back
			// to 0 instead.
			update.AddParameter("@acqMuxDefinition", DbType.Int32).Value = GetIntFromDef(slot5Def);
			update.AddParameter("@ai5CardCount", DbType.Int32).Value = Convert.ToInt32(slotCount.Value);
			update.AddParameter("@ow5Type", DbType.Int32).Value = CPanelValue(slot6Def);
			update.AddParameter("@operateErrorCheckEnable", DbType.Boolean).Value = owtsCheck.Checked;

			if (update.ExecuteNonQuery() == 0)
			{
				update.CommandText = "INSERT INTO AiCard (ConNo, CardNo, AiType, DiType, RelayType, AcqMuxType, Is20APatt, Is1To5OverLoadPresent, Is1To5PeakingPresent, Is4To20PeakingPresent, " +
									 "Slot5Definition, Slot6Definition, Slot7Definition, OperationMode, TotalCards, OwType, OperateErrorCheckEnable)" +
									 " VALUES(@eqpNo, @inNo, @ai5Type, @di5Type, @ai5DefinitionType, @acqMuxType, @ai5Is20A, @ai5IsOverLoadPresent, @ai5IsPeakingPresent, @ai5IsAiOnPeaking, " +
									 "@slot5Definition, @slot6Definition, @slot7Definition, @acqMuxDefinition, @ai5CardCount, @ow5Type, @operateErrorCheckEnable)";

				update.ExecuteNonQuery();
			}

			// The parameters are cleared so the command can be handed to DeleteDeviceRow without
			// this statement's values.
			update.Parameters.Clear();
			DeviceSqlHelper.DeleteDeviceRow(boardId, ZENBEZADevices.AiDevices, conNo, update);
			FeatureAsAi(eqpNo, inNo);
		}
	}

	/// <summary>
	/// Updates every AiCwf row with this ConNo and FeaturedInNo, whatever its current FeaturedAs
	/// value.
	/// </summary>
	private void FeatureAsAi(Int32 eqpNo, Int32 inNo)
	{
		using (var cmd = db.CreateCommand())
		{
			var SQL = @"
			UPDATE AiCwf
			SET FeaturedAs = @FeaturedAs
			WHERE ConNo = @ConNo AND FeaturedInNo = @FeaturedInNo ";
			cmd.Parameters.Clear();
			cmd.CommandText = SQL;
			cmd.AddParameter("@ConNo", DbType.Int32).Value = eqpNo;
			cmd.AddParameter("@FeaturedAs", DbType.Int32).Value = 17; // Featured as Ai
			cmd.AddParameter("@FeaturedInNo", DbType.Int32).Value = inNo;
			cmd.ExecuteNonQuery();
			cmd.Parameters.Clear();
		}
	}

	/// <summary>
	/// Computes StartIndex + count - 1. For example, StartIndex 10 with count 3 gives 12, and no
	/// selection gives 0.
	/// </summary>
	private Int32 CPanelValue(ComboBox panelSelection)
	{
		if (panelSelection.SelectedItem == null)
		{
			return 0;
		}

		var panel = panelSelection.SelectedItem as ListItem;
		var count = panelSelection.Tag as NumericUpDown;
		return panel.GetStartIndex() + Convert.ToInt32(count.Value) - 1;
	}

	/// <summary>
	/// The inverse of CPanelValue: 12 - 10 + 1 = 3.
	/// </summary>
	private static Int32 LookupAiCardCount(Int32 cpValue, ListItem panel)
	{
		return cpValue - panel.GetStartIndex() + 1;
	}

	/// <summary>
	/// Internal: helps to populate from DB
	/// </summary>
	private void PopulateSlot5(Int32 cpValue, ComboBox panelSelection)
	{
		// A code in no range leaves the combo and its count untouched.
		var panel = LookupAiCardDef(cpValue); // Output: Panel information

		if (panel == null)
		{
			return;
		}

		// Setting SelectedItem fires the SelectedIndexChanged handler, which resets the count to 1
		// and sets its maximum to CardCount. The decoded count must be set after that, and it
		// falls within 1..CardCount.
		panelSelection.SelectedItem = panel;
		var channels = panelSelection.Tag as NumericUpDown;
		channels.Value = LookupAiCardCount(cpValue, panel);
	}

	/// <summary>
	/// Ranges are half-open. The first match in dictionary enumeration order wins, so overlapping
	/// ranges resolve by that order.
	/// </summary>
	private static ListItem LookupAiCardDef(Int32 cpValue)
	{
		foreach (var panel in cardDefsByName.Values)
		{
			if (cpValue >= panel.GetStartIndex() && cpValue < panel.GetStartIndex() + panel.GetCardCount())
			{
				return panel;
			}
		}

		return null;
	}

	/// <summary>
	/// Internal: helps to populate from DB
	/// </summary>
	private void PopulateSlot6(Int32 cpValue, ComboBox panelSelection)
	{
		// Works like PopulateSlot5, but uses the open card ranges, filling slot6Def and
		// acqMuxSlotCount.
		var panel = LookupOwCardDef(cpValue); // Output: Panel information

		if (panel == null)
		{
			return;
		}

		panelSelection.SelectedItem = panel;
		var channels = panelSelection.Tag as NumericUpDown;
		channels.Value = LookupAiCardCount(cpValue, panel);
	}

	private static ListItem LookupOwCardDef(Int32 cpValue)
	{
		foreach (var panel in openCardDefsByName.Values)
		{
			if (cpValue >= panel.GetStartIndex() && cpValue < panel.GetStartIndex() + panel.GetCardCount())
			{
				return panel;
			}
		}

		return null;
	}

	/// <summary>
	/// Runs the keyed TotalCards statement, then the same device-row delete and FeaturedAs update
	/// as OK, without writing the form's values to AiCard.
	/// </summary>
	private void TransferSlotToCard()
	{
		using (var command = db.CreateCommand())
		{
			command.CommandText = "SELECT TotalCards FROM AiCard WITH (NoLock) WHERE ConNo = @eqpNo AND CardNo = @inNo";
			command.AddParameter("@eqpNo", DbType.Int32).Value = eqpNo;
			command.AddParameter("@inNo", DbType.Int32).Value = inNo;

			command.ExecuteNonQuery();
			command.Parameters.Clear();
			DeviceSqlHelper.DeleteDeviceRow(boardId, ZENBEZADevices.AiDevices, conNo, command);
			FeatureAsAi(eqpNo, inNo);
		}
	}

	/// <summary>
	/// Only "ADI" and "DI" have limits; any other key throws ArgumentOutOfRangeException.
	/// </summary>
	private static Int32 ConvertToIntFromString(String value)
	{
		Int32 me;

		if (maxValueForType.TryGetValue(value, out me))
		{
			return me;
		}

		throw new ArgumentOutOfRangeException();
	}

	/// <summary>
	/// Accepts operation modes 0–10 and selects that value in cardTypeCtl.
	/// </summary>
	private void SetNumericRange(ComboBox cardTypeCtl, Int32 cardType, NumericUpDown numberOfInputsCtl)
	{
		if (cardType < 0 || cardType > 10)
		{
			throw new ArgumentOutOfRangeException(
				"s", cardType, String.Empty);
		}

		SetIntToDef(cardTypeCtl, cardType);
	}

	/// <summary>
	/// Modes 0, 1 and 10 disable the count; every other mode enables it.
	/// </summary>
	private static void SetSlotRange(ComboBox slot, NumericUpDown slotCount)
	{
		var panelType = GetIntFromDef(slot);
		if (panelType == 0 || panelType == 1 || panelType == 10)
		{
			slotCount.Enabled = false;
		}
		else
		{
			slotCount.Enabled = true;
		}
	}

	/// <summary>
	/// Minimum is 0 for these spinners, so a value of 0 is always valid before Maximum changes, and
	/// Enabled ends up true because 0 &lt; 255.
	/// </summary>
	private void SetMuxRange(NumericUpDown ctl)
	{
		ctl.Value = Decimal.Zero;
		UpdateMuxRange(ctl);
	}

	private static void UpdateMuxRange(NumericUpDown ctl)
	{
		ctl.Maximum = ConvertToIntFromString("ADI");
		ctl.Enabled = ctl.Minimum < ctl.Maximum;
	}

	private void SetOwRange(NumericUpDown ctl)
	{
		ctl.Value = Decimal.Zero;
		UpdateOwRange(ctl);
	}

	private static void UpdateOwRange(NumericUpDown ctl)
	{
		ctl.Maximum = ConvertToIntFromString("DI");
		ctl.Enabled = ctl.Minimum < ctl.Maximum;
	}

	/// <summary>
	/// Updates OK button.
	/// </summary>
	private void UpdateOkButtonEnable()
	{
		// BuildDescription is empty exactly when no slot combo has a selection.
		var okEnabled =
			!String.IsNullOrEmpty(BuildDescription());
		ok.Enabled = okEnabled;
	}

	/// <summary>
	/// Fires only on user commits, so loading from the database does not re-run this.
	/// </summary>
	private void slot5Def_SelectionChangeCommitted(Object sender, EventArgs e)
	{
		SetSlotRange(slot5Def, slotCount);
	}

	/// <summary>
	/// The designer wires this to SelectedIndexChanged of slot1Def–slot4Def and slot6Def, so it
	/// also runs on programmatic selection. Value is set to 1 before Maximum so it stays in range,
	/// and a definition with one card locks the count.
	/// </summary>
	private void slotSelectionCombo_SelectionChangeCommitted(Object sender, EventArgs e)
	{
		// Set slot max count
		var slot = sender as ComboBox;

		var opt = slot.SelectedItem as ListItem;
		var cnt = slot.Tag as NumericUpDown;

		cnt.Value = decimal.One;
		cnt.Maximum = opt.GetCardCount();
		cnt.Enabled = opt.GetCardCount() != 1;

		UpdateOkButtonEnable();
	}

	private void slotSelectionCombo_SelectedIndexChanged(Object sender, EventArgs e)
	{
		UpdateOkButtonEnable();
	}

	/// <summary>
	/// The button's DialogResult is OK, so the form closes after the save returns.
	/// </summary>
	private void ok_Click(Object sender, EventArgs e)
	{
		// OK button handler
		UpdateSlot5Info();
	}

	/// <summary>
	/// The button's DialogResult is Ignore, which tells the caller that this path ran instead of
	/// OK.
	/// </summary>
	private void forceButton_Click(Object sender, EventArgs e)
	{
		TransferSlotToCard();
	}

	#region Dispose stuff

	protected override void Dispose(Boolean disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	#region Component Designer generated code

	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Label slotDefinitionLabel;
	/// <summary>
	/// Holds the operation mode enum saved as OperationMode; its choice also controls whether
	/// slotCount is enabled.
	/// </summary>
	private System.Windows.Forms.ComboBox slot5Def;
	private System.Windows.Forms.Label slotCountLabel;
	private System.Windows.Forms.NumericUpDown slotCount;
	private System.Windows.Forms.TableLayoutPanel slotLayout;
	private System.Windows.Forms.NumericUpDown slot3Count;
	private System.Windows.Forms.NumericUpDown slot4Count;
	private System.Windows.Forms.CheckBox ovlrMonCheck;
	private System.Windows.Forms.CheckBox peakingOnCheck;
	private System.Windows.Forms.ComboBox slot7Combo;
	private System.Windows.Forms.Label owtsOutCountLabel;
	/// <summary>
	/// Count for slot6Def, stored together with it in OwType.
	/// </summary>
	private System.Windows.Forms.NumericUpDown acqMuxSlotCount;
	private System.Windows.Forms.CheckBox owtsCheck;
	private System.Windows.Forms.Button ok;
	private System.Windows.Forms.Button forceButton;
	private System.Windows.Forms.Button cancel;
	private System.Windows.Forms.Label slotIndexLabel;
	private System.Windows.Forms.Label slotCountColumnLabel;
	private System.Windows.Forms.NumericUpDown slot1Count;
	private System.Windows.Forms.NumericUpDown slot2Count;
	private System.Windows.Forms.CheckBox peakCheck;
	private System.Windows.Forms.CheckBox ovldMonCheck;
	private System.Windows.Forms.Label slotColumnLabel;
	private System.Windows.Forms.ComboBox slot5Combo;
	private System.Windows.Forms.ComboBox slot6Combo;
	private System.Windows.Forms.ComboBox slot1Def;
	private System.Windows.Forms.ComboBox slot2Def;
	private System.Windows.Forms.ComboBox slot3Def;
	private System.Windows.Forms.ComboBox slot4Def;
	private System.Windows.Forms.ComboBox slot6Def;

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		var resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
		this.slotDefinitionLabel = new System.Windows.Forms.Label();
		this.slot5Def = new System.Windows.Forms.ComboBox();
		this.slotCountLabel = new System.Windows.Forms.Label();
		this.slotCount = new System.Windows.Forms.NumericUpDown();
		this.slotLayout = new System.Windows.Forms.TableLayoutPanel();
		this.slotIndexLabel = new System.Windows.Forms.Label();
		this.slotCountColumnLabel = new System.Windows.Forms.Label();
		this.slot1Count = new System.Windows.Forms.NumericUpDown();
		this.slot2Count = new System.Windows.Forms.NumericUpDown();
		this.slot3Count = new System.Windows.Forms.NumericUpDown();
		this.slot4Count = new System.Windows.Forms.NumericUpDown();
		this.peakCheck = new System.Windows.Forms.CheckBox();
		this.ovldMonCheck = new System.Windows.Forms.CheckBox();
		this.ovlrMonCheck = new System.Windows.Forms.CheckBox();
		this.peakingOnCheck = new System.Windows.Forms.CheckBox();
		this.slotColumnLabel = new System.Windows.Forms.Label();
		this.slot5Combo = new System.Windows.Forms.ComboBox();
		this.slot6Combo = new System.Windows.Forms.ComboBox();
		this.slot7Combo = new System.Windows.Forms.ComboBox();
		this.owtsOutCountLabel = new System.Windows.Forms.Label();
		this.acqMuxSlotCount = new System.Windows.Forms.NumericUpDown();
		this.owtsCheck = new System.Windows.Forms.CheckBox();
		this.slot1Def = new System.Windows.Forms.ComboBox();
		this.slot2Def = new System.Windows.Forms.ComboBox();
		this.slot3Def = new System.Windows.Forms.ComboBox();
		this.slot4Def = new System.Windows.Forms.ComboBox();
		this.slot6Def = new System.Windows.Forms.ComboBox();
		this.ok = new System.Windows.Forms.Button();
		this.forceButton = new System.Windows.Forms.Button();
		this.cancel = new System.Windows.Forms.Button();
		((System.ComponentModel.ISupportInitialize)(this.slotCount)).BeginInit();
		this.slotLayout.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.slot1Count)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.slot2Count)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.slot3Count)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.slot4Count)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.acqMuxSlotCount)).BeginInit();
		this.SuspendLayout();
		// 
		// slotDefinitionLabel
		// 
		resources.ApplyResources(this.slotDefinitionLabel, "slotDefinitionLabel");
		this.slotDefinitionLabel.Name = "slotDefinitionLabel";
		// 
		// slot5Def
		// 
		resources.ApplyResources(this.slot5Def, "slot5Def");
		this.slot5Def.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.slot5Def.FormattingEnabled = true;
		this.slot5Def.Name = "slot5Def";
		this.slot5Def.SelectionChangeCommitted += new System.EventHandler(this.slot5Def_SelectionChangeCommitted);
		// 
		// slotCountLabel
		// 
		resources.ApplyResources(this.slotCountLabel, "slotCountLabel");
		this.slotCountLabel.Name = "slotCountLabel";
		// 
		// slotCount
		// 
		resources.ApplyResources(this.slotCount, "slotCount");
		this.slotCount.Maximum = new decimal(new int[] {
        255,
        0,
        0,
        0});
		this.slotCount.Minimum = new decimal(new int[] {
        1,
        0,
        0,
        0});
		this.slotCount.Name = "slotCount";
		this.slotCount.Value = new decimal(new int[] {
        1,
        0,
        0,
        0});
		// 
		// slotLayout
		// 
		resources.ApplyResources(this.slotLayout, "slotLayout");
		this.slotLayout.Controls.Add(this.slotIndexLabel, 0, 0);
		this.slotLayout.Controls.Add(this.slotCountColumnLabel, 1, 0);
		this.slotLayout.Controls.Add(this.slot1Count, 1, 1);
		this.slotLayout.Controls.Add(this.slot2Count, 1, 2);
		this.slotLayout.Controls.Add(this.slot3Count, 1, 3);
		this.slotLayout.Controls.Add(this.slot4Count, 1, 4);
		this.slotLayout.Controls.Add(this.peakCheck, 2, 1);
		this.slotLayout.Controls.Add(this.ovldMonCheck, 2, 2);
		this.slotLayout.Controls.Add(this.ovlrMonCheck, 2, 3);
		this.slotLayout.Controls.Add(this.peakingOnCheck, 2, 4);
		this.slotLayout.Controls.Add(this.slotColumnLabel, 3, 0);
		this.slotLayout.Controls.Add(this.slot5Combo, 3, 1);
		this.slotLayout.Controls.Add(this.slot6Combo, 3, 2);
		this.slotLayout.Controls.Add(this.slot7Combo, 3, 3);
		this.slotLayout.Controls.Add(this.owtsOutCountLabel, 0, 5);
		this.slotLayout.Controls.Add(this.acqMuxSlotCount, 1, 7);
		this.slotLayout.Controls.Add(this.owtsCheck, 2, 7);
		this.slotLayout.Controls.Add(this.slot1Def, 0, 1);
		this.slotLayout.Controls.Add(this.slot2Def, 0, 2);
		this.slotLayout.Controls.Add(this.slot3Def, 0, 3);
		this.slotLayout.Controls.Add(this.slot4Def, 0, 4);
		this.slotLayout.Controls.Add(this.slot6Def, 0, 7);
		this.slotLayout.Name = "slotLayout";
		// 
		// slotIndexLabel
		// 
		resources.ApplyResources(this.slotIndexLabel, "slotIndexLabel");
		this.slotIndexLabel.Name = "slotIndexLabel";
		// 
		// slotCountColumnLabel
		// 
		resources.ApplyResources(this.slotCountColumnLabel, "slotCountColumnLabel");
		this.slotCountColumnLabel.Name = "slotCountColumnLabel";
		// 
		// slot1Count
		// 
		this.slot1Count.BorderStyle = System.Windows.Forms.BorderStyle.None;
		resources.ApplyResources(this.slot1Count, "slot1Count");
		this.slot1Count.Maximum = new decimal(new int[] {
        255,
        0,
        0,
        0});
		this.slot1Count.Name = "slot1Count";
		this.slot1Count.Value = new decimal(new int[] {
        1,
        0,
        0,
        0});
		// 
		// slot2Count
		// 
		this.slot2Count.BorderStyle = System.Windows.Forms.BorderStyle.None;
		resources.ApplyResources(this.slot2Count, "slot2Count");
		this.slot2Count.Maximum = new decimal(new int[] {
        255,
        0,
        0,
        0});
		this.slot2Count.Name = "slot2Count";
		this.slot2Count.Value = new decimal(new int[] {
        1,
        0,
        0,
        0});
		// 
		// slot3Count
		// 
		this.slot3Count.BorderStyle = System.Windows.Forms.BorderStyle.None;
		resources.ApplyResources(this.slot3Count, "slot3Count");
		this.slot3Count.Maximum = new decimal(new int[] {
        255,
        0,
        0,
        0});
		this.slot3Count.Name = "slot3Count";
		this.slot3Count.Value = new decimal(new int[] {
        1,
        0,
        0,
        0});
		// 
		// slot4Count
		// 
		this.slot4Count.BorderStyle = System.Windows.Forms.BorderStyle.None;
		resources.ApplyResources(this.slot4Count, "slot4Count");
		this.slot4Count.Maximum = new decimal(new int[] {
        255,
        0,
        0,
        0});
		this.slot4Count.Name = "slot4Count";
		this.slot4Count.Value = new decimal(new int[] {
        1,
        0,
        0,
        0});
		// 
		// peakCheck
		// 
		resources.ApplyResources(this.peakCheck, "peakCheck");
		this.peakCheck.Name = "peakCheck";
		this.peakCheck.UseVisualStyleBackColor = true;
		// 
		// ovldMonCheck
		// 
		resources.ApplyResources(this.ovldMonCheck, "ovldMonCheck");
		this.ovldMonCheck.Name = "ovldMonCheck";
		this.ovldMonCheck.UseVisualStyleBackColor = true;
		// 
		// ovlrMonCheck
		// 
		resources.ApplyResources(this.ovlrMonCheck, "ovlrMonCheck");
		this.ovlrMonCheck.Name = "ovlrMonCheck";
		this.ovlrMonCheck.UseVisualStyleBackColor = true;
		// 
		// peakingOnCheck
		// 
		resources.ApplyResources(this.peakingOnCheck, "peakingOnCheck");
		this.peakingOnCheck.Name = "peakingOnCheck";
		this.peakingOnCheck.UseVisualStyleBackColor = true;
		// 
		// slotColumnLabel
		// 
		resources.ApplyResources(this.slotColumnLabel, "slotColumnLabel");
		this.slotColumnLabel.Name = "slotColumnLabel";
		// 
		// slot5Combo
		// 
		resources.ApplyResources(this.slot5Combo, "slot5Combo");
		this.slot5Combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.slot5Combo.FormattingEnabled = true;
		this.slot5Combo.Name = "slot5Combo";
		// 
		// slot6Combo
		// 
		resources.ApplyResources(this.slot6Combo, "slot6Combo");
		this.slot6Combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.slot6Combo.FormattingEnabled = true;
		this.slot6Combo.Name = "slot6Combo";
		// 
		// slot7Combo
		// 
		resources.ApplyResources(this.slot7Combo, "slot7Combo");
		this.slot7Combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.slot7Combo.FormattingEnabled = true;
		this.slot7Combo.Name = "slot7Combo";
		// 
		// owtsOutCountLabel
		// 
		resources.ApplyResources(this.owtsOutCountLabel, "owtsOutCountLabel");
		this.owtsOutCountLabel.Name = "owtsOutCountLabel";
		// 
		// acqMuxSlotCount
		// 
		this.acqMuxSlotCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
		resources.ApplyResources(this.acqMuxSlotCount, "acqMuxSlotCount");
		this.acqMuxSlotCount.Maximum = new decimal(new int[] {
        255,
        0,
        0,
        0});
		this.acqMuxSlotCount.Name = "acqMuxSlotCount";
		this.acqMuxSlotCount.Value = new decimal(new int[] {
        1,
        0,
        0,
        0});
		// 
		// owtsCheck
		// 
		resources.ApplyResources(this.owtsCheck, "owtsCheck");
		this.owtsCheck.Name = "owtsCheck";
		this.owtsCheck.UseVisualStyleBackColor = true;
		// 
		// slot1Def
		// 
		resources.ApplyResources(this.slot1Def, "slot1Def");
		this.slot1Def.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.slot1Def.FormattingEnabled = true;
		this.slot1Def.Name = "slot1Def";
		this.slot1Def.SelectedIndexChanged += new System.EventHandler(this.slotSelectionCombo_SelectionChangeCommitted);
		// 
		// slot2Def
		// 
		resources.ApplyResources(this.slot2Def, "slot2Def");
		this.slot2Def.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.slot2Def.FormattingEnabled = true;
		this.slot2Def.Name = "slot2Def";
		this.slot2Def.SelectedIndexChanged += new System.EventHandler(this.slotSelectionCombo_SelectionChangeCommitted);
		// 
		// slot3Def
		// 
		resources.ApplyResources(this.slot3Def, "slot3Def");
		this.slot3Def.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.slot3Def.FormattingEnabled = true;
		this.slot3Def.Name = "slot3Def";
		this.slot3Def.SelectedIndexChanged += new System.EventHandler(this.slotSelectionCombo_SelectionChangeCommitted);
		// 
		// slot4Def
		// 
		resources.ApplyResources(this.slot4Def, "slot4Def");
		this.slot4Def.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.slot4Def.FormattingEnabled = true;
		this.slot4Def.Name = "slot4Def";
		this.slot4Def.SelectedIndexChanged += new System.EventHandler(this.slotSelectionCombo_SelectionChangeCommitted);
		// 
		// slot6Def
		// 
		resources.ApplyResources(this.slot6Def, "slot6Def");
		this.slot6Def.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.slot6Def.FormattingEnabled = true;
		this.slot6Def.Name = "slot6Def";
		this.slot6Def.SelectedIndexChanged += new System.EventHandler(this.slotSelectionCombo_SelectionChangeCommitted);
		// 
		// ok
		// 
		resources.ApplyResources(this.ok, "ok");
		this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.ok.Name = "ok";
		this.ok.UseVisualStyleBackColor = true;
		this.ok.Click += new System.EventHandler(this.ok_Click);
		// 
		// forceButton
		// 
		resources.ApplyResources(this.forceButton, "forceButton");
		this.forceButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
		this.forceButton.Name = "forceButton";
		this.forceButton.UseVisualStyleBackColor = true;
		this.forceButton.Click += new System.EventHandler(this.forceButton_Click);
		// 
		// cancel
		// 
		resources.ApplyResources(this.cancel, "cancel");
		this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.cancel.Name = "cancel";
		this.cancel.UseVisualStyleBackColor = true;
		// 
		// AiSlotForm
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.cancel);
		this.Controls.Add(this.forceButton);
		this.Controls.Add(this.ok);
		this.Controls.Add(this.slotLayout);
		this.Controls.Add(this.slotCount);
		this.Controls.Add(this.slotCountLabel);
		this.Controls.Add(this.slot5Def);
		this.Controls.Add(this.slotDefinitionLabel);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "AiSlotForm";
		((System.ComponentModel.ISupportInitialize)(this.slotCount)).EndInit();
		this.slotLayout.ResumeLayout(false);
		this.slotLayout.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.slot1Count)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.slot2Count)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.slot3Count)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.slot4Count)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.acqMuxSlotCount)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
	#endregion
	#endregion
}

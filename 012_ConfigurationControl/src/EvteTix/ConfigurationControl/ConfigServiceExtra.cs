/*
 * Supplies device-specific hooks for a configuration editor: after devices are added it seeds
 * their database rows, before deletes it clears dependent rows and checks reserved indexes, and
 * when a property changes it validates, and sometimes rewrites, the new value before it is
 * accepted. Initialize must run first, because it stores the database command, type maker, panel
 * id and parsers that most other methods read as shared state. Most work goes through that one
 * IDbCommand, either by rewriting its text and parameters or by opening sibling commands on its
 * connection. Static tables map editor names to types, device types to location keys and name
 * formats, and device types to rect-type filters used when listing where new items can go.
 */
using EvteTix.Config;
using EvteTix.ConfigurationControl.DGP;
using EvteTix.ConfigurationControl.Schedules.Entities;
using EvteTix.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace EvteTix.ConfigurationControl
{
	/// <summary>
	/// Keeps per-panel editing context in mutable fields set by Initialize, so one instance serves
	/// one panel at a time; calling Initialize again switches every later call to the new command
	/// and panel.
	/// </summary>
	public class ConfigServiceExtra : IConfigServiceExtra
	{
		/// <summary>
		/// Resolves the failure log and cipher once; the provider itself is kept for later lookups
		/// such as TypeMaker and for building TypeEditorClass.
		/// </summary>
		public ConfigServiceExtra(IServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
			failureLog = serviceProvider.Resolve<IUdFailureLog>();
			cipher = serviceProvider.Resolve<IUdPocketCipher>();
		}

		/// <summary>
		/// Enum.Parse here is case-sensitive, so a DevType that doesn't exactly match an ATSDevices
		/// member name is logged when logging is on, and the call returns without touching any row.
		/// Only GDPDevice and Barrier get follow-up initialization.
		/// </summary>
		public void AfterDeviceAdded(TTreeDeviceData deviceData, List<int> itemAddedIds, int extraData, int maxExtra)
		{
			ATSDevices devices;
			try
			{
				devices = (ATSDevices)Enum.Parse(typeof(ATSDevices), deviceData.DevType);
			}
			catch (Exception exception)
			{
				if (this.failureLog.LogOn)
				{
					this.failureLog.Write(string.Format("AfterDeviceAdded({0}, {1}, {2}, {3})", new object[] { deviceData, itemAddedIds, extraData, maxExtra, exception }));
				}
				return;
			}
			switch (devices)
			{
				case ATSDevices.GDPDevice:
					this.InitializeGdpDevices(deviceData, itemAddedIds, extraData, maxExtra);
					break;
				case ATSDevices.Barrier:
					this.InitializeBarriers(deviceData, itemAddedIds);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Must be called before the other instance methods. It sets the command, type maker, panel
		/// id and parsers they read, and builds the TypeEditorClass from the static TypeEditors
		/// map, which ExtraGridsSpecialService later passes to the grid builders.
		/// </summary>
		public TypeEditorClass Initialize(IDbCommand dbCommandParam, TypeMaker typeMakerParam, int panelIdParam, XmlPropertyParser propParserParam, XmlLocationParser deviceLocationParam)
		{
			this.currentCommand = dbCommandParam;
			this.typeMaker = typeMakerParam;
			this.panelId = panelIdParam;
			this.propertyParser = propParserParam;
			this.locationParser = deviceLocationParam;
			this.typeEditorClass = new TypeEditorClass(TypeEditors, this.serviceProvider);
			return this.typeEditorClass;
		}

		/// <summary>
		/// Builds a new reports provider on each call from the given context alone; nothing stored
		/// by Initialize is used.
		/// </summary>
		public IUdCustomReportsProvider GetUserReportProvider(IUdContext context)
		{
			return new CustomReportsProvider(context);
		}

		/// <summary>
		/// Maps a RID length to 10 to the power (length - 1), so length 6 gives 100000.
		/// AfterPropValueChangedExtraCheck refuses a new RID once the panel's stored count reaches
		/// that number. Lengths outside 4..10 throw ArgumentException.
		/// </summary>
		private static int GetRidLimit(int ridLength)
		{
			switch (ridLength)
			{
				case 4:
					return 1000;
				case 5:
					return 10000;
				case 6:
					return 100000;
				case 7:
					return 1000000;
				case 8:
					return 10000000;
				case 9:
					return 100000000;
				case 10:
					return 1000000000;
				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// Returns true to accept the edited value and false to reject it, usually after showing a
		/// message; newValue is passed by ref so a branch can replace it with the form to store.
		/// The GDPDevice and TriggerGroup branches exclude each other, but the TimeSpell and
		/// UserPage checks at the end run after either and act only when their own device type and
		/// property match.
		/// </summary>
		public bool AfterPropValueChangedExtraCheck(PropertySpecDescriptor propertyDescryptor, ref object newValue, IList<long> selected, string devType)
		{
			if (devType.Equals(ATSDevices.GDPDevice.ToString(), StringComparison.InvariantCultureIgnoreCase))
			{
				if (propertyDescryptor.GetPropId.Equals("RID", StringComparison.OrdinalIgnoreCase))
				{
					// A null value becomes an empty string so the checks below can work on text.
					string rid = ((newValue != null) ? newValue.ToString() : string.Empty);
					// On non-legacy panels an emptied RID is stored as DBNull and accepted at
					// once; on legacy panels an empty RID goes on through the same checks as any
					// other value.
					if (string.IsNullOrEmpty(rid) && !this.IsLegacyProtocol())
					{
						newValue = DBNull.Value;
						propertyDescryptor.SetValue(null, DBNull.Value);
						return true;
					}
					// Uniqueness is checked against one record, selected[0], so a RID can't be
					// assigned to several selected devices in one edit.
					if (selected.Count > 1)
					{
						MessageBox.Show(null, CultureResources.GetString("mGDPActionsMultiselectMassge"), CultureResources.GetString("mWarningCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						return false;
					}
					// Both panel settings are read from the panel row on every edit; GetPanelValue
					// returns null when no row comes back, and these unboxing casts then throw.
					int ridType = (int)ConfigServiceExtra.GetPanelValue(this.currentCommand, this.panelId, "RIDType");
					int ridLength = (int)ConfigServiceExtra.GetPanelValue(this.currentCommand, this.panelId, "RIDLength");
					// The RID must have exactly the panel's configured length: with RIDLength 6,
					// the text "12345" is rejected with the formatted length message.
					if (rid.Length != ridLength)
					{
						string message = string.Format(CultureResources.GetString("mGDPRIDIncorrectLength"), ridLength);
						MessageBox.Show(message, CultureResources.GetString("mWarningCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						return false;
					}
					// The check compares against encrypted stored values through the shared
					// cipher, with selected[0] passed as the record being edited.
					if (!EncryptedLookup.CanInsertEncryptedValueAnyOrder(this.cipher, rid, this.panelId, ridType, selected[0], this.currentCommand.Connection, null))
					{
						MessageBox.Show(null, CultureResources.GetString("mError"), CultureResources.GetString("mWarningCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						return false;
					}
					// Capacity check: with RIDLength 4 the limit is 1000, so the edit is refused
					// once 1000 encrypted entries already exist for this panel.
					if (EncryptedLookup.CountEncryptedEntries(this.cipher, this.panelId, this.currentCommand.Connection) >= ConfigServiceExtra.GetRidLimit(ridLength))
					{
						MessageBox.Show(null, ResourceStrings.GetText28(), CultureResources.GetString("mWarningCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						return false;
					}
				}
				else if (propertyDescryptor.GetPropId.Equals(StringLookup.Lookup(653562615), StringComparison.OrdinalIgnoreCase))
				{
					// The second property, matched by a looked-up name, gets the same
					// single-selection and length rules, but no empty-value shortcut and no
					// capacity limit, and it uses CanInsertEncryptedValue instead of the any-order
					// variant.
					if (selected.Count > 1)
					{
						MessageBox.Show(null, CultureResources.GetString("mGDPActionsMultiselectMassge"), CultureResources.GetString("mWarningCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						return false;
					}
					int ridType = (int)ConfigServiceExtra.GetPanelValue(this.currentCommand, this.panelId, "RIDType");
					int ridLength = (int)ConfigServiceExtra.GetPanelValue(this.currentCommand, this.panelId, "RIDLength");
					if (newValue.ToString().Length != ridLength)
					{
						string message = string.Format(CultureResources.GetString("mGDPRIDIncorrectLength"), ridLength);
						MessageBox.Show(message, CultureResources.GetString("mWarningCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						return false;
					}
					if (!EncryptedLookup.CanInsertEncryptedValue(this.cipher, newValue.ToString(), this.panelId, ridType, selected[0], this.currentCommand.Connection, null))
					{
						MessageBox.Show(null, CultureResources.GetString("mError"), CultureResources.GetString("mWarningCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						return false;
					}
				}
				else if (propertyDescryptor.GetPropId.Equals("MasterCardNo", StringComparison.InvariantCultureIgnoreCase))
				{
					string typed = ((newValue != null) ? newValue.ToString() : string.Empty);
					// The typed text is parsed into raw card bytes. The same bytes are then
					// rendered twice: once in format 0 for storage and the duplicate lookup, and
					// once in the presentation format for comparison with what the user typed.
					byte[] cardData = CardDataConverter.Parse(typed);
					// Card data made only of zero bytes clears the field: the value becomes an
					// empty string and is accepted without the selection or duplicate checks.
					if (Array.TrueForAll<byte>(cardData, (byte coordinate) => coordinate == 0))
					{
						newValue = string.Empty;
						propertyDescryptor.SetValue(null, newValue);
						return true;
					}
					if (selected.Count > 1)
					{
						MessageBox.Show(null, CultureResources.GetString("mMasterCardNoMultiselectMassge"), CultureResources.GetString("mWarningCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						return false;
					}
					string stored = CardDataConverter.ToString(0, cardData);
					// Duplicates are looked up by the format-0 string within this panel, so the
					// same card bytes are found whatever format they were typed in.
					if (IdLookup.Exists(stored, this.panelId, this.currentCommand.Connection))
					{
						MessageBox.Show(null, CultureResources.GetString("mMasterCardNoUsed"), CultureResources.GetString("mWarningCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						return false;
					}
					string presented = CardDataConverter.ToString(CardDataConverter.PresentationFormat, cardData);
					// When the typed text differs from the presentation rendering, the user sees
					// both forms and the format name. Cancel rejects the edit, and OK continues
					// with the stored form.
					if (typed != presented)
					{
						// The format name is taken from the enum type that TypeMaker returns for
						// the key as written, looked up by the current PresentationFormat value.
						string name = Enum.GetName(this.serviceProvider.Resolve<TypeMaker>().GetDefType("CardNumberInputFoemat"), CardDataConverter.PresentationFormat);
						if (MessageBox.Show(string.Format(ResourceStrings.GetText29(), typed, presented, name), ResourceStrings.GetText25(), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel)
						{
							return false;
						}
					}
					// On this path the accepted value is the format-0 string, never the text as
					// typed.
					newValue = stored;
				}
			}
			else if (devType.Equals(ATSDevices.TriggerGroup.ToString(), StringComparison.InvariantCultureIgnoreCase))
			{
				// The schedule id is the first key in the property bag's additional data; it must
				// be a boxed int or the cast throws.
				int idSchedule = (int)propertyDescryptor.pBag.AdditionlData.keyValuesList[0];
				Schedule schedule = ScheduleRepository.LoadSchedule(this.failureLog, this.currentCommand, idSchedule);
				// The first validator is set up with the SkedFromDate column, a GreaterOrEqual
				// comparison and SetActive(false). The two that follow differ only in their column
				// (SkedStartTime, SkedEndTime), a Range comparison and SetActive(true).
				QueryParameters queryCreator = new QueryParameters();
				queryCreator.SetCommand(this.currentCommand);
				queryCreator.SetText(propertyDescryptor.GetPropId);
				queryCreator.SetTitle("EVTETIX_CONFIGURATION");
				queryCreator.SetCode("PanelID");
				queryCreator.SetSize((int)selected[0]);
				queryCreator.SetPrefix("SkedFromDate");
				queryCreator.SetSuffix("ID_SkedCode");
				queryCreator.SetContext(CompareOperator.GreaterOrEqual);
				queryCreator.SetActive(false);
				// A failed date check returns false at once. The same message key is passed to all
				// three range validators.
				using (DbRangeValidator<DateTime> dateValidator = new DbRangeValidator<DateTime>(queryCreator))
				{
					if (!dateValidator.Validate(newValue, "mDateGTE2050Error"))
					{
						return false;
					}
				}
				// Selectors over a Triple<int>: func picks End, while func2 and func3 both pick
				// Start. TryStore is tried first with the (End, Start) pair and then with Start
				// alone, and only if both fail does Validate decide.
				Func<Triple<int>, int> func = (Triple<int> r) => r.End;
				Func<Triple<int>, int> func2 = (Triple<int> r) => r.Start;
				Func<Triple<int>, int> func3 = (Triple<int> r) => r.Start;
				QueryParameters queryCreator2 = new QueryParameters();
				queryCreator2.SetCommand(this.currentCommand);
				queryCreator2.SetText(propertyDescryptor.GetPropId);
				queryCreator2.SetTitle("EVTETIX_CONFIGURATION");
				queryCreator2.SetCode("PanelID");
				queryCreator2.SetSize((int)selected[0]);
				queryCreator2.SetPrefix("SkedStartTime");
				queryCreator2.SetSuffix("ID_SkedCode");
				queryCreator2.SetContext(CompareOperator.Range);
				queryCreator2.SetActive(true);
				using (DbRangeValidator<int> startValidator = new DbRangeValidator<int>(queryCreator2))
				{
					// The start time is rejected only when both TryStore attempts and the plain
					// Validate all return false; any one success lets it through.
					if (!startValidator.TryStore(newValue, func, func2) && !startValidator.TryStore(newValue, func3, null) && !startValidator.Validate(newValue, "mDateGTE2050Error"))
					{
						return false;
					}
				}
				QueryParameters queryCreator3 = new QueryParameters();
				queryCreator3.SetCommand(this.currentCommand);
				queryCreator3.SetText(propertyDescryptor.GetPropId);
				queryCreator3.SetTitle("EVTETIX_CONFIGURATION");
				queryCreator3.SetCode("PanelID");
				queryCreator3.SetSize((int)selected[0]);
				queryCreator3.SetPrefix("SkedEndTime");
				queryCreator3.SetSuffix("ID_SkedCode");
				queryCreator3.SetContext(CompareOperator.Range);
				queryCreator3.SetActive(true);
				using (DbRangeValidator<int> endValidator = new DbRangeValidator<int>(queryCreator3))
				{
					// Same three-step fallback as for the start time, now against SkedEndTime.
					if (!endValidator.TryStore(newValue, func, func2) && !endValidator.TryStore(newValue, func3, null) && !endValidator.Validate(newValue, "mDateGTE2050Error"))
					{
						return false;
					}
				}
				// From here the checks run in a fixed order and each returns false immediately, so
				// a later validator only sees values that passed the earlier ones.
				using (RecurrenceValidator recurrenceValidator = new RecurrenceValidator(this.currentCommand, propertyDescryptor, this.panelId, schedule))
				{
					if (!recurrenceValidator.IsValidSelection(newValue))
					{
						return false;
					}
				}
				// One FunctionValidator serves both checks and the final ApplyLinkedSetting, so
				// the setting it applies refers to the same schedule id and value that were
				// validated.
				FunctionValidator functionValidator = new FunctionValidator(this.failureLog, this.currentCommand, propertyDescryptor, this.typeMaker, this.panelId);
				if (!functionValidator.ValidateDate(schedule.IdSchedule, newValue))
				{
					return false;
				}
				if (!functionValidator.ValidateLinkedSlot(schedule.IdSchedule, newValue))
				{
					return false;
				}
				// The linked setting is applied only after the time-frame and schedule checks below
				// have all passed.
				bool valid = true;
				using (TimeFrameValidator timeFrameValidator = new TimeFrameValidator(this.currentCommand, propertyDescryptor, this.panelId, schedule))
				{
					if (!timeFrameValidator.ValidateTimeFrameChange(newValue))
					{
						return false;
					}
					if (!timeFrameValidator.ValidateDayChange(newValue))
					{
						return false;
					}
					if (!timeFrameValidator.ValidateOverlapChange(newValue))
					{
						return false;
					}
					// Once valid is false, the && short-circuit skips the remaining validators.
					// Only the first failing one among these reports.
					valid = valid && timeFrameValidator.ValidateEmptyTimeFrame(newValue);
					valid = valid && timeFrameValidator.ValidateDayDisable(newValue);
				}
				// Unlike the time-frame validator, which gets the panel id and schedule,
				// ScheduleValidator is given the whole selection.
				using (ScheduleValidator scheduleValidator = new ScheduleValidator(this.currentCommand, propertyDescryptor, selected, schedule))
				{
					valid = valid && scheduleValidator.ValidateChange(newValue);
				}
				// The empty-time-frame, day-disable and schedule checks are collected into valid
				// and rejected together here, after all the validator objects are disposed.
				if (!valid)
				{
					return false;
				}
				functionValidator.ApplyLinkedSetting(schedule.IdSchedule, newValue);
			}
			// Setting Activate Timezones to any value not in InactiveTimezoneValues deletes that
			// time spell's schedule rows; selected[0] is first resolved to a schedule index inside
			// DeleteTimespellSchedules.
			if (devType.Equals(ATSDevices.TimeSpell.ToString(), StringComparison.InvariantCultureIgnoreCase) && propertyDescryptor.GetPropId.Equals("Activate Timezones", StringComparison.OrdinalIgnoreCase) && !ConfigServiceExtra.InactiveTimezoneValues.Contains(newValue.ToString()))
			{
				this.DeleteTimespellSchedules((int)selected[0], true);
			}
			// Switching a user page's PageType to 0 deletes its EVTETIX_CONFIGURATION rows for
			// this panel and record; newValue must be a boxed int, or the unboxing cast throws.
			if (devType.Equals(ATSDevices.UserPage.ToString(), StringComparison.InvariantCultureIgnoreCase) && propertyDescryptor.GetPropId.Equals("PageType", StringComparison.OrdinalIgnoreCase) && (int)newValue == 0)
			{
				// A separate command on the same connection is used, so the shared currentCommand
				// keeps its text and parameters.
				using (IDbCommand command = this.currentCommand.Connection.CreateCommand())
				{
					command.CommandText = "DELETE FROM [EVTETIX_CONFIGURATION] WHERE [EVTETIX_CONFIGURATION].[PanelID] = @NORRIVAN_PANEL_ID AND [EVTETIX_CONFIGURATION].[ID_SchedUser]= @RECORD_ID";
					IDbDataParameter dbDataParameter = command.CreateParameter();
					dbDataParameter.ParameterName = "@NORRIVAN_PANEL_ID";
					dbDataParameter.DbType = DbType.Int32;
					dbDataParameter.Value = this.panelId;
					command.Parameters.Add(dbDataParameter);
					IDbDataParameter dbDataParameter2 = command.CreateParameter();
					dbDataParameter2.ParameterName = "@RECORD_ID";
					dbDataParameter2.DbType = DbType.Int32;
					dbDataParameter2.Value = (int)selected[0];
					command.Parameters.Add(dbDataParameter2);
					command.ExecuteNonQuery();
				}
			}
			// Device types without special rules, and values that pass every check, are accepted.
			return true;
		}

		/// <summary>
		/// Returns the first failure message found across all device types, or null when no rule
		/// fails.
		/// </summary>
		public string VerifyConfiguration()
		{
			string query = string.Empty;
			// Device types are walked in enum declaration order; only those with a non-empty key
			// name, a rule list and a non-empty table name are checked.
			foreach (string deviceName in Enum.GetNames(typeof(ATSDevices)))
			{
				string keyName = string.Empty;
				keyName = this.propertyParser.GetKeyName(deviceName);
				if (keyName != null && keyName.Length != 0)
				{
					string tableName = string.Empty;
					int recordsLimit;
					this.propertyParser.GetDeviceData(deviceName, out tableName, out recordsLimit);
					List<ValidationRule> deviceValidationRules = this.propertyParser.GetDeviceValidationRules(deviceName);
					if (deviceValidationRules != null && tableName.Length != 0)
					{
						List<object[]> list = new List<object[]>();
						// Panel configuration has one implicit record, the panel itself. Other
						// types read their rows through the looked-up query pattern, with the key
						// in column 0 and a device number in column 1.
						if (deviceName.Equals(ATSDevices.PanelConfiguration.ToString(), StringComparison.InvariantCultureIgnoreCase))
						{
							list.Add(new object[] { this.panelId });
						}
						else
						{
							query = string.Format(StringLookup.Lookup(653562047), keyName, tableName, this.panelId);
							list = DBMgr.GetArray(this.currentCommand, query);
						}
						foreach (object[] row in list)
						{
							// ValidateRules gets only the key, and the first failing row ends the
							// whole verification.
							string failure = this.ValidateRules(deviceValidationRules, row[0]);
							if (failure != null)
							{
								string result;
								if (deviceName.Equals(ATSDevices.PanelConfiguration.ToString(), StringComparison.InvariantCultureIgnoreCase))
								{
									result = failure;
								}
								else
								{
									// The looked-up pattern is formatted twice: first with the
									// failure text and the device caption, then that result with
									// row[1] converted to an int.
									result = string.Format(string.Format(StringLookup.Lookup(653562080), failure, CultureResources.GetString("mDeviceCaption")), Convert.ToInt32(row[1]));
								}
								return result;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Adds extra property grids for each handled model. The model checks are independent, and
		/// where a model has both, the zone grid is added before the fob grid.
		/// </summary>
		public void ExtraGridsSpecialService(string deviceType, AddPropertyEditorDelegate addPropEditorFun, int deviceId)
		{
			if (deviceType.Equals("PC1230", StringComparison.InvariantCultureIgnoreCase) || deviceType.Equals("PC1140", StringComparison.InvariantCultureIgnoreCase))
			{
				// PC1230 and PC1140 share the DGP1230 layout and get no context menu on the fob
				// grid.
				PropertyBuilder propertyBuilder = DGPUtils.GetDGPDetailsPropBuilder(this.failureLog, DGPType.DGP1230, DGPDeviceType.DGPZone, deviceId, this.currentCommand, this.propertyParser, this.typeMaker, this.panelId, this.typeEditorClass).PropBuilder;
				addPropEditorFun.Invoke("DGPZoneActions", propertyBuilder, ResourceStrings.GetText20());
				propertyBuilder = DGPUtils.GetDGPDetailsPropBuilder(this.failureLog, DGPType.DGP1230, DGPDeviceType.DGPFob, deviceId, this.currentCommand, this.propertyParser, this.typeMaker, this.panelId, this.typeEditorClass).PropBuilder;
				addPropEditorFun.Invoke("DGPFobActions", propertyBuilder, ResourceStrings.GetText18());
			}
			if (deviceType.Equals("PC1235", StringComparison.InvariantCultureIgnoreCase))
			{
				// PC1235 attaches its context menu to the grid that the delegate returns, so the
				// menu is added only after the grid exists.
				DGPItemList dgpitemList = DGPUtils.GetDGPDetailsPropBuilder(this.failureLog, DGPType.DGP1235, DGPDeviceType.DGPZone, deviceId, this.currentCommand, this.propertyParser, this.typeMaker, this.panelId, this.typeEditorClass);
				addPropEditorFun.Invoke("DGPZoneActions", dgpitemList.PropBuilder, ResourceStrings.GetText20());
				dgpitemList = DGPUtils.GetDGPDetailsPropBuilder(this.failureLog, DGPType.DGP1235, DGPDeviceType.DGPFob, deviceId, this.currentCommand, this.propertyParser, this.typeMaker, this.panelId, this.typeEditorClass);
				PropertyGrid propertyGrid = addPropEditorFun.Invoke("DGPFobActions", dgpitemList.PropBuilder, ResourceStrings.GetText18());
				dgpitemList.CreateContextMenuForDGP1235(propertyGrid);
			}
			if (deviceType.Equals("PC1236", StringComparison.InvariantCultureIgnoreCase))
			{
				// PC1236 and PC1238 use the master-panel and reader captions instead of the
				// resource texts, and reuse the same context-menu builder as PC1235.
				DGPItemList dgpitemList2 = DGPUtils.GetDGPDetailsPropBuilder(this.failureLog, DGPType.DGP1236, DGPDeviceType.DGPZone, deviceId, this.currentCommand, this.propertyParser, this.typeMaker, this.panelId, this.typeEditorClass);
				addPropEditorFun.Invoke("DGPZoneActions", dgpitemList2.PropBuilder, CultureResources.GetString("mDisplayListFromMasterPanel"));
				dgpitemList2 = DGPUtils.GetDGPDetailsPropBuilder(this.failureLog, DGPType.DGP1236, DGPDeviceType.DGPFob, deviceId, this.currentCommand, this.propertyParser, this.typeMaker, this.panelId, this.typeEditorClass);
				PropertyGrid propertyGrid = addPropEditorFun.Invoke("DGPFobActions", dgpitemList2.PropBuilder, CultureResources.GetString("mReaderCaption"));
				dgpitemList2.CreateContextMenuForDGP1235(propertyGrid);
			}
			if (deviceType.Equals("PC1238", StringComparison.InvariantCultureIgnoreCase))
			{
				DGPItemList dgpitemList3 = DGPUtils.GetDGPDetailsPropBuilder(this.failureLog, DGPType.DGP1238, DGPDeviceType.DGPZone, deviceId, this.currentCommand, this.propertyParser, this.typeMaker, this.panelId, this.typeEditorClass);
				addPropEditorFun.Invoke("DGPZoneActions", dgpitemList3.PropBuilder, CultureResources.GetString("mDisplayListFromMasterPanel"));
				dgpitemList3 = DGPUtils.GetDGPDetailsPropBuilder(this.failureLog, DGPType.DGP1238, DGPDeviceType.DGPFob, deviceId, this.currentCommand, this.propertyParser, this.typeMaker, this.panelId, this.typeEditorClass);
				PropertyGrid propertyGrid = addPropEditorFun.Invoke("DGPFobActions", dgpitemList3.PropBuilder, CultureResources.GetString("mReaderCaption"));
				dgpitemList3.CreateContextMenuForDGP1235(propertyGrid);
			}
			if (deviceType.Equals("PC1231", StringComparison.InvariantCultureIgnoreCase))
			{
				// PC1231 gets a single macro-logic grid built with the DGP125x type.
				PropertyBuilder propertyBuilder = DGPUtils.GetDGPDetailsPropBuilder(this.failureLog, DGPType.DGP125x, DGPDeviceType.DGPMacroLogic, deviceId, this.currentCommand, this.propertyParser, this.typeMaker, this.panelId, this.typeEditorClass).PropBuilder;
				addPropEditorFun.Invoke("MacroLogicActions", propertyBuilder, ResourceStrings.GetText21());
			}
			if (deviceType.Equals("PC1290", StringComparison.InvariantCultureIgnoreCase))
			{
				// For PC1290 the zone grid is shown only when the registration table already has
				// at least one row whose panel-id column equals deviceId; deviceId is formatted
				// straight into the SQL text.
				string text = string.Format("SELECT [GDPREGUSR_DEVICE].[GDPNUSR_GDPNIDIndex] FROM [GDPREGUSR_DEVICE] WHERE [GDPREGUSR_DEVICE].[GDPNUSR_PanelID] = {0}", deviceId.ToString());
				if (DBMgr.GetArray(this.currentCommand, text).Count > 0)
				{
					PropertyBuilder propertyBuilder = DGPUtils.GetDGPDetailsPropBuilder(this.failureLog, DGPType.DGP1290, DGPDeviceType.DGPZone, deviceId, this.currentCommand, this.propertyParser, this.typeMaker, this.panelId, this.typeEditorClass).PropBuilder;
					addPropEditorFun.Invoke("DGPZoneActions", propertyBuilder, ResourceStrings.GetText20());
				}
			}
		}

		/// <summary>
		/// Reports are returned fob first, then zone; each delegate returns null for models it
		/// doesn't handle.
		/// </summary>
		public List<ExtraReportDelegate> GetExtraReportsData()
		{
			return new List<ExtraReportDelegate>
			{
				new ExtraReportDelegate(this.GetFobReport),
				new ExtraReportDelegate(this.GetZoneReport)
			};
		}

		/// <summary>
		/// Removes rows that refer to each selected device before it is deleted, and returns
		/// notFound, deleted or canceled. Only the first removal that finds rows can prompt,
		/// because askUser is shared by ref and cleared there. A cancel therefore comes while
		/// result is still notFound, and the method returns at once.
		/// </summary>
		public RelatedItemService BeforeItemDelete(ICollection<int> selectedDevices, TTreeDeviceData slectedEntityNodeData, ATS1000DeviceTreeDef entityTree, params ATSDevices[] flexibleItems)
		{
			RelatedItemService result = RelatedItemService.notFound;
			bool askUser = true;
			foreach (int deviceId in selectedDevices)
			{
				// DevType comes from the one selected tree node, so every device in the loop takes
				// the same branch.
				string devType = slectedEntityNodeData.DevType;
				ATSDevices atsdevices = ATSDevices.Alarm;
				if (devType.Equals(atsdevices.ToString(), StringComparison.InvariantCultureIgnoreCase))
				{
					RelatedItemService removal;
					// When AlarmGroup is among the flexible items, alarm-group membership rows are
					// removed directly; otherwise the Allow and AllowGroup ranges computed from
					// the device id are cleared instead.
					if (Array.Exists<ATSDevices>(flexibleItems, (ATSDevices device) => device == ATSDevices.AlarmGroup))
					{
						removal = this.RemoveFromAlarmGroups(slectedEntityNodeData, deviceId, ref askUser, entityTree);
						// result keeps the first outcome that isn't notFound, so one deleted
						// anywhere makes the whole call report deleted.
						if (result == RelatedItemService.notFound)
						{
							result = removal;
						}
						if (result == RelatedItemService.canceled)
						{
							return result;
						}
					}
					else
					{
						removal = this.RemoveRelatedDevices(slectedEntityNodeData, ATSDevices.Allow, ELocation.ELT_SubarrayOfDevices, deviceId, ref askUser, entityTree);
						if (result == RelatedItemService.notFound)
						{
							result = removal;
						}
						if (result == RelatedItemService.canceled)
						{
							return result;
						}
						removal = this.RemoveRelatedDevices(slectedEntityNodeData, ATSDevices.AllowGroup, ELocation.ELT_SubarrayOfDevices, deviceId, ref askUser, entityTree);
						if (result == RelatedItemService.notFound)
						{
							result = removal;
						}
						if (result == RelatedItemService.canceled)
						{
							return result;
						}
					}
					// ESToGate and AlarmGroup ranges are cleared for alarms in both cases.
					removal = this.RemoveRelatedDevices(slectedEntityNodeData, ATSDevices.ESToGate, ELocation.ELT_SubarrayOfDevices, deviceId, ref askUser, entityTree);
					if (result == RelatedItemService.notFound)
					{
						result = removal;
					}
					if (result == RelatedItemService.canceled)
					{
						return result;
					}
					removal = this.RemoveRelatedDevices(slectedEntityNodeData, ATSDevices.AlarmGroup, ELocation.ELT_SubarrayOfDevices, deviceId, ref askUser, entityTree);
					if (result == RelatedItemService.notFound)
					{
						result = removal;
					}
					if (result == RelatedItemService.canceled)
					{
						return result;
					}
				}
				else
				{
					string devType2 = slectedEntityNodeData.DevType;
					atsdevices = ATSDevices.TimeSpell;
					if (devType2.Equals(atsdevices.ToString(), StringComparison.InvariantCultureIgnoreCase))
					{
						// Time spells clear ESToGate entries in the keypad sub-array, then their
						// schedule rows. The schedule rows are deleted without a prompt, whatever
						// the ESToGate outcome, and deviceId is used without index resolution.
						RelatedItemService removal = this.RemoveRelatedDevices(slectedEntityNodeData, ATSDevices.ESToGate, ELocation.ELT_SubarrayOfKeypads, deviceId, ref askUser, entityTree);
						if (result == RelatedItemService.notFound)
						{
							result = removal;
						}
						if (result == RelatedItemService.canceled)
						{
							return result;
						}
						this.DeleteTimespellSchedules(deviceId, false);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns captions mapped to locations where new items can go, plus a naming callback. The
		/// DoorLineRelay node feeds the device sub-array listings and the Allow node feeds the
		/// keypad sub-array listings.
		/// </summary>
		public Dictionary<string, DeviceLocation> BeforeAddNewAtlocation(TTreeDeviceData slectedEntityNodeData, int panelId, bool getAll, ATS1000DeviceTreeDef entityTree, out GetNewItemNameDelegate getNameFun)
		{
			Dictionary<string, DeviceLocation> dictionary = this.GetNewLocations(slectedEntityNodeData, panelId, getAll, entityTree.GetNodeByType("DoorLineRelay"), entityTree.GetNodeByType("Allow"));
			getNameFun = new GetNewItemNameDelegate(ConfigServiceExtra.GetNewItemName);
			return dictionary;
		}

		/// <summary>
		/// Returns false when any selected item of a checked type sits on a reserved index: 1 for
		/// IOBModule, GDPDevice and TriggerGroup, and 1 or 256 for DoorLineRelay. Unparseable
		/// types, other types and an empty selection return true.
		/// </summary>
		public bool DeleteForbiden(string deviceType, IEnumerable<DeviceItemData> selectedDevicesData)
		{
			ATSDevices atsdevices;
			try
			{
				atsdevices = (ATSDevices)Enum.Parse(typeof(ATSDevices), deviceType);
			}
			catch (Exception exception)
			{
				if (this.failureLog.LogOn)
				{
					this.failureLog.Write(string.Format("DeleteForbiden({0}, {1})", deviceType, selectedDevicesData, exception));
				}
				return true;
			}
			HashSet<int> hashSet = new HashSet<int>();
			switch (atsdevices)
			{
				case ATSDevices.IOBModule:
				case ATSDevices.GDPDevice:
					hashSet.Add(1);
					break;
				case ATSDevices.DoorLineRelay:
					hashSet.Add(1);
					hashSet.Add(256);
					break;
				case ATSDevices.TriggerGroup:
					hashSet.Add(1);
					break;
				default:
					return true;
			}
			foreach (DeviceItemData deviceItemData in selectedDevicesData)
			{
				if (hashSet.Contains(deviceItemData.Index))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only the Barrier LED property triggers work. An empty old value is treated as mode 2,
		/// and any exception is logged and shown in a message box instead of being rethrown.
		/// </summary>
		public void ExceptionalRules(PropertySpec propSpec, object oldValue, IList<long> keyList)
		{
			try
			{
				if (propSpec.Id.Equals("Barrier LED", StringComparison.InvariantCultureIgnoreCase))
				{
					if (oldValue.ToString().Length == 0)
					{
						oldValue = 2;
					}
					this.UpdateRidsForLedChange(Convert.ToInt32(oldValue), Convert.ToInt32(propSpec.Value), keyList);
				}
			}
			catch (Exception exception)
			{
				if (this.failureLog.LogOn)
				{
					this.failureLog.Write(string.Format("ExceptionalRules({0}, {1}, {2})", new object[] { propSpec, oldValue, keyList, exception }));
				}
				MessageBox.Show(exception.Message);
			}
		}

		/// <summary>
		/// For each new GDP device, a free RID is generated on legacy panels, encrypted and written
		/// to the RID column. A count query then decides whether Max User No. gets extraData: with
		/// maxExtra 10, a count of 10 still sets it, while 11 doesn't.
		/// </summary>
		private void InitializeGdpDevices(TTreeDeviceData deviceData, IList<int> itemIds, int extraData, int maxExtra)
		{
			List<long> list = new List<long>();
			foreach (int itemId in itemIds)
			{
				// The single-id list is reused for each item, so every update touches only the
				// current row.
				list.Clear();
				list.Add((long)itemId);
				string rid = this.GenerateRid();
				if (!string.IsNullOrEmpty(rid))
				{
					// The cipher is resolved from the provider here rather than taken from the
					// cipher field.
					CommandUpdateExtensions.UpdateBinaryRows(this.currentCommand, deviceData.TableName, deviceData.KeyField, list, "RID", this.serviceProvider.Resolve<IUdPocketCipher>().EncryptData(rid));
				}
				// The shared command's text and parameters are overwritten here, and the
				// parameters are cleared again after the scalar so later users of currentCommand
				// start without them.
				this.currentCommand.CommandText = StringLookup.Lookup(653563636);
				this.currentCommand.Parameters.Clear();
				this.currentCommand.AddParameter("@NORRIVAN_GDP_ID", DbType.Int32).Value = itemId;
				int count = Convert.ToInt32(this.currentCommand.ExecuteScalar());
				this.currentCommand.Parameters.Clear();
				if (count <= maxExtra)
				{
					CommandUpdateExtensions.UpdateRows(this.currentCommand, deviceData.TableName, deviceData.KeyField, list, "Max User No.", extraData);
				}
			}
		}

		/// <summary>
		/// For each new barrier, reads its board address and input count and derives the exit, door
		/// and route relay lines. Each line is written only if the matching converter finds that
		/// value for this panel and item, and then the default entry mapping is saved.
		/// </summary>
		private void InitializeBarriers(TTreeDeviceData deviceData, IList<int> itemIds)
		{
			PanelVersion panelVersion = new PanelVersion((string)ConfigServiceExtra.GetPanelValue(this.currentCommand, this.panelId, "PanelVersionCode"));
			foreach (int itemId in itemIds)
			{
				this.currentCommand.CommandText = "SELECT [IOB_BoardAddress],[IOB_Inputs] FROM [IOBSRVD_DEVICE] WHERE [IOBSRVD_DEVICE].[IOB_DEVICEIndex] = @NORRIVAN_BARRIER_ID";
				this.currentCommand.Parameters.Clear();
				this.currentCommand.AddParameter("@NORRIVAN_BARRIER_ID", DbType.Int32).Value = itemId;
				int boardAddress;
				int inputs;
				using (IDataReader dataReader = this.currentCommand.ExecuteReader())
				{
					dataReader.Read();
					int boardAddressOrdinal = dataReader.GetOrdinal("IOB_BoardAddress");
					int inputsOrdinal = dataReader.GetOrdinal("IOB_Inputs");
					// A NULL board address reads as 0, which makes both relay-line helpers return
					// 0; IOB_Inputs is read without a NULL check.
					boardAddress = (dataReader.IsDBNull(boardAddressOrdinal) ? 0 : dataReader.GetInt32(boardAddressOrdinal));
					inputs = dataReader.GetInt32(inputsOrdinal);
				}
				List<long> list = new List<long>();
				list.Add((long)itemId);
				int exitRelayLine = ConfigServiceExtra.GetExitRelayLine(boardAddress, inputs);
				int doorRelayLine = ConfigServiceExtra.GetDoorRelayLine(boardAddress, inputs);
				if (new ChoiceValueConverter.DoorThreeConverter().ExistsInDatabase(deviceData.PanelId, itemId, exitRelayLine, this.currentCommand.Connection))
				{
					CommandUpdateExtensions.UpdateRows(this.currentCommand, deviceData.TableName, deviceData.KeyField, list, StringLookup.Lookup(653563370), exitRelayLine);
				}
				if (new RangeChoiceConverter.DoorConverter().HasMatchingEntry(deviceData.PanelId, itemId, doorRelayLine, this.currentCommand.Connection))
				{
					// The door line is written to two looked-up columns, and a third column, whose
					// name is formatted with the door line, is set to true.
					CommandUpdateExtensions.UpdateRows(this.currentCommand, deviceData.TableName, deviceData.KeyField, list, StringLookup.Lookup(653563387), doorRelayLine);
					CommandUpdateExtensions.UpdateRows(this.currentCommand, deviceData.TableName, deviceData.KeyField, list, StringLookup.Lookup(653563338), doorRelayLine);
					CommandUpdateExtensions.UpdateRows(this.currentCommand, deviceData.TableName, deviceData.KeyField, list, string.Format(StringLookup.Lookup(653563353), doorRelayLine), true);
				}
				if (new RangeChoiceConverter.RouteConverter().HasMatchingEntry(deviceData.PanelId, itemId, doorRelayLine + 1, this.currentCommand.Connection))
				{
					CommandUpdateExtensions.UpdateRows(this.currentCommand, deviceData.TableName, deviceData.KeyField, list, StringLookup.Lookup(653562916), doorRelayLine + 1);
				}
				// Runs for every barrier, whether or not any relay line was written.
				new EntryListDisplay.FirstFunctionEditor().SaveDefaultMapping(this.currentCommand.Connection, this.panelId, itemId);
			}
		}

		/// <summary>
		/// Each step in board address adds 32, and within a board the offset is 16 plus the input
		/// count: board 1 with 3 inputs gives 0*32+16+3 = 19. Board addresses of 0 or less give 0.
		/// </summary>
		private static int GetExitRelayLine(int boardAddress, int inputs)
		{
			if (boardAddress <= 0)
			{
				return 0;
			}
			return (boardAddress - 1) * 32 + 16 + inputs;
		}

		/// <summary>
		/// Once the board address is positive, the result depends only on the input count: 5 inputs
		/// give 9.
		/// </summary>
		private static int GetDoorRelayLine(int boardAddress, int inputs)
		{
			if (boardAddress <= 0)
			{
				return 0;
			}
			return 2 * inputs - 1;
		}

		/// <summary>
		/// Acts only when the LED mode moves from outside 3..7 into that range, such as 2 to 5 (an
		/// empty old value reads as 2); 4 to 6 or 5 to 1 do nothing. For each key it reads that
		/// key's local RIDs and runs the looked-up update for every RID the looked-up pattern
		/// doesn't match.
		/// </summary>
		private void UpdateRidsForLedChange(int oldMode, int newMode, IList<long> keyList)
		{
			Predicate<int> predicate = (int mode) => mode >= 3 && mode <= 7;
			if (!predicate(oldMode) && predicate(newMode))
			{
				Regex regex = new Regex(StringLookup.Lookup(653568944), RegexOptions.Singleline);
				// Two commands on the shared connection leave currentCommand untouched. Their
				// parameters are created once, and only the values change per key and per RID.
				using (IDbCommand readCommand = this.currentCommand.Connection.CreateCommand())
				{
					using (IDbCommand updateCommand = this.currentCommand.Connection.CreateCommand())
					{
						readCommand.CommandText = "SELECT [GDPNLCL_GDPNLocal] FROM [GDPREGUSR_LOCAL] WHERE [GDPNLCL_PanelID] = @NORRIVAN_PANEL_ID";
						IDbDataParameter readPanelId = readCommand.AddParameter("@NORRIVAN_PANEL_ID", DbType.Int32);
						updateCommand.CommandText = StringLookup.Lookup(653562992);
						IDbDataParameter updatePanelId = updateCommand.AddParameter("@NORRIVAN_PANEL_ID", DbType.Int32);
						IDbDataParameter updatedRid = updateCommand.AddParameter("@UPDATED_RID", DbType.String, 12);
						foreach (long key in keyList)
						{
							// RIDs are collected first so the reader is closed before updates run
							// on the same connection.
							List<string> rids = new List<string>(64);
							// Each key from keyList is bound to the panel-id parameter of both
							// commands.
							readPanelId.Value = key;
							using (IDataReader dataReader = readCommand.ExecuteReader())
							{
								while (dataReader.Read())
								{
									rids.Add(dataReader.GetString(0));
								}
							}
							foreach (string rid in rids)
							{
								if (!regex.IsMatch(rid))
								{
									updatePanelId.Value = key;
									updatedRid.Value = rid;
									updateCommand.ExecuteNonQuery();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Legacy means the panel version's protocol number is below 3000; the version is read from
		/// the panel row on each call.
		/// </summary>
		private bool IsLegacyProtocol()
		{
			return new PanelVersion((string)ConfigServiceExtra.GetPanelValue(this.currentCommand, this.panelId, "PanelVersionCode")).Protocol < 3000;
		}

		/// <summary>
		/// Returns null on non-legacy panels or when no free value exists. It starts from a random
		/// value cut to ridLength digits and steps upward with wrap-around, stopping when it finds
		/// an insertable RID or comes back to its start. With ridLength 4 and a start of 9998 it
		/// tries 9998, 9999, then 0, 1 and so on up to 9997.
		/// </summary>
		private string GenerateRid()
		{
			if (!this.IsLegacyProtocol())
			{
				return null;
			}
			bool found = false;
			int ridLength = (int)ConfigServiceExtra.GetPanelValue(this.currentCommand, this.panelId, "RIDLength");
			int ridType = (int)ConfigServiceExtra.GetPanelValue(this.currentCommand, this.panelId, "RIDType");
			string max = new string('9', ridLength);
			string zeros = new string('0', ridLength);
			ulong candidate = ConfigServiceExtra.NextUInt64();
			// The format pattern puts a run of ridLength zeros between two looked-up pieces. When
			// the result is longer than ridLength, only its first ridLength characters are kept,
			// and they are parsed back into the candidate.
			string rid = string.Format(StringLookup.Lookup(653563015) + zeros + StringLookup.Lookup(653563033), candidate);
			if (rid.Length > ridLength)
			{
				char[] array = new char[ridLength];
				rid.CopyTo(0, array, 0, ridLength);
				rid = new string(array);
				candidate = Convert.ToUInt64(rid);
			}
			ulong start = candidate;
			do
			{
				if (EncryptedLookup.CanInsertEncryptedValueAnyOrder(this.cipher, rid, this.panelId, ridType, DBNull.Value, this.currentCommand.Connection, null))
				{
					found = true;
				}
				else
				{
					// Past the all-nines maximum the candidate wraps to 0, and reaching the start
					// value again ends the search with found still false.
					candidate += 1UL;
					if (candidate > Convert.ToUInt64(max))
					{
						candidate = 0UL;
					}
					if (candidate == start)
					{
						break;
					}
					rid = string.Format(StringLookup.Lookup(653563015) + zeros + StringLookup.Lookup(653563033), candidate);
				}
			}
			while (!found);
			if (found)
			{
				return rid;
			}
			return null;
		}

		/// <summary>
		/// Eight bytes from the system cryptographic generator, read as an unsigned integer in the
		/// platform's byte order.
		/// </summary>
		private static ulong NextUInt64()
		{
			byte[] bytes = new byte[8];
			using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
			{
				generator.GetBytes(bytes);
			}
			return BitConverter.ToUInt64(bytes, 0);
		}

		/// <summary>
		/// Allow, AllowGroup and Barrier items get a global number: itemNo plus StartGlobalNo minus
		/// 1 while itemNo is within ItemsCount, otherwise itemNo plus SecondGlobalNo minus 1. With
		/// ItemsCount 8, start 17 and second 117, item 3 gives 19 and item 10 gives 126.
		/// </summary>
		private static string GetNewItemName(DeviceLocation deviceLocation, int itemNo, string deviceType)
		{
			try
			{
				ATSDevices atsdevices = (ATSDevices)Enum.Parse(typeof(ATSDevices), deviceType);
				if (atsdevices == ATSDevices.Allow || atsdevices == ATSDevices.AllowGroup || atsdevices == ATSDevices.Barrier)
				{
					return string.Format("{0}", itemNo + ((itemNo <= deviceLocation.ItemsCount) ? deviceLocation.StartGlobalNo : deviceLocation.SecondGlobalNo) - 1);
				}
			}
			catch (Exception)
			{
			}
			// A type name that doesn't parse ends up here, as do all other types. The name is
			// built from the location's resource format with the device number and item number, or
			// is null when the location has no format.
			string text;
			if (!ConfigServiceExtra.LocationNameFormats.TryGetValue(deviceLocation.Location, out text))
			{
				return null;
			}
			return string.Format(CultureResources.GetString(text), deviceLocation.DeviceNo, itemNo);
		}

		/// <summary>
		/// Returns null for device types without an entry in LocationKeys; otherwise returns the
		/// location parser's entries for that key.
		/// </summary>
		private DeviceLocation[] GetDeviceLocations(ATSDevices deviceType)
		{
			string key;
			if (!ConfigServiceExtra.LocationKeys.TryGetValue(deviceType, out key))
			{
				return null;
			}
			return this.locationParser.Get(key);
		}

		/// <summary>
		/// Finds the alarm groups that contain this alarm point and asks at most once per
		/// BeforeItemDelete call. It then deletes the point's membership and display rows, and
		/// finally deletes AllowGroup and Allow devices using each group index found.
		/// </summary>
		private RelatedItemService RemoveFromAlarmGroups(TTreeDeviceData nodeData, int alarmPointId, ref bool askUser, ATS1000DeviceTreeDef entityTree)
		{
			List<int> list = new List<int>();
			using (IDbCommand dbCommand = this.currentCommand.Connection.CreateCommand())
			{
				dbCommand.CommandText = "SELECT [ALRMGRPCUSR_DEVICE].[ALGCUSR_ALGCIDIndex] FROM [ALRMGRPCUSR_DEVICE] WHERE [ALRMGRPCUSR_DEVICE].[ALGCUSR_PanelID] = @NORRIVAN_PANEL_ID AND [ALRMGRPCUSR_DEVICE].[ALGCUSR_ALRMIndex] = @NORRIVAN_ALARMPOINT_ID";
				IDbDataParameter dbDataParameter = dbCommand.CreateParameter();
				dbDataParameter.ParameterName = "@NORRIVAN_PANEL_ID";
				dbDataParameter.DbType = DbType.Int32;
				dbDataParameter.Value = nodeData.PanelId;
				dbCommand.Parameters.Add(dbDataParameter);
				IDbDataParameter dbDataParameter2 = dbCommand.CreateParameter();
				dbDataParameter2.ParameterName = "@NORRIVAN_ALARMPOINT_ID";
				dbDataParameter2.DbType = DbType.Int32;
				dbDataParameter2.Value = alarmPointId;
				dbCommand.Parameters.Add(dbDataParameter2);
				using (IDataReader dataReader = dbCommand.ExecuteReader())
				{
					while (dataReader.Read())
					{
						list.Add(dataReader.GetInt32(0));
					}
				}
				// No memberships means nothing is asked or deleted.
				if (list.Count <= 0)
				{
					return RelatedItemService.notFound;
				}
				if (askUser)
				{
					askUser = false;
					if (MessageBox.Show(null, CultureResources.GetString("mThisDeviceIsUsedInAlarmGroupRemoveInfo"), CultureResources.GetString("mWarningCaption"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
					{
						return RelatedItemService.canceled;
					}
				}
				// Both deletes reuse the command's two parameters, so they target the same panel
				// and alarm point as the select.
				dbCommand.CommandText = "DELETE FROM [ALRMGRPCUSR_DEVICE] WHERE [ALRMGRPCUSR_DEVICE].[ALGCUSR_PanelID] = @NORRIVAN_PANEL_ID AND [ALRMGRPCUSR_DEVICE].[ALGCUSR_ALRMIndex] = @NORRIVAN_ALARMPOINT_ID ";
				dbCommand.ExecuteNonQuery();
				dbCommand.CommandText = "DELETE FROM [LCDACTDISALRMUSR_DEVICE] WHERE [LCDACTDISALRMUSR_DEVICE].[LCDACTDISALUSR_PanelID] = @NORRIVAN_PANEL_ID AND [LCDACTDISALRMUSR_DEVICE].[LCDACTDISALUSR_ALRMIndex] = @NORRIVAN_ALARMPOINT_ID";
				dbCommand.ExecuteNonQuery();
			}
			// The device deletes run on currentCommand after the local command is disposed.
			foreach (int index in list)
			{
				DeviceDataAccess.DeleteDevice(this.panelId, ATSDevices.AllowGroup, index, this.currentCommand);
				DeviceDataAccess.DeleteDevice(this.panelId, ATSDevices.Allow, index, this.currentCommand);
			}
			return RelatedItemService.deleted;
		}

		/// <summary>
		/// Computes the block of global numbers owned by deviceId: ItemsCount entries from
		/// StartGlobalNo, plus a second block when SecondGlobalNo is set. With start 1, ItemsCount
		/// 8 and device 3, the block is 17..24, and a second number of 101 adds a block starting at
		/// 117. Device ids are 1-based.
		/// </summary>
		private RelatedItemService RemoveRelatedDevices(TTreeDeviceData nodeData, ATSDevices relatedType, ELocation location, int deviceId, ref bool askUser, ATS1000DeviceTreeDef entityTree)
		{
			DeviceLocation deviceLocation;
			if (!this.TryGetDeviceLocation(relatedType, location, out deviceLocation))
			{
				return RelatedItemService.notFound;
			}
			int firstNo = deviceLocation.StartGlobalNo + deviceLocation.ItemsCount * (deviceId - 1);
			int lastNo = firstNo + deviceLocation.ItemsCount - 1;
			int secondNo = 0;
			if (deviceLocation.SecondGlobalNo > 0)
			{
				secondNo = deviceLocation.SecondGlobalNo + deviceLocation.ItemsCount * (deviceId - 1);
			}
			TTreeDeviceData nodeByType = entityTree.GetNodeByType(relatedType.ToString());
			if (nodeByType == null)
			{
				return RelatedItemService.notFound;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// The IN condition uses the selected node's index field, while the panel field, table
			// and selected column come from the related node. The same WHERE text drives both the
			// select and the delete.
			string condition = SqlCommandBuilder.BuildINConditions(nodeData.IndexField, firstNo, lastNo, secondNo);
			stringBuilder.Append(nodeByType.PanelField);
			stringBuilder.Append("=");
			stringBuilder.Append(this.panelId);
			stringBuilder.Append(" AND ");
			stringBuilder.Append(condition);
			string query = SqlCommandBuilder.BuildSelectSQLCommand(nodeByType.TableName, nodeByType.IndexField, stringBuilder.ToString(), nodeByType.IndexField);
			List<object[]> rows = DBMgr.GetArray(this.currentCommand, query);
			if (rows.Count > 0)
			{
				if (askUser)
				{
					askUser = false;
					if (MessageBox.Show(null, CultureResources.GetString("mThisDeviceIsUsedInAlarmGroupRemoveInfo"), CultureResources.GetString("mWarningCaption"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
					{
						return RelatedItemService.canceled;
					}
				}
				query = SqlCommandBuilder.BuildDeleteSQLCommand(nodeByType.TableName, stringBuilder.ToString());
				DBMgr.ModifyData(this.currentCommand, query);
				// Each row found is also deleted as a device of relatedType after the bulk delete.
				foreach (object[] row in rows)
				{
					DeviceDataAccess.DeleteDevice(this.panelId, relatedType, (int)row[0], this.currentCommand);
				}
				return RelatedItemService.deleted;
			}
			return RelatedItemService.notFound;
		}

		/// <summary>
		/// With resolveIndex, the given id is first replaced by a value looked up in
		/// ACCGRPSCHE_DEVICE; BeforeItemDelete passes its id unchanged.
		/// </summary>
		private void DeleteTimespellSchedules(int timespellId, bool resolveIndex)
		{
			if (resolveIndex)
			{
				timespellId = (int)DBMgr.GetSingleValueFromTable(this.currentCommand, "ACCGRPSCHE_DEVICE", "ACCGSCSCHA_ACCGSCodeIndex", timespellId, "ACCGSCIndex");
			}
			using (IDbCommand dbCommand = this.currentCommand.Connection.CreateCommand())
			{
				dbCommand.CommandText = "DELETE FROM [ACCGRPSCH_DEVICE] WHERE [ACCGRPSCH_DEVICE].[ACCGSC_PanelID] = @NORRIVAN_PANEL_ID AND [ACCGRPSCH_DEVICE].[ACCGSC_ACCGSCHIndex] = @NORRIVAN_TIMESPELL_ID";
				IDbDataParameter dbDataParameter = dbCommand.CreateParameter();
				dbDataParameter.ParameterName = "@NORRIVAN_PANEL_ID";
				dbDataParameter.DbType = DbType.Int32;
				dbDataParameter.Value = this.panelId;
				dbCommand.Parameters.Add(dbDataParameter);
				IDbDataParameter dbDataParameter2 = dbCommand.CreateParameter();
				dbDataParameter2.ParameterName = "@NORRIVAN_TIMESPELL_ID";
				dbDataParameter2.DbType = DbType.Int32;
				dbDataParameter2.Value = timespellId;
				dbCommand.Parameters.Add(dbDataParameter2);
				dbCommand.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Returns the first location of the type that matches location. When there is no match, or
		/// no locations at all, the out value is a new DeviceLocation with that location and zero
		/// numbers, and the result is false.
		/// </summary>
		private bool TryGetDeviceLocation(ATSDevices deviceType, ELocation location, out DeviceLocation deviceLocation)
		{
			DeviceLocation[] array = this.GetDeviceLocations(deviceType);
			if (array != null)
			{
				foreach (DeviceLocation candidate in array)
				{
					if (candidate.Location == location)
					{
						deviceLocation = candidate;
						return true;
					}
				}
			}
			deviceLocation = new DeviceLocation(location, 0, 0, 0, 0);
			return false;
		}

		/// <summary>
		/// Maps the model to a DGP layout: PC1230 and PC1140 to DGP1230, PC1235 and PC1238 to
		/// DGP1235, and PC1236 to DGP1236; any other model returns null. The comparison is
		/// case-sensitive, unlike in ExtraGridsSpecialService.
		/// </summary>
		private List<ReportItem> GetFobReport(string deviceType, int panel, int deviceId, XmlPropertyParser xmlPropertyParser, TypeEditorClass typeEditor)
		{
			DGPType dgptype;
			if (!(deviceType == "PC1230") && !(deviceType == "PC1140"))
			{
				if (!(deviceType == "PC1235") && !(deviceType == "PC1238"))
				{
					if (deviceType != "PC1236")
					{
						return null;
					}
					dgptype = DGPType.DGP1236;
				}
				else
				{
					dgptype = DGPType.DGP1235;
				}
			}
			else
			{
				dgptype = DGPType.DGP1230;
			}
			// The report uses the parser, panel and editor passed in, not the ones stored by
			// Initialize; GetPropertyValues fills a new list.
			PropertyBuilder propertyBuilder = DGPUtils.GetDGPDetailsPropBuilder(this.failureLog, dgptype, DGPDeviceType.DGPFob, deviceId, this.currentCommand, xmlPropertyParser, this.typeMaker, panel, typeEditor).PropBuilder;
			List<ReportItem> list = new List<ReportItem>();
			propertyBuilder.GetPropertyValues(list);
			return list;
		}

		/// <summary>
		/// Same model mapping as GetFobReport, but builds the zone layout.
		/// </summary>
		private List<ReportItem> GetZoneReport(string deviceType, int panel, int deviceId, XmlPropertyParser xmlPropertyParser, TypeEditorClass typeEditor)
		{
			DGPType dgptype;
			if (!(deviceType == "PC1230") && !(deviceType == "PC1140"))
			{
				if (!(deviceType == "PC1235") && !(deviceType == "PC1238"))
				{
					if (deviceType != "PC1236")
					{
						return null;
					}
					dgptype = DGPType.DGP1236;
				}
				else
				{
					dgptype = DGPType.DGP1235;
				}
			}
			else
			{
				dgptype = DGPType.DGP1230;
			}
			PropertyBuilder propertyBuilder = DGPUtils.GetDGPDetailsPropBuilder(this.failureLog, dgptype, DGPDeviceType.DGPZone, deviceId, this.currentCommand, xmlPropertyParser, this.typeMaker, panel, typeEditor).PropBuilder;
			List<ReportItem> list = new List<ReportItem>();
			propertyBuilder.GetPropertyValues(list);
			return list;
		}

		/// <summary>
		/// Formats the looked-up query with the column name and panel id and returns the first
		/// value, or null when no row comes back; callers cast the result directly.
		/// </summary>
		private static object GetPanelValue(IDbCommand dbCommand, int panel, string column)
		{
			string text = string.Format(StringLookup.Lookup(653585121), column, panel);
			ArrayList singleValuesArray = DBMgr.GetSingleValuesArray(dbCommand, text);
			if (singleValuesArray.Count > 0)
			{
				return singleValuesArray[0];
			}
			return null;
		}

		/// <summary>
		/// Runs each rule's SQL with every parameter slot filled by the same key, and returns the
		/// localized text of the first rule that matches, or null. Less, Equal and Greater compare
		/// the number of returned rows with result, so a Greater rule with result 0 fails as soon
		/// as one row comes back. A null result makes these comparisons false.
		/// </summary>
		private string ValidateRules(List<ValidationRule> rules, object key)
		{
			if (rules == null)
			{
				return null;
			}
			foreach (ValidationRule validationRule in rules)
			{
				string sql = validationRule.sql;
				// IsStrOfParamType gives how many parameters the SQL text has; zero leaves the SQL
				// unchanged.
				int parameterCount = SqlCommandBuilder.IsStrOfParamType(sql);
				if (parameterCount != 0)
				{
					object[] parameters = new object[parameterCount];
					for (int i = 0; i < parameters.Length; i++)
					{
						parameters[i] = key;
					}
					SqlCommandBuilder.SetParams(ref sql, parameters);
				}
				ArrayList singleValuesArray = DBMgr.GetSingleValuesArray(this.currentCommand, sql);
				switch (validationRule.relation)
				{
					case CompSign.Less:
					{
						int? result = validationRule.result;
						int count = singleValuesArray.Count;
						if (count < result)
						{
							return CultureResources.GetString(validationRule.text);
						}
						break;
					}
					case CompSign.Equal:
					{
						int? result = validationRule.result;
						int count = singleValuesArray.Count;
						if (count == result)
						{
							return CultureResources.GetString(validationRule.text);
						}
						break;
					}
					case CompSign.Greater:
					{
						int? result = validationRule.result;
						int count = singleValuesArray.Count;
						if (count > result)
						{
							return CultureResources.GetString(validationRule.text);
						}
						break;
					}
					case CompSign.EqualText:
					{
						// EqualText compares the text of the first returned value with the result
						// number as text, ignoring case.
						string text = singleValuesArray[0].ToString();
						int? result = validationRule.result;
						if (text.Equals(result.ToString(), StringComparison.InvariantCultureIgnoreCase))
						{
							return CultureResources.GetString(validationRule.text);
						}
						break;
					}
					// AllMatch fails on the first returned value the rule's predicate rejects; an
					// empty result passes.
					case CompSign.AllMatch:
						foreach (object value in singleValuesArray)
						{
							if (!ConfigServiceExtra.GetRulePredicate(validationRule.result)(value))
							{
								return CultureResources.GetString(validationRule.text);
							}
						}
						break;
				}
			}
			return null;
		}

		/// <summary>
		/// Result 0 selects the IPv4 check. Any other value, including null, selects RejectAll, so
		/// such an AllMatch rule fails whenever at least one value comes back.
		/// </summary>
		private static Predicate<object> GetRulePredicate(int? ruleResult)
		{
			if (ruleResult == 0)
			{
				return new Predicate<object>(ConfigServiceExtra.IsIpv4Address);
			}
			return new Predicate<object>(ConfigServiceExtra.RejectAll);
		}

		private static bool RejectAll(object value)
		{
			return false;
		}

		private static bool IsIpv4Address(object value)
		{
			string a = value.ToString();
			System.Net.IPAddress ipaddress;
			if (System.Net.IPAddress.TryParse(a.TrimEnd(Array.Empty<char>()), out ipaddress) && ipaddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
			{
				string text = ipaddress.ToString();
				return StringComparer.InvariantCultureIgnoreCase.Equals(a.TrimEnd(Array.Empty<char>()), text);
			}
			return false;
		}

		/// <summary>
		/// Rect-type filter for AlarmGroup: types 3, 4 and 7 qualify.
		/// </summary>
		private static bool IsAlarmRectType(int rectType)
		{
			return rectType == 3 || rectType == 7 || rectType == 4;
		}

		/// <summary>
		/// AllowGroup accepts only rect type 4, while Barrier and DOTFloor accept only 5 through
		/// the next method.
		/// </summary>
		private static bool IsRectTypeFour(int rectType)
		{
			return rectType == 4;
		}

		private static bool IsRectTypeFive(int rectType)
		{
			return rectType == 5;
		}

		/// <summary>
		/// Kept for later lookups of TypeMaker and the cipher, and for building TypeEditorClass.
		/// </summary>
		private readonly IServiceProvider serviceProvider;

		/// <summary>
		/// Parses DevType case-insensitively, unlike the other parses here, and returns null after
		/// logging if parsing fails. Zone1 and Zone2 entries become new locations with device
		/// number 0, and each sub-array entry expands into one entry per listed device.
		/// </summary>
		private Dictionary<string, DeviceLocation> GetNewLocations(TTreeDeviceData nodeData, int panel, bool getAll, TTreeDeviceData relayNode, TTreeDeviceData allowNode)
		{
			Dictionary<string, DeviceLocation> dictionary = null;
			ATSDevices atsdevices;
			try
			{
				atsdevices = (ATSDevices)Enum.Parse(typeof(ATSDevices), nodeData.DevType, true);
			}
			catch (Exception exception)
			{
				if (this.failureLog.LogOn)
				{
					this.failureLog.Write(string.Format("BeforeAddNewAtlocation({0}, {1}, {2})", new object[] { nodeData, panel, getAll, relayNode, allowNode, exception }));
				}
				return dictionary;
			}
			DeviceLocation[] array = this.GetDeviceLocations(atsdevices);
			Func<int, bool> func;
			// Types without a filter list every indexed device; with a filter, ZN_RectType is read
			// as the third column.
			if (!ConfigServiceExtra.RectTypeFilters.TryGetValue(atsdevices, out func))
			{
				func = null;
			}
			dictionary = new Dictionary<string, DeviceLocation>();
			foreach (DeviceLocation deviceLocation in array)
			{
				ELocation location = deviceLocation.Location;
				switch (location)
				{
					case ELocation.ELT_Zone1:
						dictionary.Add(CultureResources.GetString("mLocation1Caption"), new DeviceLocation(ELocation.ELT_Zone1, 0, deviceLocation.ItemsCount, deviceLocation.StartGlobalNo, 0));
						break;
					case ELocation.ELT_Zone2:
						dictionary.Add(CultureResources.GetString("mLocation2Caption"), new DeviceLocation(ELocation.ELT_Zone2, 0, deviceLocation.ItemsCount, deviceLocation.StartGlobalNo, 0));
						break;
					case ELocation.ELT_SubarrayOfDevices:
						this.AddZoneLocations(dictionary, func, deviceLocation, getAll, relayNode, panel);
						break;
					case ELocation.ELT_SubarrayOfKeypads:
						this.AddEntryLocations(dictionary, deviceLocation, getAll, allowNode, panel);
						break;
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Loads the index, description and, when filtering, ZN_RectType for all rows of the node
		/// on this panel, then walks device numbers 1..DeviceNo. A number is listed when a row with
		/// that index passes the filter, or always when getAll is set. Its first global number is
		/// StartGlobalNo + (i-1)*ItemsCount: start 1, ItemsCount 8 and i 3 give 17, the same block
		/// RemoveRelatedDevices computes for device 3.
		/// </summary>
		private void AddZoneLocations(Dictionary<string, DeviceLocation> locations, Func<int, bool> rectTypeFilter, DeviceLocation deviceLocation, bool getAll, TTreeDeviceData nodeData, int panel)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(nodeData.PanelField);
			stringBuilder.Append("=");
			stringBuilder.Append(panel.ToString());
			string columns = ((rectTypeFilter != null) ? string.Format("{0},[{1}],[{2}]", nodeData.IndexField, nodeData.DescrField, "ZN_RectType") : string.Format("{0},[{1}]", nodeData.IndexField, nodeData.DescrField));
			string query = SqlCommandBuilder.BuildSelectSQLCommand(nodeData.TableName, columns, stringBuilder.ToString(), nodeData.IndexField);
			List<object[]> rows = DBMgr.GetArray(this.currentCommand, query);
			for (int i = 1; i <= deviceLocation.DeviceNo; i++)
			{
				bool found = false;
				string description = string.Empty;
				foreach (object[] row in rows)
				{
					int index = Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
					if (i == index && (rectTypeFilter == null || rectTypeFilter(Convert.ToInt32(row[2]))))
					{
						found = true;
						description = row[1].ToString();
						break;
					}
				}
				if (found || getAll)
				{
					DeviceLocation newLocation = new DeviceLocation(ELocation.ELT_SubarrayOfDevices, i, deviceLocation.ItemsCount, deviceLocation.StartGlobalNo + (i - 1) * deviceLocation.ItemsCount, 0);
					string caption = CultureResources.Format("mZoneDeviceListItemFormat", new object[] { i, description });
					// Dictionary.Add throws if two entries produce the same caption.
					locations.Add(caption, newLocation);
				}
			}
		}

		/// <summary>
		/// Same walk as AddZoneLocations but without a rect-type filter, building keypad sub-array
		/// entries with the phone-entry caption format; the index and description columns are
		/// joined with a looked-up separator.
		/// </summary>
		private void AddEntryLocations(Dictionary<string, DeviceLocation> locations, DeviceLocation deviceLocation, bool getAll, TTreeDeviceData nodeData, int panel)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(nodeData.PanelField);
			stringBuilder.Append("=");
			stringBuilder.Append(panel.ToString());
			string query = SqlCommandBuilder.BuildSelectSQLCommand(nodeData.TableName, nodeData.IndexField + StringLookup.Lookup(653567595) + nodeData.DescrField, stringBuilder.ToString(), nodeData.IndexField);
			List<object[]> rows = DBMgr.GetArray(this.currentCommand, query);
			for (int i = 1; i <= deviceLocation.DeviceNo; i++)
			{
				string description = string.Empty;
				bool found = false;
				foreach (object[] row in rows)
				{
					int index = Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
					if (i == index)
					{
						found = true;
						description = row[1].ToString();
						break;
					}
				}
				if (found || getAll)
				{
					DeviceLocation newLocation = new DeviceLocation(ELocation.ELT_SubarrayOfKeypads, i, deviceLocation.ItemsCount, deviceLocation.StartGlobalNo + (i - 1) * deviceLocation.ItemsCount, 0);
					string caption = CultureResources.Format("PHONE_ENTRY_ITEM_FORMAT", new object[] { i, description });
					locations.Add(caption, newLocation);
				}
			}
		}

		/// <summary>
		/// Resolved in the constructor; every write to it here is guarded by LogOn.
		/// </summary>
		private readonly IUdFailureLog failureLog;

		private readonly IUdPocketCipher cipher;

		/// <summary>
		/// Shared command set by Initialize. Some methods overwrite its text and parameters, while
		/// others open sibling commands on its connection and leave it as it is.
		/// </summary>
		private IDbCommand currentCommand;

		private TypeMaker typeMaker;

		/// <summary>
		/// Panel of the current session, used in most queries and lookups.
		/// </summary>
		private int panelId;

		private XmlPropertyParser propertyParser;

		private TypeEditorClass typeEditorClass;

		private XmlLocationParser locationParser;

		/// <summary>
		/// Name-to-type map handed to each TypeEditorClass. It is built once for the type, and a
		/// repeated key would make type initialization fail.
		/// </summary>
		private static readonly Dictionary<string, Type> TypeEditors = new Dictionary<string, Type>
		{
			{
				StringLookup.Lookup(653564510),
				typeof(EventDisplayEditor)
			},
			{
				"UIDropDownDeviceSelector",
				typeof(UIDropDownDeviceSelector)
			},
			{
				StringLookup.Lookup(653564554),
				typeof(ConfigTableEditor)
			},
			{
				StringLookup.Lookup(653564652),
				typeof(DeviceListEditor)
			},
			{
				StringLookup.Lookup(653564622),
				typeof(FunctionDataTypeEditor)
			},
			{
				StringLookup.Lookup(653564639),
				typeof(TimeRangeEditor)
			},
			{
				StringLookup.Lookup(653564197),
				typeof(DeviceListEditor2)
			},
			{
				"TrackBarTypeEditor",
				typeof(TrackBarTypeEditor)
			},
			{
				"TrackBarTypeEditorClear",
				typeof(TrackBarTypeEditorClear)
			},
			{
				StringLookup.Lookup(653564279),
				typeof(TimeSpanConverter3)
			},
			{
				StringLookup.Lookup(653564249),
				typeof(MinuteSecondsConverter)
			},
			{
				StringLookup.Lookup(653564327),
				typeof(MidnightTimeConverter)
			},
			{
				StringLookup.Lookup(653564288),
				typeof(OptionalValueConverter)
			},
			{
				StringLookup.Lookup(653564385),
				typeof(MinutesConverter)
			},
			{
				StringLookup.Lookup(653564364),
				typeof(TimeSpanConverter)
			},
			{
				StringLookup.Lookup(653564368),
				typeof(IpAddressConverter)
			},
			{
				StringLookup.Lookup(653563961),
				typeof(IpAddressConverter2)
			},
			{
				StringLookup.Lookup(653563933),
				typeof(TimeSpanConverter2)
			},
			{
				StringLookup.Lookup(653564004),
				typeof(TypeEditorIy)
			},
			{
				StringLookup.Lookup(653563977),
				typeof(HostNameValidator)
			},
			{
				StringLookup.Lookup(653563988),
				typeof(ByteArrayConverter)
			},
			{
				StringLookup.Lookup(653564090),
				typeof(UpperCaseConverter)
			},
			{
				StringLookup.Lookup(653564052),
				typeof(BitFlagsConverter)
			},
			{
				StringLookup.Lookup(653564150),
				typeof(DoorGroupScheduleQuery)
			},
			{
				StringLookup.Lookup(653564122),
				typeof(SensorTableDialog)
			},
			{
				StringLookup.Lookup(653565749),
				typeof(AlternateDeviceListEditor)
			},
			{
				StringLookup.Lookup(653565716),
				typeof(DeviceTableDialog)
			},
			{
				"DateConverter",
				typeof(DateConverter)
			},
			{
				"DateEditor",
				typeof(DateEditor)
			},
			{
				StringLookup.Lookup(653565871),
				typeof(TypeEditorGp)
			},
			{
				StringLookup.Lookup(653565833),
				typeof(DefaultNameProvider)
			},
			{
				StringLookup.Lookup(653565928),
				typeof(GroupedNumberConverter)
			},
			{
				StringLookup.Lookup(653565939),
				typeof(SensorDescriptorControl)
			},
			{
				StringLookup.Lookup(653565484),
				typeof(DefaultCaptionProvider)
			},
			{
				StringLookup.Lookup(653565489),
				typeof(CardDataStringConverter)
			},
			{
				StringLookup.Lookup(653565461),
				typeof(ValueListDisplayEditor)
			},
			{
				StringLookup.Lookup(653565564),
				typeof(ScheduleValueEditor)
			},
			{
				StringLookup.Lookup(653565504),
				typeof(RangeChoiceConverter.DoorConverter)
			},
			{
				StringLookup.Lookup(653565610),
				typeof(RangeChoiceConverter.DotlConverter)
			},
			{
				StringLookup.Lookup(653565580),
				typeof(RangeChoiceConverter.RouteConverter)
			},
			{
				StringLookup.Lookup(653565589),
				typeof(RangeChoiceConverter.SecondConverter)
			},
			{
				StringLookup.Lookup(653565685),
				typeof(ChoiceValueConverter.DoorThreeConverter)
			},
			{
				StringLookup.Lookup(653565657),
				typeof(ChoiceValueConverter.DoorFourConverter)
			},
			{
				StringLookup.Lookup(653565246),
				typeof(ChoiceValueConverter.DotLockConverter)
			},
			{
				StringLookup.Lookup(653565186),
				typeof(ChoiceValueConverter.WarningConverter)
			},
			{
				StringLookup.Lookup(653565309),
				typeof(ChoiceValueConverter.ForcedConverter)
			},
			{
				StringLookup.Lookup(653565279),
				typeof(ChoiceValueConverter.AlarmConverter)
			},
			{
				StringLookup.Lookup(653565368),
				typeof(ChoiceValueConverter.SecondConverter)
			},
			{
				StringLookup.Lookup(653565338),
				typeof(DbRecordDisplayEditor)
			},
			{
				StringLookup.Lookup(653565439),
				typeof(DeviceListDisplay)
			},
			{
				StringLookup.Lookup(653565381),
				typeof(EntryListDisplay.ThirdFunctionEditor)
			},
			{
				StringLookup.Lookup(653564971),
				typeof(EntryListDisplay.FirstFunctionEditor)
			},
			{
				StringLookup.Lookup(653564940),
				typeof(EntryListDisplay.SecondFunctionEditor)
			},
			{
				StringLookup.Lookup(653564948),
				typeof(NamedItem)
			},
			{
				StringLookup.Lookup(653565049),
				typeof(DeviceCheckListEditor)
			},
			{
				StringLookup.Lookup(653565019),
				typeof(FlagsEditor)
			},
			{
				StringLookup.Lookup(653565112),
				typeof(SlotDeviceDisplay)
			},
			{
				"MinSecTypeEditor",
				typeof(MinSecTypeEditor)
			},
			{
				"HourMinSecTypeEditor",
				typeof(HourMinSecTypeEditor)
			},
			{
				"HourMinTypeEditorTP",
				typeof(HourMinTypeEditorTP)
			},
			{
				"HourMinTypeEditor",
				typeof(HourMinTypeEditor)
			}
		};

		/// <summary>
		/// Resource keys for the names of new items, by location; each format receives the device
		/// number and then the item number.
		/// </summary>
		private static IDictionary<ELocation, string> LocationNameFormats = new Dictionary<ELocation, string>
		{
			{
				ELocation.ELT_Zone1,
				"mTransmitterLocation1"
			},
			{
				ELocation.ELT_Zone2,
				"mTransmitterLocation2"
			},
			{
				ELocation.ELT_SubarrayOfDevices,
				"mTransmitterLocation3"
			},
			{
				ELocation.ELT_SubarrayOfKeypads,
				"mKeypadLocation"
			}
		};

		/// <summary>
		/// Keys passed to the location parser per device type; types missing here get no locations.
		/// </summary>
		private static IDictionary<ATSDevices, string> LocationKeys = new Dictionary<ATSDevices, string>
		{
			{
				ATSDevices.Allow,
				"IOBModuleIdentifier"
			},
			{
				ATSDevices.ESToGate,
				"mESGateName"
			},
			{
				ATSDevices.AlarmGroup,
				"BarrierControlNameCap"
			},
			{
				ATSDevices.AllowGroup,
				"BarrierControlName8Cap"
			},
			{
				ATSDevices.Barrier,
				"AllowControlName8Cap"
			},
			{
				ATSDevices.TimeSpell,
				"ESElevatorNum"
			},
			{
				ATSDevices.DOTFloor,
				"ESFloorNum"
			}
		};

		/// <summary>
		/// Rect-type filters per device type, used by AddZoneLocations; types absent here are
		/// listed unfiltered.
		/// </summary>
		private static IDictionary<ATSDevices, Func<int, bool>> RectTypeFilters = new Dictionary<ATSDevices, Func<int, bool>>
		{
			{
				ATSDevices.AlarmGroup,
				ConfigServiceExtra.IsAlarmRectType
			},
			{
				ATSDevices.AllowGroup,
				ConfigServiceExtra.IsRectTypeFour
			},
			{
				ATSDevices.Barrier,
				ConfigServiceExtra.IsRectTypeFive
			},
			{
				ATSDevices.DOTFloor,
				ConfigServiceExtra.IsRectTypeFive
			}
		};

		/// <summary>
		/// Activate Timezones values that don't delete schedules, matched by exact, case-sensitive
		/// string equality against newValue.ToString().
		/// </summary>
		private static readonly List<string> InactiveTimezoneValues = new List<string>
		{
			"0x0",
			"MSEL_D_MYEAR",
			"MSEL_D_DMONTH",
			"MSEL_D_LOCAL",
			"MSEL_M_MHOUR",
			"MSEL_M_DHOUR"
		};
	}
}

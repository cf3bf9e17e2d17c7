/*
 * Drives a device-configuration editor over a database: Initialize loads the panel's model data,
 * parsers, firmware catalogs, the device tree and the device list control, then binds context-menu
 * entries to handlers by action name. When the host selects a tree node, AfterEntitySelect builds
 * a fresh PropertyBuilder for that device type and fills the list. Each list selection loads the
 * chosen rows into the property bag. A grid edit is written to every selected row, after which
 * derived values, read-only rules and sub-grid editors are reapplied. State shared across calls is
 * selectedEntity, selectedLocations, propertyBuilder and one lazily created connection and command
 * that most queries reuse; results reach the host through delegate properties.
 */
using Classic.Config;
using Classic.Utilities;
using Classic.Utilities.Configuration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;
using ZalvaRel.IoC;

namespace Classic.ConfigurationControl.GUI
{
	public partial class ConfigService : IConfigService, IDisposable
	{
		/// <summary>
		/// Sub-identifier sent with EventUdConfigurationChanged after devices are added; the next
		/// constant is the one sent after deletions.
		/// </summary>
		private const int EventSubIdDevicesAdded = 202;
		private const int EventSubIdDevicesDeleted = 203;

		/// <summary>
		/// Built in the constructor from the extra service's user report provider; handed to every
		/// DevicesList.Init and used to find a custom report program per device type.
		/// </summary>
		private UdCustomReportsManager reportsManager;
		/// <summary>
		/// Created on first use by GetConnection and shared with the cached command; closed and
		/// disposed only in Dispose.
		/// </summary>
		private IDbConnection connection;
		/// <summary>
		/// Single command reused by most queries: callers clear Parameters and overwrite
		/// CommandText, so it holds whatever the previous caller left.
		/// </summary>
		private IDbCommand command;
		// keeps list of all configuration devices entities (i.e.:Panel,Zones...)
		private DevicesList devicesList;
		/// <summary>
		/// Built by LoadConfiguration from panel data and the location parser; passed to every
		/// PropertyBuilder and to the devices list.
		/// </summary>
		private TypeMaker typeMaker;
		private XmlPropertyParser propertyParser;
		/// <summary>
		/// Current tree node, set only by SelectEntity. Most handlers read its fields without a
		/// null check, so they rely on AfterEntitySelect having run first.
		/// </summary>
		private TTreeDeviceData selectedEntity;
		// creates all the properties in the form of PropBag
		private PropertyBuilder propertyBuilder;
		/// <summary>
		/// Every custom node of the device tree, collected once at load; reports iterate over it
		/// and menu actions are attached to its entries.
		/// </summary>
		private List<TTreeDeviceData> entityList;
		/// <summary>
		/// Device identifier from the context; used as the panel key in every query and event.
		/// </summary>
		private int panelId = 0;
		/// <summary>
		/// Key-field values of the rows the editor currently shows. Replaced on each list
		/// selection, or set to the panel id alone for entities with no index field; every property
		/// write updates exactly these rows.
		/// </summary>
		private readonly List<long> selectedLocations = new List<long>();
		private XmlLocationParser locationParser;
		private ATS1000DeviceTreeDef deviceTreeDef;
		private DeviceItemData panelData;
		private ImageList imageList;
		private ListBox deviceListBox;
		// keeps a list of editors like combo box in the property editor
		private TypeEditorClass typeEditor;
		/// <summary>
		/// Builders of the sub-grids shown for the current entity, rebuilt by
		/// UpdateExtraGridEditors and refreshed after each sub-grid edit.
		/// </summary>
		private readonly List<ExtraEditorEntry> extraEditors = new List<ExtraEditorEntry>();
		/// <summary>
		/// Only applies to VC_RNC entities, which allow bulk edit: a selection larger than this
		/// clears the editors instead of loading the rows.
		/// </summary>
		private readonly int maxBulkSelection = 100;
		private IConfigServiceExtra serviceExtra;
		private IUdContext context;
		/// <summary>
		/// Passed to the DevicesList control when it is created.
		/// </summary>
		private bool readOnlyAccess;
		/// <summary>
		/// Stays null until LoadConfiguration finds panel data, so AddNewRecords, CheckDeviceLimit
		/// and the DEVICE rules in ApplyDeviceSpecificRules need Initialize to have loaded a panel
		/// first.
		/// </summary>
		private EntryCatalog firmwareCatalog;
		private DGP.ConfigLoader firmwareLoader;
		private readonly IUdFailureLog failureLog;

		/// <summary>
		/// Only resolves services and stores arguments; no database access happens until
		/// Initialize.
		/// </summary>
		public ConfigService(IUdContext udContext, IConfigServiceExtra configServiceExtra, bool readonlyAcces)
		{
			this.failureLog = udContext.Resolve<IUdFailureLog>();
			IUdContextInfo udContextInfo = udContext.Resolve<IUdContextInfo>();
			this.panelId = udContextInfo.DeviceIdentifier;
			this.reportsManager = new UdCustomReportsManager(this.failureLog, configServiceExtra.GetUserReportProvider(udContext));
            serviceExtra = configServiceExtra;
			context = udContext;
			readOnlyAccess = readonlyAcces;
			firmwareCatalog = null;
		}
		
		/// <summary>
		/// The first call creates the connection through the context's factory and returns it as
		/// the factory made it; later calls reopen it when its state is Closed. The same object is
		/// returned every time.
		/// </summary>
		private IDbConnection GetConnection()
		{
			if (this.connection == null)
			{
				IUdDbConnectionFactory udDbConnectionFactory = this.context.Resolve<IUdDbConnectionFactory>();
				this.connection = udDbConnectionFactory.CreateConnection();
				return this.connection;
			}
			if (this.connection.State == ConnectionState.Closed)
			{
				this.connection.Open();
				return this.connection;
			}
			return this.connection;
		}

		/// <summary>
		/// The command is created once from the connection and cached; its connection is not
		/// checked again here, only when GetConnection itself is called.
		/// </summary>
		private IDbCommand GetCommand()
		{
			if (this.command == null)
			{
				this.command = this.GetConnection().CreateCommand();
				return this.command;
			}
			return this.command;
		}

		/// <summary>
		/// Order matters: panel data first, the location parser before the type maker that takes
		/// it, the tree definition before the entity list, and the list before AttachMenuActions.
		/// deviceListBox must already be set, because the DevicesList control wraps it. With no
		/// panel row the method returns early and every derived field stays null.
		/// </summary>
		private void LoadConfiguration()
		{

			this.panelData = PanelModelData.GetPanelData(this.GetCommand(), this.panelId);

			if (panelData == null)
			{
				// record not exists, meaning it has never been set before
				return;
			}

			// The location parser, type maker and property parser all read the panel data just
			// loaded, with the namespace prefixes defined by PanelModelData.
			this.locationParser = PanelModelData.GetLocationDevice(this.panelData, PanelModelData.xmlNameSpacePrefix, PanelModelData.xmlLocationNameSpace);
			this.typeMaker = PanelModelData.GetTypeMaker(this.failureLog, this.panelData, this.locationParser, PanelModelData.xmlNameSpacePrefix, PanelModelData.xmlTypesNameSpace);
			this.propertyParser = PanelModelData.GetPropertyParser(this.failureLog, this.panelData);
			// Catalog of per-firmware settings, looked up later by controller address or by panel
			// model id.
			this.firmwareCatalog = new EntryCatalog(new LoaderStream(ResStrings.AtsFwHelperXml));

			// Initialize the helper object for checking compatibility between firmware and HW versions. 
			this.firmwareLoader = new DGP.ConfigLoader(new LoaderStream(ResStrings.FwVersionsToHwVersionsFile));

			// The same image list is shared by the tree definition and the device list so node and
			// item icons match.
			this.imageList = ImageResources.CreateImageList();
            // Tree nodes come from the menu file; IsNodeAuthorized is handed over as the
            // per-device-type permission check and CultureResources.GetString as the text lookup.
            using (LoaderStream menuFileLoader = new LoaderStream(PanelModelData.menuFileName))
                this.deviceTreeDef = new ATS1000DeviceTreeDef(null, menuFileLoader, this.imageList, new GetTextDelegate(CultureResources.GetString), this.IsNodeAuthorized);

            // Populate entity list from the device tree structure we just created.
            this.entityList = new List<TTreeDeviceData>(this.deviceTreeDef.SelectCustomNodes(null));

            // Create the devices list control
            this.devicesList = new DevicesList(this.failureLog, this.deviceListBox, this.OnItemsSelected, this.typeMaker, this.imageList, new GetTextDelegate(this.GetNodeText), null, this.readOnlyAccess);

            // A separate command is used for the extra service's initialization and disposed
            // afterwards, so the shared cached command is not disposed with it.
            using (IDbCommand initCommand = this.GetConnection().CreateCommand())
                this.typeEditor = this.serviceExtra.Initialize(initCommand, this.typeMaker, this.panelId, this.propertyParser, this.locationParser);
            // Binding runs after the entity list exists, because the context-menu descriptors live
            // on its nodes.
            this.AttachMenuActions(this.entityList);

        }

		/// <summary>
		/// Plain keys are localized. A text starting with "##" is treated as versioned only when,
		/// split on newlines, its second part equals cFirmwareText_Needed_Longer_Text and there are
		/// at least 14 parts. Part 5 is then the caption and parts 6 to 13 are eight version
		/// fields; anything else falls back to localization.
		/// </summary>
		private string GetNodeText(string text)
		{
			if (!text.StartsWith("##"))
				return CultureResources.GetString(text);

			string[] parts = text.Split('\n');
			// The Length <= 1 test runs before parts[1] is read, so a text with no newline never
			// indexes past the array.
			if (parts.Length <= 1 || parts[1] != Constants.cFirmwareText_Needed_Longer_Text || parts.Length < 14)
				return CultureResources.GetString(text);

			return this.FormatVersionedText(parts[5], new[] { parts[6], parts[7], parts[8], parts[9], parts[10], parts[11], parts[12], parts[13] });
		}

		/// <summary>
		/// Joins the non-blank version fields, trimmed and separated by spaces, inside brackets,
		/// then appends the trimmed caption. Example: caption "Zone" with versions "2", " 1 " and
		/// six blanks gives "[2 1] Zone"; if all are blank it gives "Zone". A null caption counts
		/// as empty.
		/// </summary>
		private string FormatVersionedText(string caption, string[] versions)
		{
			StringBuilder result;
			StringBuilder versionBuilder = new StringBuilder();

			foreach (string s in versions)
			{
				if (!string.IsNullOrWhiteSpace(s))
				{
					versionBuilder.Append(' ').Append(s.Trim());
				}
			}

			string ver = versionBuilder.ToString().Trim();
			result = new StringBuilder();

			if (!string.IsNullOrWhiteSpace(ver))
			{
				result.Append('[').Append(ver).Append(']');
			}

			result.Append(' ').Append((caption ?? string.Empty).Trim());

			// The final Trim drops the leading space left when there is no bracket part, and the
			// trailing one when the caption is empty.
			return result.ToString().Trim();
		}
		/// <summary>
		/// Retrieves the list of menu options for entity and attaches a relevant delegate to the options.
		/// </summary>
		/// <param name="list"></param>
		private void AttachMenuActions(List<TTreeDeviceData> list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].ContextMenuList != null)
				{

					for (int j = 0; j < list[i].ContextMenuList.Length; j++)
					{
						string actionName = list[i].ContextMenuList[j].ActionName;
						// Entries are matched by action name; names not listed here keep no
						// action. Restore gets a closure over its own descriptor, and Export gets
						// a function that returns a toolbar item instead of an action.
						switch (actionName)
						{
							case Tools.cGenerateReport:
								list[i].ContextMenuList[j].SetAction(new Action(this.GenerateDeviceReport));
								break;
							case Tools.cDeviceEditExport:
								list[i].ContextMenuList[j].SetAction(new Action<ICollection<int>>(this.DeleteItems));
								break;
							case Tools.cAddNew:
								list[i].ContextMenuList[j].SetAction(new Action(this.AddNewOnLocation));
								break;
							case Tools.cExport:
								list[i].ContextMenuList[j].SetReturnAction(this.CreateReportsButton);
								break;
							case Tools.cImport:
								list[i].ContextMenuList[j].SetAction(new Action(this.SearchSettings));
								break;
							case Tools.cRestore:
								list[i].ContextMenuList[j].SetAction(this.CreateMenuAction(list[i].ContextMenuList[j]));
								break;
							case Tools.cCopyTo:
								list[i].ContextMenuList[j].SetAction(new Action(this.AddNewDevices));
								break;
							default:
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Generates a report about a device (usually for troubleshooting)
		/// </summary>
		private void GenerateDeviceReport()
		{

			// A report needs a selected entity with a device type; otherwise nothing happens and
			// no dialog is shown.
			if (this.selectedEntity == null)
			{
				return;
			}

			if (this.selectedEntity.DevType == null)
			{
				return;
			}

			DateTime dt = DateTime.Now;
			// The default file name is the caption followed by the current time, built by
			// BuildFileName.
			string defName = this.BuildFileName(this.selectedEntity.Caption, dt, Constants.cFileExtensionDotTxt);
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.FileName = defName;
			dialog.DefaultExt = Constants.cFileExtensionTxt;
			dialog.InitialDirectory = global::System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			dialog.Filter = string.Format(Constants.cApplTxtFileDialogFilter, CultureResources.GetString(ResStrings.TxtReportFileType), Constants.cFileExtensionDotTxt);

			if (dialog.ShowDialog() == DialogResult.OK)
			{
                // The description file stream lives only while the report is built and is disposed
                // afterwards.
                using (Stream desc = new LoaderStream(PanelModelData.descriptionFileName))
                {
                    ReportBuilder reportBuilder = new ReportBuilder(this.failureLog,
               Constants.cReportTitle,
               DateTime.Now.ToShortDateString(),
               this.propertyParser, this.typeMaker, this.GetCommand(), this.panelId,
               new GetTextDelegate(CultureResources.GetString),
               desc, this.typeEditor) { ExtraReportDelegateList = new List<ExtraReportDelegate>() };


                    // Extra report sections from the service are added before BuildReport so they
                    // are included in the output.
                    reportBuilder.ExtraReportDelegateList.AddRange((serviceExtra.GetExtraReportsData().ToArray()));
                    reportBuilder.BuildReport(this.entityList, dialog.FileName, this.selectedEntity.Caption, null);
                    // Opens the saved file with the shell's default handler for its extension.
                    Process.Start(dialog.FileName);
                }
			}
		}

		public void GenerateReport(Stream output)
		{
			// Same report as the menu entry, written to the caller's stream with a full date-time
			// header and no dialog; only the description stream is disposed here, not output.
			using (Stream desc = new LoaderStream(PanelModelData.descriptionFileName))
			{
				ReportBuilder reportBuilder = new ReportBuilder(this.failureLog,
				 Constants.cReportTitle,
				 DateTime.Now.ToString(),
				 this.propertyParser, this.typeMaker, this.GetCommand(), this.panelId,
				 new GetTextDelegate(CultureResources.GetString),
				 desc, this.typeEditor) { ExtraReportDelegateList = new List<ExtraReportDelegate>() };

				reportBuilder.ExtraReportDelegateList.AddRange((serviceExtra.GetExtraReportsData().ToArray()));
				reportBuilder.BuildReport(this.entityList, output);
			}

		}

		/// <summary>
		/// Builds a file name from the name, the date and time and the extension.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="time"></param>
		/// <param name="extension"></param>
		/// <returns></returns>
		private string BuildFileName(string name, DateTime time, string extension)
		{
			// Components are appended without padding: name, then year.month.day_hour.minute, then
			// '.' and the extension when one is given. The name is followed directly by the year
			// with no separator.
			StringBuilder g = new StringBuilder();
			g.Append(name);
			g.Append(time.Year.ToString());
			g.Append('.');

			g.Append(time.Month.ToString());
			g.Append('.');

			g.Append(time.Day.ToString());
			g.Append('_');

			g.Append(time.Hour.ToString());
			g.Append('.');

			g.Append(time.Minute.ToString());

			if (extension != null)
			{
				g.Append('.');
				g.Append(extension);
			}

			return g.ToString();
		}
        
        private void AddNewOnLocation()
		{
			// Exceptions from any step, including the dialog's callbacks while it is open, land in
			// the catch, are logged when logging is on, and are shown in a message box.
			try
			{
				GetNewItemNameDelegate nameFunc = null;
				int max;
				// Only the maximum index comes out of this call; the returned min/max pair is not
				// used here.
				this.propertyParser.GetMinMaxValue(this.selectedEntity.DevType, this.selectedEntity.IndexField, out max);

				// The extra service prepares the dialog data and the name function; a null result
				// means nothing can be added at this location, and no dialog opens.
				var t = this.serviceExtra.BeforeAddNewAtlocation(this.selectedEntity, this.panelId, false, this.deviceTreeDef, out nameFunc);

				if (t != null)
				{
					AddNewRecOnLocation form = new AddNewRecOnLocation(t, this.deviceListBox.Items.Count, max, new GetTextDelegate(CultureResources.GetString), this.selectedEntity.DevType);
					form.Text = string.Format(Constants.cAddLocationDlgTitle, form.Text, this.selectedEntity.Caption);

					form.NameFunction = nameFunc;
					// The dialog calls AddNewRecords to insert and CheckActiveLocations to mark
					// locations already in use.
					form.AddNewRecordsAction = this.AddNewRecords;
					form.LocationChangedAction = this.CheckActiveLocations;
					form.StartPosition = FormStartPosition.CenterParent;
					form.ShowDialog();
				}
			}
			catch (Exception err)
			{
				IUdFailureLog log = this.context.Resolve<IUdFailureLog>();
				if (log.LogOn)
					log.Write(String.Format(ResStrings.cAddNewLocationFails, err));
				MessageBox.Show(null, err.Message, CultureResources.GetString(ResStrings.cAppTitle), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
			}

		}

		private BitVector32 CheckActiveLocations(int from, int to, int panelID)
		{
			// Bit i-1 is set when location from+i-1 already has a row for this panel. Example:
			// from 5, to 7, rows 5 and 7 give bits 0 and 2, mask value 5. A span wider than 32
			// returns all bits clear without a query.
			BitVector32 active = new BitVector32(0);

			// don't go through operation if it is more than 32 location at a time
			if ((to - from) > 32)
				return active;

			try
			{
				StringBuilder querry = new StringBuilder();

				// The IN condition is built from the requested index range; the panel filter comes
				// from the panelId field.
				string values = SqlCommandBuilder.BuildINConditions(this.selectedEntity.IndexField, from, to, panelID);

				querry.Append(this.selectedEntity.PanelField);
				querry.Append("=");
				querry.Append(panelId);
				querry.Append(" AND ");
				querry.Append(values);

				string selectCommand = SqlCommandBuilder.BuildSelectSQLCommand(this.selectedEntity.TableName, this.selectedEntity.IndexField, querry.ToString(), this.selectedEntity.IndexField);

				var reader = DBMgr.GetArray(this.GetCommand(), selectCommand);

				int i = 1;
				int j;
				int locationValue;

				// For each location the rows are scanned until a match or a larger index; that
				// early break relies on the rows arriving in ascending index order.
				for (int k = from; k <= to; k++)
				{
					foreach (var item in reader)
					{
						j = Convert.ToInt32(item[0], CultureInfo.InvariantCulture);

						if (k == j)
						{
							// The indexer of BitVector32 takes a mask, so 1 << (i - 1) sets
							// exactly bit i-1.
							active[(1 << (i - 1))] = true;
							break;
						}
						else if (j > k)
						{
							break;
						}
					}

					i = i + 1;
				}

				// check if any location within this module range is active
				if (panelID > 0)
				{
					// When panelID is positive, a second pass checks the 17 values panelID to
					// panelID+16 against the same rows, continuing the bit numbering after the
					// first range.
					for (locationValue = panelID; locationValue <= (panelID + 16); locationValue = locationValue + 1)
					{
						foreach (var item in reader)
						{
							j = Convert.ToInt32(item[0], CultureInfo.InvariantCulture);

							if (locationValue == j)
							{
								active[(1 << (i - 1))] = true;
								break;
							}
							else if (j > locationValue)
							{
								break;
							}
						}

						i = i + 1;
					}
				}
			}
			catch (Exception err)
			{
				IUdFailureLog log = this.context.Resolve<IUdFailureLog>();
				if (log.LogOn)
					log.Write(String.Format(ResStrings.cCheckIfActiveError, from, to, panelID, err));
				// Errors are logged and shown, and the bits set before the failure are still
				// returned.
				MessageBox.Show(null, err.Message, CultureResources.GetString(ResStrings.cAppTitle), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
			}

			return active;

		}

		/// <summary>
		/// Keys of locations are new index values and values are their names. The slot check below
		/// only warns and never stops the insert. Each record is created, module types then link it
		/// to a related row, one event reports all keys, and the list reloads.
		/// </summary>
		private void AddNewRecords(Dictionary<int, string> locations)
		{
			int location;
			bool showhardwarewarning = false;
			int rangeValue;
			List<object[]> rangeValues;
			int deviceLocation;
			ArrayList returnValue;
			string optional_bac_query;
			// Catalog settings are found by the address of the panel's selected controller, read
			// from the database.
			AtsSettings settings = this.firmwareCatalog.FindByName(this.ReadSelectedAddress());

			if (settings.GetSecondaryIndexForDevice((ATSDevices)Enum.Parse(typeof(ATSDevices), this.selectedEntity.DevType)).HasValue)
			{
				int? availSlots = settings.GetSecondaryIndexForDevice((ATSDevices)Enum.Parse(typeof(ATSDevices), this.selectedEntity.DevType));
				int orgLength = this.deviceListBox.Items.Count;
				showhardwarewarning = false;

				// Warns when existing plus new items exceed the slot count, for example 10 listed
				// plus 8 new against 16 slots.
				if ((orgLength + locations.Count) > availSlots.Value)
				{
					showhardwarewarning = true;
				}

				// read newly added locations which will be added
				foreach (int id in locations.Keys)
				{
					// Any single new index above the slot count also triggers the warning.
					if (id > availSlots.Value)
					{
						showhardwarewarning = true;
						break;
					}
				}

				if (showhardwarewarning)
				{
					MessageBox.Show(string.Format(CultureResources.GetString(ResStrings.RoomControlExceedsLimit), availSlots.Value), CultureResources.GetString(ResStrings.AppTitle), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
				}
			}

			//insert all new records
			foreach (KeyValuePair<int, string> item in locations)
			{
				// CreateNewRec returns the new record's location; the module updates below write
				// it into the related row.
				location = this.propertyBuilder.CreateNewRec(this.selectedEntity, item.Key, item.Value);

				// Each module type maps the index to a module address, reads that module's value
				// for this panel, and runs its update only when exactly one value comes back;
				// otherwise the record stays without the link.
				if (this.selectedEntity.DevType.Equals(Tools.cModule4InOut, StringComparison.InvariantCulture))
				{
					//getaddress
					rangeValue = GetModuleAddress(this.selectedEntity.DevType, item.Key);

					if (rangeValue != -1)
					{
						GetCommand().Parameters.Clear();
						returnValue = DBMgr.GetSingleValuesArray(this.GetCommand(), string.Format(Tools.cUpdateStateQuerry, rangeValue, panelId));

						// only it is a single object then proceed - otherwise don't bother
						// since we have a problem
						if (returnValue.Count == 1)
						{
							GetCommand().CommandText = string.Format(Tools.cUpdateZonesTable8_17, (int)returnValue[0], location);
							GetCommand().ExecuteNonQuery();
						}

						GetCommand().Parameters.Clear();
					}
				}

				if (this.selectedEntity.DevType.Equals(Tools.cModule8Zones, StringComparison.InvariantCulture))
				{
					//getaddress
					deviceLocation = GetModuleAddress(this.selectedEntity.DevType, item.Key);

					if (deviceLocation != -1)
					{
						GetCommand().Parameters.Clear();
						returnValue = DBMgr.GetSingleValuesArray(this.GetCommand(), string.Format(Tools.cUpdateStateQuerry, deviceLocation, panelId));

						// only it is a single object then proceed - otherwise don't bother
						// since we have a problem
						if (returnValue.Count == 1)
						{
							GetCommand().CommandText = string.Format(Tools.cUpdateZonesTable, (int)returnValue[0], location);
							GetCommand().ExecuteNonQuery();
						}

						GetCommand().Parameters.Clear();
					}
				}

				if (this.selectedEntity.DevType.Equals(Tools.cModuleDIM, StringComparison.InvariantCulture))
				{
					//getaddress
					rangeValue = GetModuleAddress(this.selectedEntity.DevType, item.Key);

					// Gives the position 1 to 15 inside each group of 15 indexes: index 16 gives 1
					// and index 30 gives 15, both in the group that GetModuleAddress maps to 13.
					int Value = item.Key % 15;

					if (Value == 0)
					{
						Value = 15;
					}

					if (rangeValue != -1)
					{
						GetCommand().Parameters.Clear();
						rangeValues = DBMgr.GetArray(this.GetCommand(), string.Format(Tools.cUpdateFromToQuerry, rangeValue, panelId));

						// only it is a single object then proceed - otherwise don't bother
						// since we have a problem
						if (rangeValues.Count == 1)
						{
							// Both columns of the single row read back go into the update,
							// together with the in-group position and the new location.
							GetCommand().CommandText = string.Format(Tools.cUpdateFromToTable, (int)rangeValues[0][0], (int)rangeValues[0][1], Value, location);
							GetCommand().ExecuteNonQuery();
						}

						GetCommand().Parameters.Clear();
					}
				}


				if (selectedEntity.DevType.Equals(Tools.cModuleBACObjects, StringComparison.InvariantCulture))
				{
					deviceLocation = GetModuleAddress(this.selectedEntity.DevType, item.Key);

					if (deviceLocation != -1)
					{
						GetCommand().Parameters.Clear();

						returnValue = DBMgr.GetSingleValuesArray(this.GetCommand(), string.Format(Tools.cUpdateStateQuerry, deviceLocation, panelId));

						// only it is a single object then proceed - otherwise don't bother
						// since we have a problem
						if (returnValue.Count == 1)
						{
							// This update also takes the module address, besides the looked-up
							// value and the new location.
							optional_bac_query = string.Format(Tools.cUpdateCalendarScheduleTable, (int)returnValue[0], location, deviceLocation);
							GetCommand().CommandText = optional_bac_query;
							GetCommand().ExecuteNonQuery();
						}

						GetCommand().Parameters.Clear();
					}

				}
			}

			// No event for an empty dictionary or when no host handler is attached; the event
			// lists the keys as given.
			if ((locations.Count > 0) && (this.ConfigurationChanged != null))
			{
				EventUdConfigurationChanged ev = new EventUdConfigurationChanged(this.selectedEntity.Caption, locations.Keys.ToList<int>(), EventSubIdDevicesAdded, this.panelId);
				this.ConfigurationChanged(ev);
			}

			ToolStripItem[] items = null;
			// After the list reloads, its first item is selected when there is one.
			if (this.devicesList.Init(this.selectedEntity, this.GetCommand(), this.panelId, this.propertyBuilder, this.reportsManager, out items, false) > 0)
			{
				this.devicesList.SelectItem(0);
			}
		}

		/// <summary>
		/// DIM and BAC object indexes fall into fixed bands: up to 15 gives 12, 16 to 30 gives 13,
		/// 31 to 45 gives 14, 46 and above gives 15. 4InOut and 8Zones use ((location - 17) / 4) +
		/// 1: 17 to 20 give 1, 21 gives 2. Other types give -1, which callers skip.
		/// </summary>
		private int GetModuleAddress(string type, int location)
		{
			if (type.Equals(Tools.cModuleDIM, StringComparison.InvariantCulture))
			{
				if (location <= 15)
				{
					return 12;
				}
				else if (location >= 16 & location <= 30)
				{
					return 13;
				}
				else if (location >= 31 & location <= 45)
				{
					return 14;
				}
				else if (location >= 46)
				{
					return 15;
				}
			}

			if (type.Equals(Tools.cModuleBACObjects, StringComparison.InvariantCulture))
			{
				if (location <= 15)
				{
					return 12;
				}
				else if (location >= 16 & location <= 30)
				{
					return 13;
				}
				else if (location >= 31 & location <= 45)
				{
					return 14;
				}
				else if (location >= 46)
				{
					return 15;
				}
			}

			if (type.Equals(Tools.cModule4InOut, StringComparison.InvariantCulture))
			{
				// Integer division truncates toward zero, so indexes just below 17 (14 to 16) also
				// give 1.
				return ((location - 17) / 4) + 1;
			}

			if (type.Equals(Tools.cModule8Zones, StringComparison.InvariantCulture))
			{
				return ((location - 17) / 4) + 1;
			}

			// no address - error
			return -1;
		}

		/// <summary>
		/// Reads the panel's model id, finds that model's zone settings and the limit for the
		/// device type; -1 means no limit. A warning shows when the count has reached the limit or
		/// a requested bound is above it; for example limit 8 with 8 items warns. Every path
		/// returns true, so callers go on after the warning.
		/// </summary>
		private bool CheckDeviceLimit(int itemsInControl, string type, int? min, int? max)
		{
			// Uses the cached command field directly, so the command must already exist from an
			// earlier GetCommand call.
			ArrayList objectValue = DBMgr.GetSingleValuesArray(this.command, string.Format(Tools.cPanelRelatedModelQuerry, this.panelId));

			ZoneSettings zoneSettings = this.firmwareCatalog.FindById((int)objectValue[0]);
			ATSDevices controlType = (ATSDevices)Enum.Parse(typeof(ATSDevices), type);
			int exceeding = zoneSettings.GetValueForDevice(controlType);
			bool status = false;

			if (exceeding == -1)
				return true;

			if (exceeding <= itemsInControl)
				status = true;

			if ((min != null) && (min.Value > exceeding))
			{
				status = true;
			}


			if ((max != null) && (max.Value > exceeding))
			{
				status = true;
			}

			if (status)
			{
				MessageBox.Show(string.Format(CultureResources.GetString(ResStrings.RoomControlExhausted), exceeding),
					CultureResources.GetString(ResStrings.AppTitle),
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation,
					MessageBoxDefaultButton.Button1,
					0);
			}

			return true;
		}

		private void AddNewDevices()
		{
			// The list control's item count stands for the devices already present.
			int cnt = this.deviceListBox.Items.Count;
			// The pair holds the allowed index range shown in the dialog title and checked below;
			// max is the maximum device count.
			TPair values = this.propertyParser.GetMinMaxValue(this.selectedEntity.DevType, this.selectedEntity.IndexField, out int max);

			if (cnt >= max)
			{
				MessageBox.Show(CultureResources.GetString(ResStrings.cMaxDevices) + Constants.cFiledSepatator + max.ToString(), CultureResources.GetString(ResStrings.cAppTitle), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);

				return;
			}

			if (!CheckDeviceLimit(cnt, this.selectedEntity.DevType, null, null))
			{
				return;
			}

			AddNewRecord form = new AddNewRecord(ENewRec.None, new GetTextDelegate(CultureResources.GetString));
			form.Text = string.Format(Tools.cAddDeviceTitle, form.Text, this.selectedEntity.Caption, values.first, values.second);
			form.StartPosition = FormStartPosition.CenterParent;

			if (form.ShowDialog() == DialogResult.OK)
			{
				// A range must lie fully inside the allowed bounds; the span to minus from is
				// added to the current count for the limit check.
				if (form.GetAddRecData().addType == ENewRec.FROMRANGE)
				{
					if (form.GetAddRecData().fromRange < values.first ||
						form.GetAddRecData().toRange > values.second)
					{

						MessageBox.Show(CultureResources.GetString(ResStrings.cOutOfRange) + Constants.cFiledSepatator +
								  CultureResources.GetString(ResStrings.cOutOfRangeHint) + Constants.cFiledSepatator +
								  values.first.ToString() + Constants.cUnderString + values.second.ToString(),
								  CultureResources.GetString(ResStrings.cAppTitle), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
						return;
					}

					int rough = form.GetAddRecData().toRange - form.GetAddRecData().fromRange;
					if (!CheckDeviceLimit(cnt + rough, this.selectedEntity.DevType, form.GetAddRecData().fromRange, form.GetAddRecData().toRange))
					{
						return;
					}
				}
				else if (form.GetAddRecData().addType == ENewRec.SINGLE)
				{
					if (form.GetAddRecData().fromRange < values.first ||
						form.GetAddRecData().fromRange > values.second)
					{
						MessageBox.Show(CultureResources.GetString(ResStrings.cOutOfRange) + Constants.cFiledSepatator +
							CultureResources.GetString(ResStrings.cOutOfRangeHint) + Constants.cFiledSepatator +
							values.first.ToString() + Constants.cUnderString + values.second.ToString(),
							CultureResources.GetString(ResStrings.cAppTitle), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);

						return;
					}

					// since single, we add one to count the new location
					if (!CheckDeviceLimit(cnt + 1, this.selectedEntity.DevType, form.GetAddRecData().fromRange, null))
					{
						return;
					}
				}

				Cursor.Current = Cursors.WaitCursor;
				List<int> indexes = null;
				ERangeChecking errore = ERangeChecking.Undefined;
				int defaultIndex = 0;
				// start to create a new record
				try
				{
					// AddNewRec returns a range status, the list position to select afterwards and
					// the key values of the created rows; on an exception the failure is logged
					// and shown and nothing more happens.
					errore = this.propertyBuilder.AddNewRec(form.GetAddRecData(), this.selectedEntity, out defaultIndex, out indexes);
				}
				catch (Exception err)
				{
					IUdFailureLog log = this.context.Resolve<IUdFailureLog>();
					if (log.LogOn)
						log.Write(String.Format(ResStrings.cAddNewDevFails, err));
					MessageBox.Show(err.Message, err.Source, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
					return;
				}
				Cursor.Current = Cursors.Default;


				if (errore == ERangeChecking.Ok)
				{
					if (this.ConfigurationChanged != null)
					{
						List<int> indexList = new List<int>();
						// Each created key is turned into its index value by a query, so the event
						// reports device indexes instead of row keys.
						foreach (int cIndex in indexes)
						{
							string indexQry = string.Format(Tools.cModuleIndex, this.selectedEntity.IndexField, this.selectedEntity.TableName, this.selectedEntity.KeyField, cIndex);
							ArrayList retValue = DBMgr.GetSingleValuesArray(this.GetCommand(), indexQry);
							indexList.Add(Convert.ToInt32(retValue[0]));
						}

						EventUdConfigurationChanged ev = new EventUdConfigurationChanged(this.selectedEntity.Caption, indexList, EventSubIdDevicesAdded, this.panelId);
						this.ConfigurationChanged(ev);
					}

					ToolStripItem[] item = null;
					// The extra service is told about the new keys before the list reloads and
					// selects the returned position.
					this.serviceExtra.AfterDeviceAdded(this.selectedEntity, indexes, this.panelData.Language);

					this.devicesList.Init(this.selectedEntity, this.GetCommand(), this.panelId, this.propertyBuilder, this.reportsManager, out item, false);
					this.devicesList.SelectItem(defaultIndex);
				}
				else
				{
					// Any status other than Ok ends here with an information message and no
					// reload.
					MessageBox.Show(CultureResources.GetString(ResStrings.cTypeModifierOversized), CultureResources.GetString(ResStrings.cAppTitle), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, 0);
				}
			}

		}

		private void SearchSettings()
		{
			try
			{
				// Builds one property bag per entity that the host put in GetAllEntityData; the
				// same node listed twice makes Add throw, which the catch below ends.
				Dictionary<TTreeDeviceData, PropBag> list = new Dictionary<TTreeDeviceData, PropBag>();

				foreach (var node in this.GetAllEntityData)
				{
					list.Add(node, this.propertyBuilder.PropertyBagCreator(node.DevType));
				}

				// The form navigates through the host's SelectEntityData and SelectSettingData
				// delegates.
				SearchForSettings form = new SearchForSettings(this.propertyBuilder, list, this.SelectEntityData, this.SelectSettingData);

				// show the searching options
				if (form.ShowDialog() == DialogResult.OK)
				{
					form.GoToSettings();
				}

			}
			catch (Exception) { }
		}

		private ToolStripItem CreateReportsButton()
		{
			// Returns null when there is no manager or no custom report program for the selected
			// device type; otherwise the program fills the drop-down with entries for this panel
			// using the shared command.
			if (this.reportsManager != null)
			{
				IUdCustomReportProgram program = this.reportsManager.LoadProgram(this.selectedEntity.DevType);

				if (program != null)
				{

					ToolStripDropDownButton button = new ToolStripDropDownButton(null, DGP.ResourceAccessor.GetTertiaryBitmap());
					button.ToolTipText = DGP.ResourceAccessor.GetQuaternaryString();
					program.SetupMenu(this.panelId, this.GetCommand(), button);
					return button;
				}
			}

			return null;
		}

		private void DeleteItems(ICollection<int> itemsToProcess)
		{
			// Order: empty input does nothing; the extra service decides from the full data of the
			// selected items, and deletion goes on only when it returns true; the user confirms;
			// BeforeItemDelete can still cancel.
			if (itemsToProcess.Count == 0)
				return;

			if (!this.serviceExtra.DeleteForbiden(this.selectedEntity.DevType, devicesList.GetSelectedItemsFullData()))
				return;
			
			DialogResult result = MessageBox.Show(null, string.Format(CultureInfo.InvariantCulture, CultureResources.GetString(ResStrings.DeleteItemMsg), itemsToProcess.Count),
				CultureResources.GetString(ResStrings.ApplTitle), MessageBoxButtons.OKCancel,
				MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);

			if (System.Windows.Forms.DialogResult.Cancel == result)
				return;

			if (this.serviceExtra.BeforeItemDelete(itemsToProcess, this.selectedEntity, this.deviceTreeDef) == RelatedItemService.canceled)
				return;

			// Rows to delete are taken from the list's current selection, while the event below
			// reports itemsToProcess.
			this.propertyBuilder.DeleteRecord(this.devicesList.GetSelectedItemsFullData(), this.selectedEntity, null);

			ToolStripItem[] items = null;
			// The first remaining item is selected; with none left, the property grid is emptied.
			if (this.devicesList.Init(this.selectedEntity, this.GetCommand(), this.panelId, this.propertyBuilder, this.reportsManager, out items, false) > 0)
			{
				this.devicesList.SelectItem(0);
			}
			else if (this.PropertyDataSet != null)
			{
				this.PropertyDataSet(null, false);
			}

			if (this.ConfigurationChanged != null)
			{
				List<int> indexList = new List<int>();
				indexList.AddRange(itemsToProcess.Cast<int>().ToList());

				EventUdConfigurationChanged ev = new EventUdConfigurationChanged(selectedEntity.Caption, indexList, EventSubIdDevicesDeleted, this.panelId);
				this.ConfigurationChanged(ev);
			}

			// Any extra sub-grid editor belonging to the deleted items is removed.
			if (this.OnRemoveExtraEditor != null)
				this.OnRemoveExtraEditor();
		}

		private Action CreateMenuAction(ContextMenuDescriptor descriptor)
		{
			// The closure captures the descriptor so each restore entry keeps its own.
			return new Action(() => this.RunMenuAction(descriptor));
		}

		/// <summary>
		/// The restore entry of a device's menu: the selected entity is read again from the database, so the values
		/// shown are the stored ones.
		/// </summary>
		private void RunMenuAction(ContextMenuDescriptor descriptor)
		{
			// Rebuilding the selection reloads the property bag from the database, discarding what
			// the grid showed.
			this.SelectEntity();
		}
		/// <summary>
		/// check that the data enter in fields having this property are used only once.
		/// i.e.: There no two addressable leds having the same number. 
		/// </summary>
		/// <param name="id"></param>
		/// <param name="newVal"></param>
		/// <param name="oldVal"></param>
		/// <returns></returns>
		private bool IsResetCanceled(string id, object newVal, object oldVal)
		{
			if (this.selectedEntity.ExtraGridData != null && this.selectedEntity.ExtraGridData.Any(t => t.FieldName.Equals(id, StringComparison.InvariantCultureIgnoreCase)))
			{
				int a = Convert.ToInt32(oldVal, CultureInfo.InvariantCulture);
				int b = Convert.ToInt32(newVal, CultureInfo.InvariantCulture);

				if (a == b)
					return false;

				var result = MessageBox.Show(null, CultureResources.GetString(ResStrings.cOtherPropertyNeedsReset), CultureResources.GetString(ResStrings.ApplTitle), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);

				return (result == System.Windows.Forms.DialogResult.Cancel);
			}

			return false;
		}

		private void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
		{
			object oldValue = e.OldValue;
			object newValue = e.ChangedItem.Value;
			PropertySpecDescriptor descriptor = (PropertySpecDescriptor)e.ChangedItem.PropertyDescriptor;

			// On cancel the bag is reloaded from the database so the grid shows the stored value
			// again; nothing is written.
			if (this.IsResetCanceled(descriptor.GetPropId, newValue, oldValue))
			{
				//restore the original value to display the cancel
				this.propertyBuilder.FillPropertiesWithData(this.selectedEntity.KeyField, this.selectedLocations);
				return;
			}

			// The extra service can veto or change newValue, which is passed by reference; a veto
			// reloads the stored values.
			if (!this.serviceExtra.AfterPropValueChangedExtraCheck(descriptor, ref newValue, this.selectedLocations.Count, this.selectedEntity.DevType))
			{
				this.propertyBuilder.FillPropertiesWithData(this.selectedEntity.KeyField, this.selectedLocations);
				return;
			}

			// Editor-backed properties are written through the editor's own SQL when it has one;
			// otherwise the bag is only reloaded.
			if (descriptor.pSpec.EditorTypeName != null)
			{
				if (descriptor.pSpec.ExtEditorData.EditWriteSQL != null)
				{
					this.propertyBuilder.WritePropertyDataToDB(descriptor.pSpec, this.selectedEntity.KeyField, this.selectedLocations);
				}
				else
				{
					this.propertyBuilder.FillPropertiesWithData(this.selectedEntity.KeyField, this.selectedLocations);
				}
			}
			else if (descriptor.pSpec.Protected == ProtectedLevel.CrossConfigOnly)
			{
				object outVal;
				// CrossConfigOnly values are encrypted with the context's cipher and stored as
				// binary; null, DBNull or an empty string is stored as DBNull.
				if ((newValue != null) && (newValue != DBNull.Value) && (!string.IsNullOrEmpty(newValue.ToString())))
				{
					outVal = this.context.Resolve<IUdPocketCipher>().EncryptData(newValue.ToString());
				}
				else
				{
					outVal = DBNull.Value;
				}


				DbCommandExtensions.UpdateBinaryValue(this.command, this.selectedEntity.TableName, this.selectedEntity.KeyField, this.selectedLocations, descriptor.GetPropId, outVal);
			}
			else
			{
				// Plain values go straight to every selected row of the entity's table.
				DbCommandExtensions.UpdateValue(this.command, this.selectedEntity.TableName, this.selectedEntity.KeyField, this.selectedLocations, descriptor.GetPropId, newValue);
			}

			ArrayList values = null;
			List<int> indexList = new List<int>();

			// For entities with an index field, each selected key is turned into its device index;
			// the list goes on ChangedItem.Tag, and values keeps the last query result for
			// reselection below.
			foreach (long location in this.selectedLocations)
			{
				int cached = (int)location;

				if (this.selectedEntity.IndexField != null)
				{
					//find the device id value not just the IO location
					string modQry = string.Format(Tools.cModuleIndex, this.selectedEntity.IndexField, this.selectedEntity.TableName, this.selectedEntity.KeyField, cached);
					values = DBMgr.GetSingleValuesArray(this.GetCommand(), modQry);
					if (values.Count > 0)
						indexList.Add(Convert.ToInt32(values[0]));
				}
			}

			e.ChangedItem.Tag = indexList;

			if (this.selectedEntity.ExtraGridData == null)
			{
				if (this.OnRemoveExtraEditor != null)
					this.OnRemoveExtraEditor();
			}
			else
			{
				// Lazy conversion means old and new values are parsed as short only when a
				// matching extra grid field exists.
				Lazy<short> oldIndex = new Lazy<short>(() => Convert.ToInt16(oldValue, CultureInfo.InvariantCulture));
				Lazy<short> newIndex = new Lazy<short>(() => Convert.ToInt16(newValue, CultureInfo.InvariantCulture));

				foreach (var item in this.selectedEntity.ExtraGridData.Where(gridData => gridData != null && gridData.FieldName.Equals(descriptor.GetPropId, StringComparison.InvariantCultureIgnoreCase)))
				{
					// When the value changed, the extra-table rows tied to the old value are
					// deleted and, if the new value maps to a device type, a new sub-grid is
					// created with a related row and its defaults.
					if (oldIndex.Value != newIndex.Value)
					{
						AdditionalDeviceData data;

						if (item.FindDeviceDataByParam(oldIndex.Value, out data))
						{
							this.propertyBuilder.DeleteRecord(this.devicesList.GetSelectedItemsFullData(), this.selectedEntity, data.TableName);

							if (this.OnRemoveExtraEditor != null)
								this.OnRemoveExtraEditor();
						}

						// The lookup result is not checked; the DeviceType of data decides whether
						// a sub-grid is created.
						item.FindDeviceDataByParam(newIndex.Value, out data);

						if (data.DeviceType != null)
						{
							if (this.OnExtraGridEditorNeed == null)
							{
								continue;
							}

							// A separate builder is made so the sub-grid has its own property bag,
							// apart from the main one.
							PropertyBuilder builder = new PropertyBuilder(this.failureLog, this.propertyParser, this.typeMaker, this.GetCommand(), this.panelId,
								new GetTextDelegate(CultureResources.GetString), this.typeEditor, null);

							builder.PropertyCreator(data.DeviceType);

							this.OnExtraGridEditorNeed(CultureResources.Classic_MELLENIA_ATS_DESCRIPTION, builder,
								CultureResources.GetString(ResStrings.DeviceName));
							// The related row and its defaults are keyed to the first selected
							// location.
							builder.AddReletedRec(this.selectedEntity.KeyField, Convert.ToInt32(this.selectedLocations[0]));
							builder.AddReletedRecDefaultValue(this.selectedEntity, Convert.ToInt32(this.selectedLocations[0]));
							// Reselecting replaces propertyBuilder and reloads the list, so the
							// item is selected again by the index found earlier.
							this.SelectEntity();

							if (values != null)
							{
								this.devicesList.SelectItem(Convert.ToInt32(values[0]));
							}

							builder.ApplyAccessLimits(data.DeviceType, this.panelId, false);
							builder.ApplyTypesModifiers();
						}
					}
				}
			}

			// not all property need updating others because they care about the address or controller id
			if (descriptor.GetPropId.Equals(this.selectedEntity.DescrField, StringComparison.InvariantCultureIgnoreCase))
			{
				// A change to the description field also renames the selected entries in the list.
				this.devicesList.UpdateDeviceName(this.selectedLocations, newValue.ToString());
			}

			if (this.selectedEntity.DevType.Equals(Tools.cFirmwareDevice, StringComparison.InvariantCulture))
			{
				this.UpdateFirmwareSchedule(descriptor.pSpec, this.selectedEntity.KeyField, oldValue, this.selectedLocations, this.panelId);
			}

			// Runs last so derived values, read-only rules and the grid refresh see everything
			// written above.
			this.AfterPropertyWritten(this.propertyBuilder, descriptor.pSpec, this.selectedEntity.KeyField, this.selectedEntity.DevType, oldValue, this.panelId);
		}

		private void AfterPropertyWritten(PropertyBuilder builder, ZalvaRel.Configuration.PropertySpec spec, string keyField, string devType, object oldValue, int panel)
		{
			// Gray-out and type modifiers write their defaults to the database first; the reload
			// that follows makes the bag show those written values.
			this.ApplyGrayOut(spec, oldValue, builder, keyField, this.selectedLocations);
			this.ApplyTypeModifier(spec, builder, keyField);
			// get the list of latest properties
			builder.FillPropertiesWithData(keyField, this.selectedLocations);

			// More than one selected row applies access limits in their multiple-selection form.
			bool multiple = (this.selectedLocations.Count > 1) ? true : false;

			builder.ApplyAccessLimits(devType, panel, multiple);
			this.ApplyFirmwareReadOnly(this.propertyBuilder);
			this.ApplyDeviceSpecificRules(this.propertyBuilder, spec);

			if (this.RefreshPropertyEditor != null)
				this.RefreshPropertyEditor();
		}
		private void UpdateFirmwareSchedule(PropertySpec spec, string keyField, object oldValue, IList<long> locations, int panel)
		{
			// Only the property with id cPropFMFirstID drives the schedule update.
			if (spec.Id != Constants.cPropFMFirstID)
			{
				return;
			}

			// The spec's value is read as seven dot-separated integers; an empty value means seven
			// zeros. Example: "1.2.3.4.5.6.7" fills the update with 1 to 7, then the panel and the
			// first selected location.
			string oldVersionAsString = spec.Value.ToString();

			int[] oldTypes = new int[7];

			if (string.IsNullOrEmpty(oldVersionAsString))
			{
				for (int k = 0; k < oldTypes.Length; k++)
				{
					oldTypes[k] = 0;
				}
			}
			else
			{

				string[] temporaryParts = oldVersionAsString.Split(new char[] { '.' });

				for (int oldVersionNumbersIndex = 0; oldVersionNumbersIndex < 7; oldVersionNumbersIndex++)
				{
					oldTypes[oldVersionNumbersIndex] = int.Parse(temporaryParts[oldVersionNumbersIndex]);
				}

			}


			string commandText = string.Format(Tools.cUpdateFirmwareScheduleTable,
				oldTypes[0], oldTypes[1], oldTypes[2], oldTypes[3], oldTypes[4], oldTypes[5], oldTypes[6],
				panel, locations[0]);

			// Parameters are cleared because the shared command may still hold those of an earlier
			// caller.
			this.GetCommand().Parameters.Clear();
			this.GetCommand().CommandText = commandText;
			this.GetCommand().ExecuteNonQuery();
		}

		private bool ApplyTypeModifier(PropertySpec spec, PropertyBuilder builder, string keyField)
		{
			//handle TypeModifier and set the associated TypeVariations
			if (!spec.HasAnyTypeModifierData)
				return false;

			// The type index is the first entry's Index for editor properties, the integer or enum
			// value otherwise; any other value, an empty collection or no modifier data returns
			// false.
			int melleniaType;
			object value;

			if (spec.EditorTypeName != null)
			{
				var vals = spec.Value as DeviceDataCollection;
				if (vals == null)
					return false;

				if (vals.Count > 0)
				{
					melleniaType = vals[0].Index;
				}
				else
					return false;
			}
			else if (spec.Value is int || spec.Value is Enum)
			{
				melleniaType = Convert.ToInt32(spec.Value, CultureInfo.InvariantCulture);
			}
			else
			{
				return false;
			}

			IEnumerable<NameType> typeModifierData = spec.GetTypeModifierData(melleniaType);

			if (typeModifierData == null)
				return false;

			// For each modifier entry the named property gets its type and mask, and its default,
			// or DBNull when none, is written to every selected row in the builder's main table.
			value = string.Empty;
			foreach (var item in typeModifierData)
			{
				if (item.TypeName.Length > 0)
				{
					builder.SetProperty(PropertyType.Type, item.Name, item.TypeName);
				}
				if (item.Mask != null && item.Mask.Length > 0)
				{
					builder.SetProperty(PropertyType.Mask, item.Name, item.Mask);
				}
				if (item.DefValue != null)
				{
					value = item.DefValue;
				}
				else
				{
					value = DBNull.Value;
				}
				DbCommandExtensions.UpdateValue(command, builder.GerPropertyMainTable(), keyField, selectedLocations, item.Name, value);

			}

			return true;

		}

		private void ApplyGrayOut(PropertySpec spec, object propValue, PropertyBuilder builder, string keyField, IList<long> locations)
		{
			//handle Grayout
				if (!spec.HasAnyGrayOutData)
					return;

			// The type index is found as in ApplyTypeModifier, except that a non-editor value is
			// converted to an integer without a type check.
			int melleniaType = 0;
			if (spec.EditorTypeName != null)
			{
				var vals = spec.Value as DeviceDataCollection;
				if (vals == null)
					return;

				if (vals.Count > 0)
				{
					melleniaType = vals[0].Index;
				}
				else
					return;

			}
			else
			{
				melleniaType = Convert.ToInt32(spec.Value, CultureInfo.InvariantCulture);
			}

			IEnumerable<NameDefValue> gray = spec.GetGrayOutData(melleniaType);
			if (gray != null)
			{
				foreach (var item in gray)
				{
					// Only entries with a non-empty default are written to the selected rows; the
					// value read back afterwards lands in the propValue parameter.
					if (item.DefValue != null)
					{
						if (item.DefValue.ToString().Length > 0)
						{
							DbCommandExtensions.UpdateValue(command, builder.GerPropertyMainTable(), keyField, this.selectedLocations, item.Name, item.DefValue);
						}
						builder.GetPropertyValue(item.Name, SpecType.Val, out propValue);
					}
					
				}

			}

		}

		private void SelectEntity()
		{
			// create instance of the class
			this.propertyBuilder = new PropertyBuilder(this.failureLog, this.propertyParser, this.typeMaker, this.GetCommand(), this.panelId,
				new GetTextDelegate(CultureResources.GetString), this.typeEditor, null);

			this.selectedEntity = this.GetSelectedEntityData;

			ToolStripItem[] items = null;
			// Init returns how many devices the list holds and hands back the entity's toolbar
			// items.
			int entitycount = this.devicesList.Init(this.selectedEntity, this.GetCommand(), this.panelId, this.propertyBuilder, this.reportsManager, out items, false);

			if (this.AddToolStripItems != null)
			{
				// The toolbar is cleared first and refilled below only for entities with a device
				// type.
				this.AddToolStripItems(null);
			}


			// A node without a device type is a grouping node: the grid and caption are cleared
			// and nothing else runs.
			if (this.selectedEntity.DevType == null)
			{
				if (this.PropertyDataSet != null)
				{
					this.PropertyDataSet(null, false);
				}
				if (this.OnSelectedDeviceChangeCaption != null)
				{
					this.OnSelectedDeviceChangeCaption(string.Empty);
				}
				return;

			}

			if (items != null && this.AddToolStripItems != null)
			{
				this.AddToolStripItems(items);
			}


			this.propertyBuilder.PropertyCreator(this.selectedEntity.DevType);



			// make the tool strip items
			if (!this.Isauthorized())
			{
				// Without permission the whole bag, sub-properties included, is made read-only and
				// menu or toolbar items needing write access are disabled.
				SetReadOnly(this.propertyBuilder.GetPropertyBag());
				DisableWriteItems(items);
				DisableWriteItems(this.devicesList.GetContextMenuItems());
			}

			if (this.deviceListBox.Items.Count > 0)
			{
				if (this.deviceListBox.SelectedIndices.Count == 1)
				{

					if (this.OnSelectedDeviceChangeCaption != null)
						this.OnSelectedDeviceChangeCaption(this.deviceListBox.SelectedItem.ToString());
				}
			}

			else
			{
				// nothing to select
				if (this.OnSelectedDeviceChangeCaption != null)
					this.OnSelectedDeviceChangeCaption(string.Empty);
			}

			// Stamps the current panel id on the selected node.
			this.selectedEntity.PanelId = this.panelId;

			// get the data for panels
			if (this.PropertyDataSet != null)
			{
				// The bag is handed to the host before access limits and read-only rules are
				// applied to it.
				this.PropertyDataSet(this.propertyBuilder.GetPropertyBag(), false);
			}

			propertyBuilder.ApplyAccessLimits(selectedEntity.DevType, panelId, false);
			propertyBuilder.ApplyTypesModifiers();

			this.ApplyFirmwareReadOnly(this.propertyBuilder);
			this.ApplyDeviceSpecificRules(this.propertyBuilder, null);

			// if there are devices inside the device list control then select the first one
			if (entitycount > 0)
			{
				// Selecting the first item is how the rows get loaded into the bag.
				this.devicesList.SelectItem(0);
			}
			else
			{
				// here the devices control is empty - so there are no items to populate the property.
				// we need then populate the property using the unique identifier not the index 

				if (this.selectedEntity.IndexField == null)
				{
					// With no index field the entity has one row per panel, so the panel id itself
					// is the key to load.
					selectedLocations.Clear();
					selectedLocations.Add(this.panelId);
					this.propertyBuilder.FillPropertiesWithData(this.selectedEntity.KeyField, this.selectedLocations);

					this.InitializeCreationDate(propertyBuilder, this.selectedEntity.DevType);
				}
				else if (this.PropertyDataSet != null)
					this.PropertyDataSet(null, false);
			}

			if (this.OnRemoveExtraEditor != null)
				this.OnRemoveExtraEditor();

			// The old sub-grid editor is removed first, then sub-grids are rebuilt from the new
			// entity's extra grid data.
			this.UpdateExtraGridEditors();
		}


		private bool IsNodeAuthorized(string devType)
		{
			// Room and Default nodes need either grid permission. Unparseable types and ordinary
			// types need the virtual-grid permission; the VC groups accept it or their own
			// permission.
			IUdContextAuthorization authorization = this.context.Resolve<IUdContextAuthorization>();

			bool injectPermition = authorization.IsAuthorized(UdPermissionType.UD_UZ_VIRTUAL_GRID_READ_ACCESS);
			bool gridPermition = authorization.IsAuthorized(UdPermissionType.ED_UZ_GRID_READ_ACCESS);
			ATSDevices type;
			try
			{
				if ((devType == ATSDevices.Room.ToString()) || (devType == ATSDevices.Default.ToString()))
					return gridPermition | injectPermition;

				if (!Enum.TryParse<ATSDevices>(devType, true, out type))
					return injectPermition;
			}
			catch (Exception)
			{
				return injectPermition;
			}

			switch (type)
			{
				case ATSDevices.VC_RNC:
				case ATSDevices.VC_SEQ:
				case ATSDevices.VC_ROOMS:
					return injectPermition || authorization.IsAuthorized(UdPermissionType.ED_UZ_GRID_READ_ACCESS);
				case ATSDevices.VC_SEQZONE:
				case ATSDevices.VC_SEQDEL:
				case ATSDevices.VC_SEQZONE_GROUP:
					return injectPermition || authorization.IsAuthorized(UdPermissionType.VC_SEQZONE_PERMITION);
				default:
					return injectPermition;
			}
		}

		private bool Isauthorized()
		{
			// Decides whether the selected entity stays editable. VC_RNC and VC_SEQ need ED grid
			// access, VC_ROOMS either permission, the sequence-zone group both or its own
			// permission; others need basic access. An unparseable type is logged and falls back
			// to basic access.
			IUdContextAuthorization authorization = this.context.Resolve<IUdContextAuthorization>();
			bool basicsPermitted = authorization.IsAuthorized(UdPermissionType.UD_UZ_BASIC_GRID_READ_ACCESS);
			bool ed_grid = authorization.IsAuthorized(UdPermissionType.ED_UZ_GRID_READ_ACCESS);
			ATSDevices type;

			try
			{
				// passing true - does ignore case
				type = (ATSDevices)Enum.Parse(typeof(ATSDevices), this.selectedEntity.DevType, true);
			}
			catch (Exception err)
			{
				IUdFailureLog log = this.context.Resolve<IUdFailureLog>();
				if (log.LogOn)
					log.Write(String.Format(ResStrings.EditorGridUnExpectedType, this.selectedEntity.DevType, err));

				return basicsPermitted;
			}

			switch (type)
			{
				case ATSDevices.VC_RNC:
				case ATSDevices.VC_SEQ:
					{
						return ed_grid;
					}
				case ATSDevices.VC_ROOMS:
					{
						return basicsPermitted | ed_grid;
					}
				case ATSDevices.VC_SEQZONE:
				case ATSDevices.VC_SEQDEL:
				case ATSDevices.VC_SEQZONE_GROUP:
					{
						return (basicsPermitted & ed_grid) || authorization.IsAuthorized(UdPermissionType.VC_SEQZONE_PERMITION);
					}
				default:
					{
						return basicsPermitted;
					}

			}
		}


		private static void SetReadOnly(PropBag target)
		{
			foreach (PropertySpec item in target.PropertySpecList)
			{
				// Both flags are set so the property stays read-only even when access limits
				// recalculate ReadOnly later.
				item.PermanentReadOnly = true;
				item.ReadOnly = true;
				if (item.SubProperty != null)
					SetReadOnly(item.SubProperty);
			}
		}

		/// <summary>
		/// remove edit/add/import if user is readonly not writable
		/// </summary>
		/// <param name="src"></param>
		private static void DisableWriteItems(ToolStripItem[] src)
		{
			// A null array is ignored; only items whose Tag is a descriptor requiring write access
			// are disabled, others stay as they were.
			if (src != null)
			{
				foreach (ToolStripItem item in src)
				{
					ContextMenuDescriptor description = item.Tag as ContextMenuDescriptor;

					if ((description != null) && (description.NeedWriteAccess))
					{
						item.Enabled = false;
					}
				}
			}
		}

		private void InitializeCreationDate(PropertyBuilder builder, string devType)
		{
			// Only DIM entities get a creation date.
			if ((ATSDevices)Enum.Parse(typeof(ATSDevices), devType) != ATSDevices.DIM)
				return;

			object value = null;

			builder.GetPropertyValue(Constants.cPropRixPortSrcWhoAmI, SpecType.Val, out value);

			if (string.IsNullOrEmpty(value.ToString()))
			{
				//only runs the first time an entity is created
				DateTime dt = DateTime.Now;
				// Set only when the stored value is empty, using today's date with the time part
				// zeroed.
				builder.SetPropValue(Constants.cPropRixPortSrcWhoAmI, new DateTime(dt.Year, dt.Month, dt.Day));
			}
		}
		/// <summary>
		/// Add custom controls to the property grid
		/// </summary>

		private void UpdateExtraGridEditors()
		{
			// The list is rebuilt from scratch on every call, even when the entity has no extra
			// grid data.
			this.extraEditors.Clear();

			if (this.selectedEntity.ExtraGridData != null)
			{
				if (this.OnRemoveExtraEditor != null)
					this.OnRemoveExtraEditor();

				foreach (var item in this.selectedEntity.ExtraGridData)
				{
					this.propertyBuilder.GetPropertyValue(item.FieldName, SpecType.Val, out object value);

					// A null or empty field value ends the whole method, so later extra grid
					// fields are not processed either.
					if (value == null)
						return;

					if (value.ToString().Length == 0)
						return;

					AdditionalDeviceData data;
					if (item.FindDeviceDataByParam(Convert.ToInt16(value, CultureInfo.InvariantCulture), out data))
					{
						PropertyBuilder builder = null;
						short index = Convert.ToInt16(value, CultureInfo.InvariantCulture);

						if (this.OnExtraGridEditorNeed != null)
						{
							builder = new PropertyBuilder(this.failureLog, this.propertyParser, this.typeMaker, this.GetCommand(), this.panelId,
								new GetTextDelegate(CultureResources.GetString), this.typeEditor, null);
							builder.PropertyCreator(data.DeviceType);
							this.OnExtraGridEditorNeed(CultureResources.Classic_MELLENIA_ATS_DESCRIPTION, builder,
								CultureResources.GetString(ResStrings.DeviceName));
						}

						builder.FillPropertiesWithData(this.selectedEntity.KeyField, this.selectedLocations);

						builder.ApplyAccessLimits(data.DeviceType, this.panelId, false);
						builder.ApplyTypesModifiers();

						this.extraEditors.Add(new ExtraEditorEntry(builder, data.DeviceType));

						// Field value 1 makes the 16 segment properties, cPropRCSSegmentOn plus 1
						// to 16, read-only in the sub-grid.
						if (index == 1)
						{
							PropBag target = builder.GetPropertyBag();

							if (target != null)
							{
								for (int location = 1; location <= 16; location++)
								{
									target.SetReadOnly(Constants.cPropRCSSegmentOn + location.ToString(), true);
								}
							}
						}

						// The extra service gets a chance to add its own grids, keyed to the first
						// selected location.
						this.serviceExtra.ExtraGridsSpecialService(data.DeviceType, this.OnExtraGridEditorNeed, (int)this.selectedLocations[0]);
					}
				}
			}
		}

		/// <summary>
		/// Empties the property grid, caption and sub-grid; used when the current selection cannot
		/// be edited.
		/// </summary>
		private void ClearEditors()
		{
			// Clear all editor window
			if (this.PropertyDataSet != null)
			{
				this.PropertyDataSet(null, false);
			}
			if (this.OnSelectedDeviceChangeCaption != null)
			{
				this.OnSelectedDeviceChangeCaption(string.Empty);
			}
			if (this.OnRemoveExtraEditor != null)
				this.OnRemoveExtraEditor();
		}

		private void ApplyDeviceSpecificRules(PropertyBuilder builder, ZalvaRel.Configuration.PropertySpec spec)
		{
			// The type is parsed case-sensitively from the entity's device type.
			ATSDevices data = (ATSDevices)Enum.Parse(typeof(ATSDevices), this.selectedEntity.DevType);
			if (data == ATSDevices.DIM)
			{

				// For DIM the ripple property is always read-only. When the changed property's id
				// contains cPropFMFirstID, the flag is set from the alarm properties and written
				// to the selected rows.
				builder.GetPropertyBag().SetReadOnly(Constants.cPropSeqiRippleOn, true);

				if ((spec != null) && (spec.Id.Contains(Constants.cPropFMFirstID)))
				{
					if (this.HasRixportAlarm(builder.GetPropertyBag()))
					{
						builder.SetPropValue(Constants.cPropSeqiRippleOn, true);
						DbCommandExtensions.UpdateValue(this.command,
							this.selectedEntity.TableName, this.selectedEntity.KeyField, this.selectedLocations, Constants.cPropSeqiRippleOn, true);
					}
					else
					{
						builder.SetPropValue(Constants.cPropSeqiRippleOn, false);
						DbCommandExtensions.UpdateValue(this.command,
							this.selectedEntity.TableName, this.selectedEntity.KeyField, this.selectedLocations, Constants.cPropSeqiRippleOn, false);
					}
				}

			}

			if (data == ATSDevices.DEVICE)
			{
				string selectAddress = this.ReadSelectedAddress();

				//Find the latest one used and also find the blank lines after the used one
				int lines = this.firmwareCatalog.FindByName(selectAddress).GetPrimaryIndex() + 1;

				if (lines < 16)
				{
					for (int location = lines; location <= 16; location++)
					{
						builder.GetPropertyBag().SetReadOnly(Constants.cPropRCSAlarmOn + location.ToString(), true);
					}
				}
			}
		}

		private bool HasRixportAlarm(PropBag target)
		{
			// Returns true at the first of the 16 alarm properties whose value equals
			// cPanelRelatedStandsForRixport.
			for (int location = 1; location <= 16; location++)
			{
				if (PropBag.GetPropValue(target, String.Format(Tools.cAlarmOnCaptionFmt, location), SpecType.Val, out object value))
				{
					if (value.ToString() == Constants.cPanelRelatedStandsForRixport)
						return true;
				}
			}

			return false;
		}

		private void ApplyFirmwareReadOnly(PropertyBuilder builder)
		{
			ATSDevices type = ATSDevices.NoneDevice;

			// An unparseable device type skips the firmware rules entirely.
			try
			{
				type = (ATSDevices)Enum.Parse(typeof(ATSDevices), this.selectedEntity.DevType);
			}
			catch (Exception)
			{
				return;
			}

			// The rule set is chosen by the panel's firmware version; no rule set or no list for
			// this type leaves the bag unchanged.
			DGP.ReadOnlyRuleSet rules = this.firmwareLoader.GetZoneGroup(this.panelData.FwVersion);


			if (rules == null)
				return;

			List<string> enableOnly = rules.GetReadOnlyProperties(type);

			if (enableOnly == null)
				return;


			foreach (string item in enableOnly)
			{
				builder.GetPropertyBag().SetReadOnly(item, true);
			}
		}

		/// <summary>
		/// Retrieves the selected controller location.
		/// </summary>
		/// <returns></returns>
		private string ReadSelectedAddress()
		{
			string commandText = Tools.cReadSelectedAddress;

			// A fresh command from the connection is used, so the shared command's text and
			// parameters are left alone; the first returned value is the address.
			ArrayList value = DBMgr.GetSingleValuesArray(this.GetConnection().CreateCommand(), string.Format(commandText, this.panelId));

			return value[0].ToString();
		}

		private void OnItemsSelected(ICollection<long> list)
		{

			// The selection is recorded before any check, so later writes target it even when the
			// editors are cleared.
			this.selectedLocations.Clear();
			this.selectedLocations.AddRange(list);

			// Without bulk edit only a single row can be shown; a bulk-capable VC_RNC entity is
			// limited to maxBulkSelection rows.
			if (!this.selectedEntity.BulkEditPossible)
			{
				if (list.Count > 1)
				{
					this.ClearEditors();
					return;
				}
			}
			else if (this.selectedEntity.DevType == ATSDevices.VC_RNC.ToString() && list.Count > this.maxBulkSelection)
			{
				this.ClearEditors();
				return;
			}

			this.propertyBuilder.FillPropertiesWithData(this.selectedEntity.KeyField, this.selectedLocations);


			if (this.PropertyDataSet != null)
			{

				this.PropertyDataSet(this.propertyBuilder.GetPropertyBag(), false);
			}

			// Access limits get the multiple-selection flag when more than one row is selected.
			bool isAllSelected = (list.Count > 1) ? true : false;
			this.propertyBuilder.ApplyAccessLimits(this.selectedEntity.DevType, this.panelId, isAllSelected);
			this.propertyBuilder.ApplyTypesModifiers();
			this.ApplyDeviceSpecificRules(this.propertyBuilder, null);
			this.ApplyFirmwareReadOnly(this.propertyBuilder);

			if (this.RefreshPropertyEditor != null)
				this.RefreshPropertyEditor();

			this.UpdateExtraGridEditors();

			if (this.deviceListBox.Items.Count > 0)
			{
				if (this.deviceListBox.SelectedIndices.Count == 1)
				{
					if (this.OnSelectedDeviceChangeCaption != null)
						this.OnSelectedDeviceChangeCaption(this.deviceListBox.SelectedItem.ToString());
				}
				else if (this.OnSelectedDeviceChangeCaption != null)
				{
					// Several selected rows show this caption instead of an item name.
					this.OnSelectedDeviceChangeCaption(ResStrings.MultipleSelected);
				}
			}
			else if (this.OnSelectedDeviceChangeCaption != null)
			{
				this.OnSelectedDeviceChangeCaption(string.Empty);
			}
		}

		private string VerifyConfigurationCore(string deviceTypeToCheck)
		{
			// An empty device type asks the extra service to check the whole configuration.
			return this.serviceExtra.VerifyConfiguration(deviceTypeToCheck);
		}

		private void OnExtraDetailsValueChanged(object sender, PropertyValueChangedEventArgs e)
		{
			// Handles edits in a sub-grid whose Tag holds its device type. The device indexes of
			// the selected rows are attached to ChangedItem.Tag before any check.
			PropertySpecDescriptor descriptor = e.ChangedItem.PropertyDescriptor as PropertySpecDescriptor;
			object value = descriptor.GetValue(null);
			List<int> indexList = new List<int>();
			ArrayList values;

			foreach (long location in this.selectedLocations)
			{
				int cached = (int)location;
				string modQry = string.Format(Tools.cModuleIndex, this.selectedEntity.IndexField, this.selectedEntity.TableName, this.selectedEntity.KeyField, cached);
				this.GetCommand().Parameters.Clear();
				values = DBMgr.GetSingleValuesArray(this.GetCommand(), modQry);
				if (values.Count > 0)
					indexList.Add(Convert.ToInt32(values[0]));
			}

			e.ChangedItem.Tag = indexList;

			PropertyGrid grid = sender as PropertyGrid;

			// A grid without a device type tag ends after the indexes are attached; nothing is
			// written.
			if (grid.Tag == null)
				return;

			// For editor properties, choosing a value equal to the default text reverts the edit
			// and refreshes the grid.
			if (descriptor.pSpec.EditorTypeName != null && descriptor.pSpec.DefaultValue != null && StringComparer.Ordinal.Equals(descriptor.pSpec.DefaultValue, value.ToString()))
			{
				descriptor.SetValue(null, e.OldValue);
				grid.Refresh();
				return;
			}

			// For the extra-mode property, if any selected location already has usage rows, values
			// 3 and 1 are refused and the old value is restored.
			if (descriptor.GetPropId.Equals(Constants.cPropExtraModeId, StringComparison.OrdinalIgnoreCase))
			{
				foreach (long location in this.selectedLocations)
				{
					string usageQry = string.Format(Tools.cExtraModeUsageQuery, (int)location);
					this.GetCommand().Parameters.Clear();
					if (DBMgr.GetSingleValuesArray(this.GetCommand(), usageQry).Count > 0)
					{
						if (value.Equals(3) || value.Equals(1))
						{
							MessageBox.Show(null, CultureResources.GetString(ResStrings.cExtraValueInUse), CultureResources.GetString(ResStrings.cAppTitle), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
							descriptor.SetValue(null, e.OldValue);
							return;
						}
					}
				}
			}

			string devType = grid.Tag.ToString();

			if (this.selectedEntity.ExtraGridData != null)
			{
				foreach (AdditionalGridData item in this.selectedEntity.ExtraGridData)
				{
					AdditionalDeviceData data;
					// Only the first extra grid entry whose device data matches the grid's device
					// type is written; plain values go to that entry's table for all selected
					// rows.
					if (item.FindDeviceDataByDevType(devType, out data))
					{
						if (descriptor.pSpec.EditorTypeName == null)
						{
							DbCommandExtensions.UpdateValue(this.command, data.TableName, this.selectedEntity.KeyField, this.selectedLocations, descriptor.pSpec.Id, value);
						}
						else if (descriptor.pSpec.ExtEditorData.EditWriteSQL != null)
						{
							this.propertyBuilder.WritePropertyDataToDB(descriptor.pSpec, this.selectedEntity.KeyField, this.selectedLocations);
						}
						else
						{
							this.propertyBuilder.FillPropertiesWithData(this.selectedEntity.KeyField, this.selectedLocations);
						}
						break;
					}
				}
			}

			// Every sub-grid is reloaded so related values written above show up in all of them.
			foreach (ExtraEditorEntry entry in this.extraEditors)
			{
				entry.Builder.FillPropertiesWithData(this.selectedEntity.KeyField, this.selectedLocations);
				entry.Builder.ApplyAccessLimits(entry.DeviceType, this.panelId, false);
				entry.Builder.ApplyTypesModifiers();
			}

			this.ApplySegmentReadOnly(descriptor.pBag);
		}

		private void ApplySegmentReadOnly(PropBag target)
		{
			// The query uses the first selected location; a first result equal to 1 locks the 16
			// segment properties.
			string query = string.Format(Tools.cSegmentDisplayQuery, this.selectedLocations[0]);
			this.GetCommand().Parameters.Clear();
			ArrayList values = DBMgr.GetSingleValuesArray(this.GetCommand(), query);

			if (values.Count > 0 && (int)values[0] == 1 && target != null)
			{
				for (int location = 1; location <= 16; location++)
				{
					target.SetReadOnly(Constants.cPropRCSSegmentOn + location.ToString(), true);
				}
			}
		}

		#region Public API

		public ImageList ImageList
		{
			// Null until Initialize has loaded a panel.
			get { return this.imageList; }

		}

		public System.Windows.Forms.TreeNode[] TreeNodes
		{
			get
			{
				// Needs the device tree built by Initialize.
				return this.deviceTreeDef.NodeList.ToArray();
			}
		}

		public System.Windows.Forms.ListBox DeviceListControl
		{
			// Has to be set before Initialize, which hands this control to the devices list;
			// selection and count checks read it later.
			set { this.deviceListBox = value; }
		}

		public void DataGridValueChanged(PropertyValueChangedEventArgs e)
		{


			this.OnPropertyValueChanged(e);
		}

		public void AfterEntitySelect()
		{
			this.SelectEntity();
		}

		/// <summary>
		/// hookup to this delegate to load the property description
		/// </summary>
		public Action<Object, Boolean> PropertyDataSet { get; set; } 

		/// <summary>
		/// hook up to this delegate to refresh the property grid
		/// </summary>
		public Action RefreshPropertyEditor { get; set; } 

		/// <summary>
		/// Receives the selected item's text, the multiple-selection caption, or an empty string
		/// when nothing is selected.
		/// </summary>
		public Action<string> OnSelectedDeviceChangeCaption { get; set; } 

		/// <summary>
		/// Called whenever the current sub-grid editor has to go: on reselection, after deletion,
		/// and when an extra field changes.
		/// </summary>
		public Action OnRemoveExtraEditor { get; set; } 

		public ToolStripItemsDelagate AddToolStripItems { get; set; } 

		public ToolStripItemsDelagate AddToolbarToPropertyGrid { get; set; } 

		/// <summary>
		/// Without a handler no new sub-grid builder is created for changed extra fields.
		/// </summary>
		public AddPropertyEditorDelegate OnExtraGridEditorNeed { get; set; } 

		/// <summary>
		/// return the currently selected device
		/// </summary>
		/// <returns></returns>
		public TTreeDeviceData GetSelectedEntityData { get; set; } 

		/// <summary>
		/// Set by the host; SearchSettings builds one property bag per entry.
		/// </summary>
		public List<TTreeDeviceData> GetAllEntityData { get; set; }

		#endregion

		#region IConfigService Members

		public void Initialize()
		{
			// Has to run before any selection or menu action, and after DeviceListControl is set.
			this.LoadConfiguration();
		}

		 public string VerifyConfiguration()
		{
			return this.VerifyConfigurationCore(string.Empty);
		}

		public Action<int> DGPConverter { get; set; } 

		/// <summary>
		/// 
		/// </summary>
		/// <param name="devTypeToCheck">To check all passes empty string</param>
		/// <returns></returns>
		public string VerifyConfiguration(string devTypeToCheck)
		{
			return this.VerifyConfigurationCore(devTypeToCheck);
		}

		/// <summary>
		/// hook up to this delegate to check the values of the sub grids inside the property grid.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		public void ExtraDetailsDataGridValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			this.OnExtraDetailsValueChanged(s, e);
		}

		/// <summary>
		/// Raised after devices are added (sub-id 202) or deleted (203), carrying the entity
		/// caption, device indexes and panel id.
		/// </summary>
		public Action<EventUdConfigurationChanged> ConfigurationChanged { get; set; }

		public Action<string> SelectEntityData { get; set; }

		public Action<string> SelectSettingData { get; set; }

		public System.Collections.Generic.List<System.Windows.Forms.TreeNode> GetAllTreeNodeData { get; set; } 

		public Func<bool> ShowApplicationMainScreen { get; set; } 

		public RefreshPropertyEditorDelegate OnRefreshPropertyGridEditor { get; set; }
		public void Dispose()
		{
			// Both objects are created lazily, so either may still be null here.
			if (this.command != null) this.command.Dispose();
			if (this.connection != null)
			{
				this.connection.Close();
				this.connection.Dispose();
			}
		}
		#endregion

		/// <summary>
		/// Pairs a sub-grid's builder with its device type so each sub-grid edit can reload it and
		/// reapply its access limits.
		/// </summary>
		private sealed class ExtraEditorEntry
		{
			public ExtraEditorEntry(PropertyBuilder builder, string deviceType)
			{
				this.Builder = builder;
				this.DeviceType = deviceType;
			}

			public PropertyBuilder Builder { get; private set; }

			public string DeviceType { get; private set; }
		}

	}
}

/*
 * Runs one panel device inside the plugin framework. It answers the framework's device,
 * command-and-control, log-sink, progress and data-access calls, and the panel connection's
 * callbacks, by driving one PanelConnection and, while a session is live, a
 * CommandControlController. Most write and report entry points follow the same path: stop any live
 * session, require deviceState Connected, start progress, switch to a busy state, then queue the
 * panel operation on a worker through Utilities.FireAndForget. That worker ends by returning the
 * state to Connected and finishing progress. The progress fields, pendingRestorePoint and
 * commandController are shared between caller threads and those workers. Results reach the host
 * only through the private event delegates, each raised with a null sender.
 */
using Ace;
using Ace.Ats;
using ATS1000APlugin;
using IXRIREL.CommandControl;
using IXRIREL.ConfigurationControl;
using IXRIREL.Config;
using IXRIREL.Log;
using IXRIREL.Panel.Connection;
using IXRIREL.Panel.Connection.Synchronization;
using IXRIREL.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using WarningException = System.ComponentModel.WarningException;

internal sealed partial class PanelDevicePlugin : IUdCommandAndControl, ILogSink, IUdDeviceEvents, IUdDevice, IDisposable, IUdProcess, IUdProgressData, IUdPluginDataAccess, IPanelConnectionEvents, IUdProgressIndicator
{
	/// <summary>
	/// Set through IUdDevice.ReadOnly and read only when a configuration control or presenter is
	/// built, so a change takes effect at the next build, not on controls already shown.
	/// </summary>
	private bool readOnly;
	/// <summary>
	/// Last enabled flag announced for each panel command, keyed by its Identifier.
	/// UpdateDeviceStateLocal compares fresh values against it, so only commands whose flag flips
	/// are announced again.
	/// </summary>
	private readonly IDictionary<int, bool> panelStates;
	/// <summary>
	/// Created once in the constructor with this object as its event sink, and disposed by
	/// IDisposable.Dispose.
	/// </summary>
	private readonly PanelConnection panelConnection;
	/// <summary>
	/// Host callback taking a panel command identifier and its enabled flag; it is called only
	/// through NotifyPanelState, which keeps its exceptions from reaching the caller.
	/// </summary>
	private readonly Action<int, bool> panelStateChanged;
	private readonly Action<int, UdDeviceState> deviceStateChanged;
	/// <summary>
	/// Current device state that the entry points test before starting work; it is written only in
	/// UpdateDeviceStateLocal.
	/// </summary>
	private UdDeviceState deviceState;
	private ZalvaRel.Configuration.ConfigurationControl configurationControl;
	/// <summary>
	/// Presenter paired with configurationControl; a new one replaces the old, after the old is
	/// disposed, each time the control is rebuilt.
	/// </summary>
	private ConfigPresenter configPresenter;
	private LogControl logControl;
	private CommandControlView commandControlView;
	/// <summary>
	/// Exists only while a command-and-control session or a maintenance report runs. It is set to
	/// null when either ends and is built on demand by CreateCommandControl.
	/// </summary>
	private CommandControlController commandController;
	/// <summary>
	/// Restore point kept by VerifyConfiguration when a backup is asked for. Rollback commits it
	/// and the finally block of ExecuteInProcessHelper disposes it. Both first take it out with
	/// Interlocked.Exchange, so only one of them ever handles a given restore point.
	/// </summary>
	private IUdTransaction pendingRestorePoint;
	/// <summary>
	/// Tree selection saved when the configuration control is disposed, so the next control opens
	/// on the same node.
	/// </summary>
	private int selectedTreeNode;
	/// <summary>
	/// Fixed container handed to the host by GetHostControl; SetDeviceDisplay swaps the single
	/// child shown inside it.
	/// </summary>
	private readonly System.Windows.Forms.UserControl hostControl = new System.Windows.Forms.UserControl();

	/// <summary>
	/// Given to every ConfigPresenter built here, so all presenters, including the short-lived one
	/// in CompareLicense, work on the same dictionary.
	/// </summary>
	private Dictionary<string, List<int>> changedRecords = new Dictionary<string, List<int>>();
	/// <summary>
	/// Caption and description maps shared with each new ConfigurationControl built in
	/// DisplayConfigControlHelper.
	/// </summary>
	private Dictionary<TabDeviceIdentifier, string> tabCaptions = new Dictionary<TabDeviceIdentifier, string>();
	private Dictionary<TabDeviceIdentifier, string> tabDescriptions = new Dictionary<TabDeviceIdentifier, string>();
	private readonly IUdContext context;
	private readonly int deviceIdentifier;
	/// <summary>
	/// When set, GetPin, GetMasterEncryptionKey and AdjustPanelCode use these parameters instead of
	/// parsing the framework connection's Parameters. The Apply methods reset it to null, so later
	/// reads fall back to the committed connection.
	/// </summary>
	private ConfigurationParameters runtimeConfig;

	/// <summary>
	/// Seeds panelStates with every panel command evaluated as if Disconnected, so every identifier
	/// already has an entry before any state change compares against it. The PanelConnection is
	/// created last, once the identifier and callbacks it may call back into are in place.
	/// </summary>
	internal PanelDevicePlugin(IUdContext context, Action<int, bool> panelStateChanged, Action<int, UdDeviceState> deviceStateChanged)
	{
		panelStates = PanelCommands.Load(ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>(context), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(context), ServiceProviderExtensions.Resolve<IUdFailureLog>(context)).ToDictionary(ar => ar.Identifier, ar => ar.IsEnabled(UdDeviceState.Disconnected));
		this.context = context;
		deviceIdentifier = ServiceProviderExtensions.Resolve<IUdContextInfo>(context).DeviceIdentifier;
		this.panelStateChanged = panelStateChanged;
		this.deviceStateChanged = deviceStateChanged;

		panelConnection = new PanelConnection(GetDeviceIdentifier(), this);
	}

	/// <summary>
	/// lastProgressMessage and lastProgress hold the values last sent through progressChanged.
	/// Starting at -1 means that a first report at 0% still counts as a change.
	/// </summary>
	private string lastProgressMessage = string.Empty;
	private int lastProgress = -1;
	private bool exceptions = false;
	/// <summary>
	/// Fields behind the IUdProgressData properties; OnFinishStart resets them all together at each
	/// Start.
	/// </summary>
	private string progressMessage = null;
	private string progressName = null;
	private int completeCommandIdentifier = 0;
	private int progressPercent = 0;
	private UdProgressError errorState = UdProgressError.None;
	private ProgressState progressState = ProgressState.Unknown;

	/// <summary>
	/// Re-evaluates each panel command for the current deviceState and announces every one, changed
	/// or not, on the calling thread. UpdateDeviceStateLocal, by contrast, announces only flips and
	/// does so on workers.
	/// </summary>
	internal void LoadPluginStates()
	{
		foreach (var panelConfiguration in PanelCommands.Load(ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>(this.GetContext()), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext()), ServiceProviderExtensions.Resolve<IUdFailureLog>(this.GetContext())))
		{
			var v = panelConfiguration.IsEnabled(deviceState);
			int k = panelConfiguration.Identifier;
			panelStates[k] = v;
			NotifyPanelState(k, v);
		}
	}

	internal IUdContext GetContext()
	{
		return context;
	}

	internal int GetDeviceIdentifier()
	{
		return deviceIdentifier;
	}

	/// <summary>
	/// Log and FailureLog are resolved from the context on each access rather than cached in
	/// fields.
	/// </summary>
	private IUdContextLog Log
	{
		get { return ServiceProviderExtensions.Resolve<IUdContextLog>(GetContext()); }
	}

	private IUdFailureLog FailureLog
	{
		get { return ServiceProviderExtensions.Resolve<IUdFailureLog>(GetContext()); }
	}

	private ConfigurationParameters RuntimeConfig
	{
		get { return runtimeConfig; }
		set { runtimeConfig = value; }
	}

	/// <summary>
	/// Returns the DivertControl0.Address of every row whose Telephones column matches the code's
	/// leading part, as an array that is empty when no row matches. Null arguments are rejected
	/// before any command is built.
	/// </summary>
	internal static int[] ReadDeviceIdentifiers(IDbConnection connection, string code)
	{
		if (connection == null)
		{
			throw new ArgumentNullException("connection");
		}
		if (code == null)
		{
			throw new ArgumentNullException("code");
		}

		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "SELECT DivertControl0.Address FROM DivertControl0 WHERE DivertControl0.Telephones = ?";

			IDbDataParameter parameter = command.CreateParameter();
			parameter.ParameterName = "@p0";
			// Only the text before the first '#', '@' or '$' is matched; for example "1234#77"
			// queries "1234", and a code with none of those characters is used whole.
			parameter.Value = code.Split(new char[] { '#', '@', '$' })[0];
			parameter.DbType = DbType.String;
			parameter.Size = 16;
			command.Parameters.Add(parameter);

			List<int> numbers = new List<int>();
			using (IDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					numbers.Add(reader.GetInt32(0));
				}
				return numbers.ToArray();
			}
		}
	}

	/// <summary>
	/// Proposes a file in the user's Personal folder named from the prefix, the current date as
	/// yyyyMMdd and the extension. The filter uses code as the type description and the extension
	/// as the pattern. The chosen path is returned, or null when the dialog is not closed with OK,
	/// which Start2 treats as a cancel.
	/// </summary>
	private static string AppendCode(string prefixFileName, string code, string extension)
	{
		StringBuilder fileName = new StringBuilder(prefixFileName);
		fileName.Append(DateTime.Now.ToString("yyyyMMdd"));
		fileName.Append(extension);
		using (var saveAsDialog = new SaveFileDialog())
		{
			saveAsDialog.FileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName.ToString());
			saveAsDialog.AddExtension = true;
			saveAsDialog.DefaultExt = extension;
			saveAsDialog.Filter = string.Format("{0} (*{1})|*{1}", code, extension);
			return saveAsDialog.ShowDialog() == DialogResult.OK ? saveAsDialog.FileName : null;
		}
	}

	//
	// XML report on Synchronization.
	//
	private static void GenerateSyncronizeXmlReportFile(string fileName, string panelName, IList<SynchronizeReport> syncReports)
	{
		// Writes the plain, uncompressed report to fileName. The layout is Report, then Header
		// (Stylesheet link, Title, Navigator), then Body (PanelName, followed by a localized
		// header and a MismatchRecords list for each non-empty SynchronizeReport). A Synchronized
		// element is added only when every report is empty.
		using (System.IO.StreamWriter streamWriter = new StreamWriter(fileName))
		{
			XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";
			// CloseOutput makes xmlWriter.Close also close the underlying StreamWriter, before the
			// using block disposes it.
			settings.CloseOutput = true;
			XmlWriter xmlWriter = XmlWriter.Create(streamWriter, settings);
			// Passing true writes standalone="yes" in the XML declaration.
			xmlWriter.WriteStartDocument(true);
			//<Report>
			xmlWriter.WriteStartElement("Report");
			//<Header>
			xmlWriter.WriteStartElement("Header");
			//<Stylesheet>
			xmlWriter.WriteStartElement("Stylesheet");
			xmlWriter.WriteAttributeString("Content", "text/xsl");
			xmlWriter.WriteAttributeString("href", "Synchronize.xsl");
			xmlWriter.WriteEndElement();
			//<Title>
			xmlWriter.WriteStartElement("Title");
			xmlWriter.WriteAttributeString("replaceable", "true");
			xmlWriter.WriteAttributeString("titlereplaceid", "6");
			// WriteRaw emits the two character references unescaped, so the parsed Title holds two
			// line feeds.
			xmlWriter.WriteRaw("&#xa;&#xa;");
			xmlWriter.WriteEndElement();
			//</Title>
			xmlWriter.WriteElementString("Navigator", panelName);
			xmlWriter.WriteEndElement();  //</Header>

			//<Body>
			xmlWriter.WriteStartElement("Body");
			xmlWriter.WriteElementString("PanelName", panelName);
			//<MismatchRecords>
			bool systemSyncronized = true;

			// The three templates are fetched once before the loop; each is formatted with the
			// item's Index as {0}.
			string templateFormat1 = CultureResources.GetString("PI_RecordInfo1");
			string templateFormat2 = CultureResources.GetString("PI_RecordInfo2");
			string templateFormat3 = CultureResources.GetString("PI_RecordInfo3");

			foreach (SynchronizeReport syncReport in syncReports)
			{
				// A report with no items writes nothing and leaves systemSyncronized true.
				if (syncReport.Count > 0)
				{
					systemSyncronized = false;

					// The header resource key is PI_SynchronizeHeader followed by the string form
					// of the report's RecordType.
					xmlWriter.WriteElementString("MismatchRecordsHeader", CultureResources.GetString(string.Format("PI_SynchronizeHeader{0}", syncReport.RecordType)));
					//<MismatchRecords>
					xmlWriter.WriteStartElement("MismatchRecords");
					foreach (SynchronizeReportItem syncReportItem in syncReport.GetItems())
					{
						// Statuses A, D and M each pick their own template; any other status
						// writes no line, so a list can hold fewer lines than Count.
						switch (syncReportItem.Status)
						{
							case RecordChangedStatus.A:
								xmlWriter.WriteElementString("MismatchRecordInfo", string.Format(templateFormat1, syncReportItem.Index));
								break;
							case RecordChangedStatus.D:
								xmlWriter.WriteElementString("MismatchRecordInfo", string.Format(templateFormat2, syncReportItem.Index));
								break;
							case RecordChangedStatus.M:
								xmlWriter.WriteElementString("MismatchRecordInfo", string.Format(templateFormat3, syncReportItem.Index));
								break;
						} // switch (syncReportItem
					} // foreach (SynchronizeReportItem
					xmlWriter.WriteEndElement();//</MismatchRecords>
				} // if (syncReport.Count
			} // foreach (SynchronizeReport

			if (systemSyncronized)
			{
				xmlWriter.WriteElementString("Synchronized", ResourceStrings.GetResourceText101());
			}
			xmlWriter.WriteEndElement();  //</Body>

			xmlWriter.WriteEndElement();   //</Report>

			xmlWriter.WriteEndDocument();
			xmlWriter.Flush();
			xmlWriter.Close();
		}
	} // GenerateReportFile

	/// <summary>
	/// Builds the same report as GenerateSyncronizeXmlReportFile, except that Navigator comes
	/// before Title. The output is GZip-compressed in memory and returned as bytes, which
	/// AsyncSynchronizeReport passes to the host through fileReceived.
	/// </summary>
	private static byte[] GenerateSyncronizeXmlReportContent(string panelName, IList<SynchronizeReport> syncReports)
	{
		byte[] contentArray;
		using (MemoryStream memoryStream = new MemoryStream())
		{
			using (Stream stream = new GZipStream(memoryStream, CompressionMode.Compress))
			{
				XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
				settings.Indent = true;
				settings.IndentChars = "\t";
				settings.CloseOutput = true;
				XmlWriter xmlWriter = XmlWriter.Create(stream, settings);
				xmlWriter.WriteStartDocument(true);
				//<Report>
				xmlWriter.WriteStartElement("Report");

				//<Header>
				xmlWriter.WriteStartElement("Header");
				//<Stylesheet>
				xmlWriter.WriteStartElement("Stylesheet");
				xmlWriter.WriteAttributeString("Content", "text/xsl");
				xmlWriter.WriteAttributeString("href", "Synchronize.xsl");
				xmlWriter.WriteEndElement();
				xmlWriter.WriteElementString("Navigator", panelName);
				//<Title>
				xmlWriter.WriteStartElement("Title");
				xmlWriter.WriteAttributeString("replaceable", "true");
				xmlWriter.WriteAttributeString("titlereplaceid", "6");
				xmlWriter.WriteRaw("&#xa;&#xa;");
				xmlWriter.WriteEndElement();
				//</Title>
				xmlWriter.WriteEndElement();  //</Header>

				//<Body>
				xmlWriter.WriteStartElement("Body");
				xmlWriter.WriteElementString("PanelName", panelName);
				//<MismatchRecords>
				bool systemSyncronized = true;

				string templateFormat1 = CultureResources.GetString("PI_RecordInfo1");
				string templateFormat2 = CultureResources.GetString("PI_RecordInfo2");
				string templateFormat3 = CultureResources.GetString("PI_RecordInfo3");

				foreach (SynchronizeReport syncReport in syncReports)
				{
					if (syncReport.Count > 0)
					{
						systemSyncronized = false;

						xmlWriter.WriteElementString("MismatchRecordsHeader", CultureResources.GetString(string.Format("PI_SynchronizeHeader{0}", syncReport.RecordType)));
						//<MismatchRecords>
						xmlWriter.WriteStartElement("MismatchRecords");
						foreach (SynchronizeReportItem syncReportItem in syncReport.GetItems())
						{
							switch (syncReportItem.Status)
							{
								case RecordChangedStatus.A:
									xmlWriter.WriteElementString("MismatchRecordInfo", string.Format(templateFormat1, syncReportItem.Index));
									break;
								case RecordChangedStatus.D:
									xmlWriter.WriteElementString("MismatchRecordInfo", string.Format(templateFormat2, syncReportItem.Index));
									break;
								case RecordChangedStatus.M:
									xmlWriter.WriteElementString("MismatchRecordInfo", string.Format(templateFormat3, syncReportItem.Index));
									break;
							} // switch (syncReportItem
						} // foreach (SynchronizeReportItem
						xmlWriter.WriteEndElement();//</MismatchRecords>
					} // if (syncReport.Count
				} // foreach (SynchronizeReport

				if (systemSyncronized)
				{
					xmlWriter.WriteElementString("Synchronized", ResourceStrings.GetResourceText101());
				}
				xmlWriter.WriteEndElement();  //</Body>

				xmlWriter.WriteEndElement();   //</Report>
				xmlWriter.WriteEndDocument();
				xmlWriter.Flush();
				xmlWriter.Close();
				// With CloseOutput set, the Close above has already closed the GZipStream, which
				// writes its final compressed block into memoryStream first. MemoryStream.ToArray
				// still works after closing, so the bytes read here are the complete archive.
				contentArray = memoryStream.ToArray();
			}
		} // MemoryStream ms
		return contentArray;
	} // GenerateReportFile

	/// <summary>
	/// True when the stored panel's Database number does not exceed the discovered one; for
	/// example, stored 5 against discovered 6 passes, and stored 7 against discovered 6 fails.
	/// </summary>
	private static bool VersionCompare(IXRIREL.Utilities.PanelVersion panel, IXRIREL.Utilities.PanelVersion msi)
	{
		return panel.Database <= msi.Database;
	}

	/// <summary>
	/// Loads the embedded terminology document and maps each TextID attribute to the inner text of
	/// the Info elements whose Language matches the given value. Those elements live in the
	/// D5Terminology namespace, which is bound here to the prefix defaults. A TextID repeated
	/// within one language makes Dictionary.Add throw.
	/// </summary>
	private static IDictionary<int, string> GetTerminologyInfo(string language)
	{
		XmlDocument doc;
		var lut = new Dictionary<int, string>();

		doc = new XmlDocument();
		using (LoaderStream stream = new LoaderStream("IXRIREL.Terminology.xml"))
		{
			doc.Load(stream);
		}

		XmlNamespaceManager nsmgr;

		nsmgr = new XmlNamespaceManager(doc.NameTable);
		nsmgr.AddNamespace("defaults", "D5Terminology");

		string parse;
		parse = string.Format("/database/defaults:Info[@Language=Number('{0}')]", language);
		foreach (XmlNode info in doc.SelectNodes(parse, nsmgr))
		{
			int key;
			string value;

			key = int.Parse(info.Attributes.GetNamedItem("TextID").Value);
			value = info.InnerText;

			lut.Add(key, value);
		} // foreach (XmlNode info in docs

		return lut;
	} // GetTerminologyInfo

	// Cached terminology.
	private static IDictionary<int, string> lut = null;
	/// <summary>
	/// Maps a text id to localized text through the static lookup, which is loaded on first use for
	/// language "3" and never reloaded. An id absent from the lookup comes back as its decimal
	/// digits, so 42 gives "42". A found entry is used as a resource key, not shown directly.
	/// </summary>
	private static string TranslateTextID(int textID)
	{
		if (lut == null)
		{
			lut = GetTerminologyInfo("3");
		}

		string textIDKey = null;
		if (!lut.TryGetValue(textID, out textIDKey))
		{
			return textID.ToString();
		}

		return CultureResources.GetString(textIDKey);
	}

	/// <summary>
	/// Keeps any exception thrown by the host callback from reaching the caller and logs it
	/// instead. This matters because UpdateDeviceStateLocal runs it on FireAndForget workers.
	/// </summary>
	private void NotifyPanelState(int deviceIdentifier, bool enabled)
	{
		try
		{
			if (panelStateChanged != null)
			{
				this.panelStateChanged(deviceIdentifier, enabled);
			}
		}
		catch (Exception exception)
		{
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("{0} {1} {2}", deviceIdentifier, enabled, exception));
			}
			this.Log.Log(UdLogSeverity.Info, 0x00ac0300, exception.Message);
		}
	}

	/// <summary>
	/// Without discovery data the device counts as Disconnected whatever state is asked for; for
	/// example, Upload asking for Connected before any panel has answered yields Disconnected.
	/// </summary>
	private void UpdateDeviceStateLocal(UdDeviceState state)
	{
		if (panelConnection.Info == null)
		{
			state = UdDeviceState.Disconnected;
		}
		// The connection-state event is raised even when the state is unchanged, so listeners get
		// a refresh on every call. Only a real change goes on to re-evaluate panel commands.
		if (deviceState == state)
		{
			RaiseConnectionStateChanged(GetDeviceIdentifier(), state);
			return;
		}

		this.deviceState = state;
		RaiseConnectionStateChanged(GetDeviceIdentifier(), state);

		// Panel commands are reloaded on each change. Each one whose enabled flag flips is
		// recorded at once and announced on a worker. k and v are declared inside the loop, so
		// each queued lambda keeps its own pair.
		foreach (var panel in PanelCommands.Load(ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>(this.GetContext()), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext()), this.FailureLog))
		{
			bool v = panel.IsEnabled(state);
			int k = panel.Identifier;
			if (panelStates[k] != v)
			{
				panelStates[k] = v;
				Utilities.FireAndForget(this.FailureLog, "IUdDeviceEvents.NotifyConnectionState", callbackState => NotifyPanelState(k, v), null);
			}
		}
	}

	/// <summary>
	/// Replaces the host's child only when control is not already shown. The removed control is
	/// cleared from the container but not disposed, so the cached log or configuration control can
	/// be shown again later.
	/// </summary>
	private void SetDeviceDisplay(Control control)
	{
		if (!hostControl.Controls.Contains(control))
		{
			hostControl.Controls.Clear();
			hostControl.Controls.Add(control);
		}
	}

	/// <summary>
	/// Asks the plugin control to build its content for this device and makes the returned inner
	/// control fill its parent; placing the outer control is left to SetDeviceDisplay.
	/// </summary>
	private void PresentPluginControlHelper(IPluginControl control)
	{
		Control innerControl = control.Show(this.GetDeviceIdentifier(), null);
		innerControl.Dock = DockStyle.Fill;
	}

	/// <summary>
	/// Builds the configuration control and its presenter only when none exists, then shows it.
	/// Append forces a rebuild by hiding the old control first.
	/// </summary>
	private void DisplayConfigControlHelper()
	{
		if (configurationControl == null)
		{
			configurationControl = new ZalvaRel.Configuration.ConfigurationControl(ServiceProviderExtensions.Resolve<IUdDeviceExists>(this.GetContext()), ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>(this.GetContext()).IsMultiuser, readOnly, CultureResources.GetString("HM_HDP_Systems_HardwareDevices_PanelInterface_DirectConnection_Handling_InterfaceSoftware"), selectedTreeNode, tabCaptions, tabDescriptions);
			// Assigns the handler list as it stands now; handlers subscribed to
			// OnConfigurationChanged later reach this control only after it is rebuilt.
			configurationControl.OnConfigChanged = configurationChanged;
			if (configPresenter != null)
			{
				configPresenter.Dispose();
			}
			configPresenter = new ConfigPresenter(this.GetContext(), configurationControl, new ConfigServiceExtra(this.GetContext()), readOnly, changedRecords);
			PresentPluginControlHelper(configurationControl);
		}
		SetDeviceDisplay(configurationControl);
	}

	/// <summary>
	/// Saves the tree selection and disposes the configuration control without touching
	/// configPresenter, which is disposed when the next control is built.
	/// </summary>
	private void HideConfigurationControlHelper()
	{
		// Taking the control out of the field before disposing means a second call finds null and
		// disposes nothing.
		var configControl = Interlocked.Exchange(ref configurationControl, null);
		if (configControl != null)
		{
			selectedTreeNode = configControl.SelectedTreeNode;
			((Component)configControl).Dispose();
		}
	}

	/// <summary>
	/// The log control is built once and kept, but its content is refreshed each time it is
	/// displayed.
	/// </summary>
	private void DisplayLogControlHelper()
	{
		if (logControl == null)
		{
			PresentPluginControlHelper(logControl = new LogControl(ServiceProviderExtensions.Resolve<IUdFailureLog>(this.GetContext()), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext())));
		}
		logControl.RefreshLog();
		SetDeviceDisplay(logControl);
	}

	/// <summary>
	/// Runs one panel operation on a fresh database connection, with this object as the progress
	/// indicator when none is given. On success it logs and records device activity. On failure,
	/// Warn and Rollback commit any pending restore point. The finally block disposes a restore
	/// point still pending, which is one left by a successful run, returns the state to Connected
	/// and finishes the progress that the entry points started.
	/// </summary>
	private void ExecuteInProcessHelper(Action<IDbConnection, IUdProgressIndicator> command, string getActionName, IUdProgressIndicator progressIndicator)
	{
		IDbConnection connection = null;
		try
		{
			connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext()).CreateConnection();
			if (progressIndicator == null)
			{
				command(connection, this);
			}
			else
			{
				command(connection, progressIndicator);
			}
			this.Log.Log(UdLogSeverity.Info, 0x00b42101, getActionName);
			ServiceProviderExtensions.Resolve<IUdContextActivity>(GetContext()).LockedDeviceActivity(panelConnection.Info.CustomIdentifier, ActivityType.DevicePermit);
		}
		catch (Exception exception)
		{
			((IUdProgressIndicator)this).Warn(ResourceStrings.GetResourceText79(), exception);
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("{0} {1} {2} {3}", command.Method.Name, getActionName, progressIndicator, exception));
			}
			this.Log.Log(UdLogSeverity.Error, 0x00ab0400, exception.Message);
			Rollback();
		}
		finally
		{
			if (connection != null)
			{
				connection.Dispose();
			}
			IUdTransaction transaction = Interlocked.Exchange(ref pendingRestorePoint, null);
			if (transaction != null)
			{
				transaction.Dispose();
			}
			UpdateDeviceStateLocal(UdDeviceState.Connected);
			((IUdProgressIndicator)this).Finish();
		}
	}

	/// <summary>
	/// Returns the appSettings value as an int, or defaultValue when the key is missing or not an
	/// integer; for example "abc" gives the default, while "0" gives 0.
	/// </summary>
	private static int NonZeroAppSettingHelper(string name, int defaultValue)
	{
		int value;
		if (!int.TryParse(ConfigurationManager.AppSettings[name], out value))
		{
			return defaultValue;
		}
		return value;
	}

	/// <summary>
	/// Ends an accept attempt by settling the device state and pulsing the monitor that
	/// ConnectionStateChanged waits on. A null state skips the pulse.
	/// </summary>
	private void Upload(object state)
	{
		UpdateDeviceStateLocal(UdDeviceState.Connected);
		if (state != null)
		{
			// Monitor.Pulse must be called by the lock's owner; the lock can be taken only once
			// the waiting thread is inside Monitor.Wait, so the pulse cannot come too early.
			lock (state)
			{
				Monitor.Pulse(state);
			}
		}
	}

	/// <summary>
	/// Starts accepting the panel's connection in the background. A missing or Virtual connection,
	/// and any mode other than RS232, go straight to Upload, so the thread waiting in
	/// ConnectionStateChanged is released at once.
	/// </summary>
	private void Download(object state)
	{
		IUdConnection udConnection;
		ServiceProviderExtensions.TryResolve(GetContext(), out udConnection);
		if (udConnection == null || udConnection.Mode == UdConnectionMode.Virtual)
		{
			Upload(state);
			return;
		}

		var mode = udConnection.Mode;
		if (mode != UdConnectionMode.RS232)
		{
			Log.Log(UdLogSeverity.Error, 0x00e31900, ResourceStrings.GetResourceText44());
			Upload(state);
			return;
		}
		// Fast mode needs both a reliable link and a speed of at most 115200; for example, a
		// reliable 57600 link is fast, while an unreliable 115200 link is not.
		bool fast = udConnection.Speed <= 115200 && udConnection.IsReliable;
		// Reliable links read the Direct settings and other links the Serial settings. Both
		// timeouts default to 20000; repetitions default to 0 on reliable links and 3 on others.
		int timeout = udConnection.IsReliable ? NonZeroAppSettingHelper("DirectAcceptConnectionTimeout", 20000) : NonZeroAppSettingHelper("SerialAcceptConnectionTimeout", 20000);
		int repetitions = udConnection.IsReliable ? NonZeroAppSettingHelper("DirectAcceptConnectionRepetitions", 0) : NonZeroAppSettingHelper("SerialAcceptConnectionRepetitions", 3);

		try
		{
			panelConnection.BeginAcceptConnection(timeout, repetitions, fast, EndAcceptConnectionCompleted, EndAcceptConnection, state);
		}
		catch
		{
			// If starting the accept throws, no completion callback will run, so the waiter is
			// released here before the exception goes on.
			Upload(state);
			throw;
		}
	}

	/// <summary>
	/// Completion callback for BeginAcceptConnection. A wrong panel makes the framework connection
	/// disconnect, a timeout is logged as a warning, and any other failure is logged. In every case
	/// the finally block pulses the waiter, using the state object that BeginAcceptConnection
	/// received and returns as AsyncState.
	/// </summary>
	private void EndAcceptConnection(IAsyncResult result)
	{
		try
		{
			panelConnection.EndAcceptConnection(result);

			DeviceDiscoveryData info = panelConnection.Info;
			string text = string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetResourceText49(), info.Model, info.Version, info.Name);
			this.Log.Log(UdLogSeverity.Info, 0x00b52400, text);
			ServiceProviderExtensions.Resolve<IUdContextActivity>(GetContext()).LockedDeviceActivity(info.CustomIdentifier, ActivityType.DeviceAdded);
		}
		catch (IncorrectPanelException ipe)
		{
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("{0} {1}", result, ipe));
			}
			this.Log.Log(UdLogSeverity.Error, 0x00c12600, ipe.Message);
			ServiceProviderExtensions.Resolve<IUdConnection>(GetContext()).Disconnect();
		}
		catch (TimeoutException te)
		{
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("{0} {1}", result, te));
			}
			this.Log.Log(UdLogSeverity.Warning, 0x00ea2700, ResourceStrings.GetResourceText43());
		}
		catch (Exception e)
		{
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("{0} {1}", result, e));
			}
			this.Log.Log(UdLogSeverity.Warning, 0x00e31901, e.Message);
		}
		finally
		{
			this.Upload(result.AsyncState);
		}
	}

	/// <summary>
	/// Checks the discovered panel against this device's stored PanelConfigurations row. Model,
	/// serial-number and language mismatches are only logged as warnings, and a null stored serial,
	/// language or version skips that check. A stored version whose Database number is above the
	/// device's stops the connection by throwing IncorrectPanelException.
	/// </summary>
	private void EndAcceptConnectionCompleted(DeviceDiscoveryData info)
	{
		using (IDbConnection connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext()).CreateConnection())
		{
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT [DeviceModel], [ProductSerialNumber], [DeviceVersion], [Language] FROM [PanelConfigurations] WHERE [DeviceIdentifier] = ?";
				command.AddParameter("@p1", DbType.Int32).Value = this.GetDeviceIdentifier();
				using (IDataReader reader = command.ExecuteReader())
				{
					int deviceModelNameIndex, serialNumberIndex;
					int deviceVersionIndex, languageIndex;

					deviceModelNameIndex = reader.GetOrdinal("DeviceModel");
					serialNumberIndex = reader.GetOrdinal("ProductSerialNumber");
					deviceVersionIndex = reader.GetOrdinal("DeviceVersion");
					languageIndex = reader.GetOrdinal("Language");

					reader.Read();

					string msg;
					// Model names are compared ordinally and ignoring case, so "abc" and "ABC"
					// count as equal.
					if (!StringComparer.OrdinalIgnoreCase.Equals(reader.GetString(deviceModelNameIndex), info.Model))
					{
						msg = string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetResourceText116(), info.Model, reader.GetString(deviceModelNameIndex));
						this.Log.Log(UdLogSeverity.Warning, 0x01b40801, msg);
					}

					if (!reader.IsDBNull(serialNumberIndex))
					{
						if (!StringComparer.OrdinalIgnoreCase.Equals(reader.GetString(serialNumberIndex), info.SerialNumber))
						{
							msg = string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetResourceText117(), info.SerialNumber, reader.GetString(serialNumberIndex));
							this.Log.Log(UdLogSeverity.Warning, 0x01b40803, msg);
						}
					}

					if (!reader.IsDBNull(languageIndex))
					{
						if (reader.GetInt32(languageIndex) != info.Language)
						{
							// Both language numbers are shown through TranslateTextID, which falls
							// back to the number itself when the lookup lacks it.
							msg = string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetResourceText115(), TranslateTextID(info.Language), TranslateTextID(reader.GetInt32(languageIndex)));
							this.Log.Log(UdLogSeverity.Warning, 0x01b40803, msg);
						}
					}

					// VersionCompare receives the stored version first and the device's second;
					// for example, stored Database 7 against device 6 throws.
					if (!reader.IsDBNull(deviceVersionIndex))
					{
						string syncVersion = reader.GetString(deviceVersionIndex);
						IXRIREL.Utilities.PanelVersion panelVersion = new IXRIREL.Utilities.PanelVersion(syncVersion);
						if (!VersionCompare(panelVersion, info.PanelVersion))
						{
							throw new IncorrectPanelException(CultureResources.Format("Error_IncorrectSystem", info.Version, syncVersion));
						}
					}
				}
			}
			connection.Close();
		}
	}

	/// <summary>
	/// Builds a short-lived presenter over a new configuration control that is never shown, only to
	/// run the configuration check. A null message means it passed; any other message is logged and
	/// blocks the write operation that called this.
	/// </summary>
	private bool CompareLicense()
	{
		var controlPresenter = new ConfigPresenter(this.GetContext(), new ZalvaRel.Configuration.ConfigurationControl(ServiceProviderExtensions.Resolve<IUdDeviceExists>(this.GetContext()), ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>(this.GetContext()).IsMultiuser), new ConfigServiceExtra(this.GetContext()), readOnly, changedRecords);
		controlPresenter.ConfigService.Initialize();
		string message = controlPresenter.ConfigService.VerifyConfiguration();
		if (message == null)
		{
			return true;
		}
		this.Log.Log(UdLogSeverity.Error, 0x02b62400, message);
		return false;
	}

	/// <summary>
	/// Takes the pending restore point atomically, so the finally block of ExecuteInProcessHelper
	/// cannot also dispose it, and commits it. A failure while committing is logged rather than
	/// thrown, because this runs from catch blocks and from Warn.
	/// </summary>
	private void Rollback()
	{
		try
		{
			IUdTransaction transaction = Interlocked.Exchange(ref pendingRestorePoint, null);
			if (transaction != null)
			{
				transaction.Commit();
			}
		}
		catch (Exception exception)
		{
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("{0}", exception));
			}
			this.Log.Log(UdLogSeverity.Error, 0x00b62700, exception.Message);
		}
	}

	/// <summary>
	/// Returns the command only when it exists and is enabled in the current deviceState; null
	/// covers both cases, and the callers log one warning for either.
	/// </summary>
	private PanelCommands GetIUdPanelConfiguration(int commandIdentifier)
	{
		PanelCommands configuration = PanelCommands.Load(ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>(this.GetContext()), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext()), this.FailureLog, commandIdentifier);
		if (configuration == null)
		{
			return null;
		}
		if (!configuration.IsEnabled(deviceState))
		{
			return null;
		}
		return configuration;
	}

	/// <summary>
	/// Logs the command's activity description when it has one, runs the command with this object
	/// as its host and reports the outcome through Successful. A thrown exception is logged and
	/// counts as failure.
	/// </summary>
	private bool ExecuteCommandHelper(PanelCommands configuration, object[] parameters)
	{
		String name = configuration.DescriptionForLogActivities();
		if (name != null)
		{
			this.Log.Log(UdLogSeverity.Info, 0x00b40500, name);
		}
		try
		{
			configuration.Execute(this, parameters);
			return configuration.Successful();
		}
		catch (Exception exception)
		{
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("{0} {1} {2}", configuration, parameters, exception));
			}
			this.Log.Log(UdLogSeverity.Error, 0x00bc0700, exception.Message);
		}
		return false;
	}

	/// <summary>
	/// A Connected device is first moved to Ready, since only Ready allows a session. Nothing
	/// happens when the panel is already active, so repeated calls do not start a second session.
	/// On failure StopCommandAndControl runs while the state is still Ready, and the state then
	/// drops to Connected.
	/// </summary>
	void IUdCommandAndControl.StartCommandAndControl()
	{
		if (deviceState == UdDeviceState.Connected)
		{
			UpdateDeviceStateLocal(UdDeviceState.Ready);
		}
		if (deviceState == UdDeviceState.Ready)
		{
			try
			{
				if (!((IActiveSystemControl)panelConnection).IsActive)
				{
					Log.Log(UdLogSeverity.Info, 0x00c10d00, ResourceStrings.GetResourceText108());
					// The controller must exist before the panel session starts, because the panel
					// is handed it; the controller itself is started last.
					CreateCommandControl();
					((IActiveSystemControl)panelConnection).StartCommandAndControl(commandController);
					((ICommandController)commandController).Start();
				}
			}
			catch (Exception exception)
			{
				((IUdCommandAndControl)this).StopCommandAndControl();
				this.UpdateDeviceStateLocal(UdDeviceState.Connected);
				if (FailureLog.LogOn)
				{
					this.FailureLog.Write(string.Format("IUdCommandAndControl.StartCommandAndControl {0}", exception));
				}
				this.Log.Log(UdLogSeverity.Error, 0x00b33100, exception.Message);
			}
		}
	}

	/// <summary>
	/// Reuses an existing controller but rewires every callback on each call, which restores the
	/// ones that PerformCommandReport clears for maintenance reports.
	/// </summary>
	private void CreateCommandControl()
	{
		if (commandController == null)
		{
			commandController = new CommandControlController(this.FailureLog, panelConnection, GetDeviceIdentifier(), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext()));
		}
		// The callbacks are assigned from the event fields as they stand now, so handlers
		// subscribed later reach the controller only at the next call.
		commandController.UpdateFlagsCallback = this.deviceFlagsChanged;
		commandController.UpdateTimeCallback = this.deviceTimeChanged;
		commandController.UpdateLiveLogCallback = this.deviceLiveLogChanged;
		commandController.DeviceLogCallback = this.LogCommandAndControl;
		commandController.DeviceControlProgressChangedCallback = this.deviceControlProgressChanged;
		commandController.DeviceReportCallback = this.fileReceived;
		commandController.DeviceControlViewActionCallback = this.deviceControlViewChanged;
	}

	void IUdCommandAndControl.StopCommandAndControl()
	{
		// Acts only in Ready, so the calls that the entry points make before their own work do
		// nothing when no session runs.
		if (deviceState == UdDeviceState.Ready)
		{
			Log.Log(UdLogSeverity.Info, 0x00b40501, ResourceStrings.GetResourceText109());
			((IActiveSystemControl)panelConnection).StopCommandAndControl();
			// A start that failed building the controller stops here with none.
			if (commandController != null)
			{
				((ICommandController)commandController).Stop();
			}
			UpdateDeviceStateLocal(UdDeviceState.Connected);
			// The controller is dropped after the state change, and the next session builds a new
			// one.
			commandController = null;
		}
	}

	/// <summary>
	/// Unlike StartCommandAndControl, this tests neither deviceState nor whether the panel is
	/// active. It only makes sure a controller exists, then reconnects it with the code and starts
	/// it.
	/// </summary>
	void IUdCommandAndControl.ReconnectCommandAndControl(string code)
	{
		Log.Log(UdLogSeverity.Info, 0x00c10d00, ResourceStrings.GetResourceText108());
		if (commandController == null)
		{
			CreateCommandControl();
		}
		((ICommandController)commandController).Reconnect(code);
		((ICommandController)commandController).Start();
	}

	/// <summary>
	/// Requests reach the controller only during an active session with a controller; otherwise
	/// they are dropped without error.
	/// </summary>
	void IUdCommandAndControl.RequestDeviceFlags(int systemType)
	{
		if (((IActiveSystemControl)panelConnection).IsActive && commandController != null)
		{
			commandController.RequestDeviceFlags((ATSDevices)systemType);
		}
	}

	/// <summary>
	/// systemType and addCodeIdentifier are cast to the controller's enums as given, and the panel
	/// connection is passed along as the control target.
	/// </summary>
	void IUdCommandAndControl.PerformOperation(int systemType, int action, int[] identifiers, int addCodeIdentifier, object[] parameters)
	{
		IActiveSystemControl panel = this.panelConnection;
		if (panel.IsActive && commandController != null)
		{
			commandController.PerformOperation((ATSDevices)systemType, action, identifiers, panel, (ServiceActions)addCodeIdentifier, parameters);
		}
	}

	void IUdCommandAndControl.LogCommandAndControl(UdLogSeverity severity, int code, string message)
	{
		this.Log.Log(severity, code, message);
	}

	private void LogCommandAndControl(object sender, EventUdDeviceLog v)
	{
		((IUdCommandAndControl)this).LogCommandAndControl(v.Severity, v.Code, v.Message);
	}

	/// <summary>
	/// 0 is returned whenever no session is active or no controller exists.
	/// </summary>
	int IUdCommandAndControl.RequestResetCode()
	{
		if (!((IActiveSystemControl)panelConnection).IsActive || commandController == null)
		{
			return 0;
		}
		return this.commandController.GetResetCode();
	}

	/// <summary>
	/// Status and diagnostics reports are only requested from a running session, with their content
	/// arriving later through the controller's callbacks; without a session they do nothing.
	/// TemplateUserInfo is built at once by CommandControlReporter and delivered through
	/// fileReceived, even when commandController is null. Every other type runs the self-contained
	/// maintenance session below.
	/// </summary>
	void IUdCommandAndControl.PerformCommandReport(DocumentType type, object[] data)
	{
		if (type == DocumentType.Status)
		{
			if (((IActiveSystemControl)panelConnection).IsActive && commandController != null)
			{
				this.commandController.RequestDeviceReport();
				return;
			}
		}
		else if (type == DocumentType.DiagnosticsData)
		{
			if (((IActiveSystemControl)panelConnection).IsActive && commandController != null)
			{
				this.commandController.RequestDiagnosticsDataReport();
				return;
			}
		}
		else if (type == DocumentType.TemplateUserInfo)
		{
			byte[] report = CommandControlReporter.GetReport(this.FailureLog, ServiceProviderExtensions.Resolve<IUdAccountCodeHelper>(this.GetContext()), panelConnection, GetDeviceIdentifier(), commandController, data, this, type, panelConnection.UserInfoName);
			NotifyDeviceReport(report, ContentType.MiscellaneousData, type);
			return;
		}
		else
		{
			// Runs its own session: progress, the Maintenance state, then a controller whose UI
			// callbacks are cleared so that only log messages leave it, then the report. The
			// finally block stops the panel session and the controller, finishes progress and
			// returns to Connected in every outcome, so any live session is ended and its
			// controller discarded.
			try
			{
				Log.Log(UdLogSeverity.Info, 0x00c10d00, ResourceStrings.GetResourceText108());
				((IUdProgressIndicator)this).Start(ResourceStrings.GetResourceText26(), 0);
				((IUdProgressIndicator)this).Progress(1, ResourceStrings.GetResourceText26());
				this.UpdateDeviceStateLocal(UdDeviceState.Maintenance);

				bool create = false;
				if (commandController == null)
				{
					CreateCommandControl();
					create = true;
				}
				// The log callback is kept while the rest are cleared, so a report run neither
				// updates the live view nor raises flag, time or report events.
				commandController.DeviceLogCallback = this.LogCommandAndControl;
				commandController.UpdateFlagsCallback = null;
				commandController.UpdateTimeCallback = null;
				commandController.UpdateLiveLogCallback = null;
				commandController.DeviceControlProgressChangedCallback = null;
				commandController.DeviceReportCallback = null;
				commandController.DeviceControlViewActionCallback = null;

				// The panel session is started when the controller is new or the panel is idle; an
				// already active session is reused as it is.
				if (create || !((IActiveSystemControl)panelConnection).IsActive)
				{
					((IActiveSystemControl)panelConnection).StartCommandAndControl(commandController);
					((ICommandController)commandController).Start();
				}
				byte[] report = CommandControlReporter.GetReport(this.FailureLog, ServiceProviderExtensions.Resolve<IUdAccountCodeHelper>(this.GetContext()), panelConnection, GetDeviceIdentifier(), commandController, data, this, type, panelConnection.UserInfoName);
				NotifyDeviceReport(report, ContentType.MiscellaneousData, type);
			}
			catch (Exception exception)
			{
				((IUdProgressIndicator)this).Warn(ResourceStrings.GetResourceText79(), exception);
				if (FailureLog.LogOn)
				{
					this.FailureLog.Write(string.Format("IUdCommandAndControl.PerformCommand {0} {1} {2}", type, data, exception));
				}
				this.Log.Log(UdLogSeverity.Error, 0x00b33100, exception.Message);
			}
			finally
			{
				((IActiveSystemControl)panelConnection).StopCommandAndControl();
				((ICommandController)commandController).Stop();
				((IUdProgressIndicator)this).Finish();
				this.UpdateDeviceStateLocal(UdDeviceState.Connected);
				this.commandController = null;
			}
		}
	}

	/// <summary>
	/// commandController is dereferenced directly. With no controller the call throws into the
	/// catch, which logs the error and reports it at 100% progress.
	/// </summary>
	void IUdCommandAndControl.PerformArmAll()
	{
		try
		{
			((IUdCommandAndControl)this).PerformOperation(1, 9, this.commandController.GetAllAreas(), 0, null);
		}
		catch (Exception exception)
		{
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("IUdCommandAndControl.PerformArmAll {0}", exception));
			}
			this.Log.Log(UdLogSeverity.Error, 0x00b33100, exception.Message);
			UpdateDeviceProgressState(GetDeviceIdentifier(), 100, exception.Message, UdLogSeverity.Error);
		}
	}

	void IUdCommandAndControl.PerformDisarmAll()
	{
		try
		{
			((IUdCommandAndControl)this).PerformOperation(1, 10, this.commandController.GetAllAreas(), 0, null);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Same request as PerformArmAll, but targets only the areas that the controller lists together
	/// with their zones.
	/// </summary>
	void IUdCommandAndControl.PerformArmWithZones()
	{
		try
		{
			((IUdCommandAndControl)this).PerformOperation(1, 9, this.commandController.GetAllAreasWithZones(), 0, null);
		}
		catch (Exception exception)
		{
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("IUdCommandAndControl.PerformArmWithZones {0}", exception));
			}
			this.Log.Log(UdLogSeverity.Error, 0x00b33100, exception.Message);
			UpdateDeviceProgressState(GetDeviceIdentifier(), 100, exception.Message, UdLogSeverity.Error);
		}
	}

	/// <summary>
	/// Redisplays the device's UI after ending any live session. During configuration or
	/// maintenance work the log is shown. Otherwise any existing configuration control is disposed
	/// and a fresh one is built, so it reflects current data.
	/// </summary>
	public void Append()
	{
		((IUdCommandAndControl)this).StopCommandAndControl();

		if (deviceState == UdDeviceState.ConfigurationActivity || deviceState == UdDeviceState.Maintenance)
		{
			DisplayLogControlHelper();
			return;
		}

		try
		{
			// A NotSupportedException from building clears the half-built control in the catch
			// below before the exception goes on.
			if (configurationControl != null)
			{
				HideConfigurationControlHelper();
			}
			DisplayConfigControlHelper();
		}
		catch (NotSupportedException)
		{
			HideConfigurationControlHelper();
			throw;
		}
	}

	/// <summary>
	/// Ends any live session and shows the log control.
	/// </summary>
	public void Insert()
	{
		((IUdCommandAndControl)this).StopCommandAndControl();
		if (deviceState == UdDeviceState.Communication)
		{
			DisplayLogControlHelper();
			return;
		}

		try
		{
			DisplayLogControlHelper();
		}
		catch (NotSupportedException)
		{
			HideConfigurationControlHelper();
			throw;
		}
	}

	/// <summary>
	/// Runs the synchronize report on the caller's thread rather than on a worker;
	/// AsyncSynchronizeReport does its own state and progress handling.
	/// </summary>
	void ILogSink.Remove()
	{
		try
		{
			AsyncSynchronizeReport(null);
		}
		catch (Exception exception)
		{
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("DeviceSupport.Upload {0}", exception));
			}
			this.Log.Log(UdLogSeverity.Error, 0x00b33100, exception.Message);
		}
	}

	/// <summary>
	/// The worker pattern: stop any session, require Connected, start progress, and set
	/// ConfigurationActivity before queuing, so any later entry point fails its Connected check
	/// until ExecuteInProcessHelper restores Connected.
	/// </summary>
	void ILogSink.Send()
	{
		((IUdCommandAndControl)this).StopCommandAndControl();
		if (deviceState == UdDeviceState.Connected)
		{
			((IUdProgressIndicator)this).Start(ResourceStrings.GetResourceText55(), 0);
			UpdateDeviceStateLocal(UdDeviceState.ConfigurationActivity);
			Utilities.FireAndForget(this.FailureLog, "ILogSink.Send", AsyncUpload, null);
		}
	}

	/// <summary>
	/// Writes to the panel only when CompareLicense passes; withUsers chooses between Download and
	/// DownloadWithoutUsers.
	/// </summary>
	void ILogSink.Append(bool withUsers)
	{
		((IUdCommandAndControl)this).StopCommandAndControl();
		if (deviceState == UdDeviceState.Connected)
		{
			if (!CompareLicense())
			{
				return;
			}
			((IUdProgressIndicator)this).Start(ResourceStrings.GetResourceText47(), 0);
			UpdateDeviceStateLocal(UdDeviceState.ConfigurationActivity);
			// The operation is chosen before queuing, so the worker captures a fixed delegate and
			// does not read withUsers again.
			Action<IDbConnection, IUdProgressIndicator> operation = withUsers ? new Action<IDbConnection, IUdProgressIndicator>(panelConnection.Download) : new Action<IDbConnection, IUdProgressIndicator>(panelConnection.DownloadWithoutUsers);
			Utilities.FireAndForget(this.FailureLog, "ILogSink.Append", state => ExecuteInProcessHelper(operation, ResourceStrings.GetResourceText47(), null), null);
		}
	}

	/// <summary>
	/// Synchronizes from the panel's side after the same license check;
	/// AsyncSynchronizationPanelMaster routes it through ExecuteInProcessHelper.
	/// </summary>
	void ILogSink.Update()
	{
		((IUdCommandAndControl)this).StopCommandAndControl();
		if (deviceState == UdDeviceState.Connected)
		{
			if (!CompareLicense())
			{
				return;
			}
			((IUdProgressIndicator)this).Start(ResourceStrings.GetResourceText53(), 0);
			UpdateDeviceStateLocal(UdDeviceState.ConfigurationActivity);
			Utilities.FireAndForget(this.FailureLog, "ILogSink.Update", AsyncSynchronizationPanelMaster, null);
		}
	}

	/// <summary>
	/// Same shape as the withUsers Append above, choosing between the two SynchronizationDLMaster
	/// variants.
	/// </summary>
	void ILogSink.Insert(bool withUsers)
	{
		((IUdCommandAndControl)this).StopCommandAndControl();
		if (deviceState == UdDeviceState.Connected)
		{
			if (!CompareLicense())
			{
				return;
			}
			((IUdProgressIndicator)this).Start(ResourceStrings.GetResourceText52(), 0);
			UpdateDeviceStateLocal(UdDeviceState.ConfigurationActivity);
			Action<IDbConnection, IUdProgressIndicator> operation = withUsers ? new Action<IDbConnection, IUdProgressIndicator>(panelConnection.SynchronizationDLMaster) : new Action<IDbConnection, IUdProgressIndicator>(panelConnection.SynchronizationDLMasterWithoutUsers);
			Utilities.FireAndForget(this.FailureLog, "ILogSink.Insert", state => ExecuteInProcessHelper(operation, ResourceStrings.GetResourceText52(), null), null);
		}
	}

	/// <summary>
	/// Runs without a license check, uses the Communication state instead of ConfigurationActivity
	/// and passes 1 as the progress command identifier.
	/// </summary>
	void ILogSink.Submit()
	{
		((IUdCommandAndControl)this).StopCommandAndControl();
		if (deviceState == UdDeviceState.Connected)
		{
			((IUdProgressIndicator)this).Start(ResourceStrings.GetResourceText56(), 1);
			UpdateDeviceStateLocal(UdDeviceState.Communication);
			Utilities.FireAndForget(this.FailureLog, "ILogSink.Submit", AsyncDownloadPanelDataWithoutUserAccounts, null);
		}
	}

	/// <summary>
	/// A null from the key editor means no keys were given, and the UI is simply redisplayed. Only
	/// a device that is still Connected after stopping the session goes on; otherwise the UI is
	/// redisplayed as well.
	/// </summary>
	void ILogSink.Reset()
	{
		string[] keys = MasterEncryptionKeyEditor.Edit(ServiceProviderExtensions.Resolve<IUdContextInfo>(this.GetContext()).GetDeviceDescription(false), ServiceProviderExtensions.Resolve<IUdConnection>(this.GetContext()).Parameters);
		if (keys == null)
		{
			Append();
			return;
		}
		((IUdCommandAndControl)this).StopCommandAndControl();
		if (deviceState != UdDeviceState.Connected)
		{
			Append();
			return;
		}
		// The keys are captured by the lambda, so the worker uses exactly what the editor
		// returned.
		WaitCallback callback = state => ApplyMasterKeys(keys);
		((IUdProgressIndicator)this).Start(ResourceStrings.GetResourceText69(), 0);
		UpdateDeviceStateLocal(UdDeviceState.ConfigurationActivity);
		Utilities.FireAndForget(this.FailureLog, "ILogSink.Reset", callback, null);
	}

	/// <summary>
	/// Starts progress and moves to ConfigurationActivity without stopping a session or testing the
	/// current state first.
	/// </summary>
	void ILogSink.Append(string customIdentifier)
	{
		WaitCallback callback = state => ApplyCustomIdentifier(customIdentifier);
		((IUdProgressIndicator)this).Start(ResourceStrings.GetResourceText69(), 0);
		UpdateDeviceStateLocal(UdDeviceState.ConfigurationActivity);
		Utilities.FireAndForget(this.FailureLog, "ILogSink.AppendCustomIdentifier", callback, null);
	}

	/// <summary>
	/// Edits keys against the stored authorization connection string instead of the live
	/// connection's parameters. Nothing is sent to the panel: the result is only raised through
	/// connectionStringChanged for the host to store.
	/// </summary>
	void ILogSink.Flush()
	{
		string connectionString = ServiceProviderExtensions.Resolve<IUdAuthorizationParametersHelper>(this.GetContext()).Read(GetDeviceIdentifier()).ConnectionString;
		string[] keys = MasterEncryptionKeyEditor.Edit(ServiceProviderExtensions.Resolve<IUdContextInfo>(this.GetContext()).GetDeviceDescription(false), connectionString);
		if (keys == null)
		{
			Append();
			return;
		}
		ConfigurationParameters parameters = new ConfigurationParameters(connectionString);
		parameters.ConnectionLine2(keys[0]);
		parameters.ConnectionLine3(keys[1]);
		parameters.ConnectionLine4(keys[2]);
		parameters.DeviceIdentifier = GetDeviceIdentifier();
		UpdateDevicePropertySet(ConfigurationParameter.Connection, parameters);
	}

	/// <summary>
	/// The save dialog comes first and a cancel redisplays the UI. Otherwise the report is built on
	/// a worker, written to the chosen path and opened.
	/// </summary>
	void ILogSink.Start2()
	{
		string reportPath = AppendCode(ResourceStrings.GetResourceText90(), ResourceStrings.GetResourceText82(), ".xml");
		if (reportPath == null)
		{
			Append();
			return;
		}
		((IUdCommandAndControl)this).StopCommandAndControl();
		if (deviceState != UdDeviceState.Connected)
		{
			Append();
			return;
		}
		WaitCallback callback = state => WriteAndOpenReport(reportPath);
		((IUdProgressIndicator)this).Start(ResourceStrings.GetResourceText51(), 0);
		UpdateDeviceStateLocal(UdDeviceState.ConfigurationActivity);
		Utilities.FireAndForget(this.FailureLog, "ILogSink.Start2", callback, null);
	}

	/// <summary>
	/// Like Start2, but no file is chosen: the compressed report goes to the host. When not
	/// Connected it simply returns.
	/// </summary>
	void ILogSink.Commit2()
	{
		((IUdCommandAndControl)this).StopCommandAndControl();
		if (deviceState != UdDeviceState.Connected)
		{
			return;
		}
		WaitCallback callback = AsyncSynchronizeReport;
		((IUdProgressIndicator)this).Start(ResourceStrings.GetResourceText51(), 0);
		UpdateDeviceStateLocal(UdDeviceState.ConfigurationActivity);
		Utilities.FireAndForget(this.FailureLog, "ILogSink.Commit2", callback, null);
	}

	/// <summary>
	/// Queues a History report; RunReportCommand handles its own state, progress and errors.
	/// </summary>
	void ILogSink.Append(object[] parameters)
	{
		WaitCallback callback = state => RunReportCommand(parameters);
		Utilities.FireAndForget(this.FailureLog, "IUdDeviceEvents.NotifyConnectionState", callback, null);
	}

	/// <summary>
	/// Delivers the TemplateUserInfo report on the calling thread through PerformCommandReport.
	/// </summary>
	void ILogSink.Print()
	{
		Log.Log(UdLogSeverity.Info, 0, ResourceStrings.GetResourceText60());
		((IUdCommandAndControl)this).PerformCommandReport(DocumentType.TemplateUserInfo, new object[0]);
	}

	/// <summary>
	/// The first parameter, if present, is a serialized login string. It is stored on the
	/// controller before the session starts, so GetPin can answer the panel with it. If the session
	/// does not become active, an error is reported at 100% and nothing is sent.
	/// </summary>
	void ILogSink.Insert(object[] parameters)
	{
		Log.Log(UdLogSeverity.Info, 0, ResourceStrings.GetResourceText64());
		string login = string.Empty;
		if (parameters != null && parameters.Length != 0)
		{
			login = (string)Utilities.ByteArrayToObject((byte[])parameters[0]);
		}
		CreateCommandControl();
		commandController.UserLogin = login;
		((IUdCommandAndControl)this).StartCommandAndControl();
		if (!((IActiveSystemControl)panelConnection).IsActive)
		{
			UpdateDeviceProgressState(GetDeviceIdentifier(), 100, ResourceStrings.GetResourceText39(), UdLogSeverity.Error);
			return;
		}
		((IUdCommandAndControl)this).PerformArmAll();
	}

	void ILogSink.Remove(object[] parameters)
	{
		Log.Log(UdLogSeverity.Info, 0, ResourceStrings.GetResourceText64());
		string login = string.Empty;
		if (parameters != null && parameters.Length != 0)
		{
			login = (string)Utilities.ByteArrayToObject((byte[])parameters[0]);
		}
		CreateCommandControl();
		commandController.UserLogin = login;
		((IUdCommandAndControl)this).StartCommandAndControl();
		if (!((IActiveSystemControl)panelConnection).IsActive)
		{
			UpdateDeviceProgressState(GetDeviceIdentifier(), 100, ResourceStrings.GetResourceText39(), UdLogSeverity.Error);
			return;
		}
		((IUdCommandAndControl)this).PerformArmWithZones();
	}

	void ILogSink.Send(object[] parameters)
	{
		Log.Log(UdLogSeverity.Info, 0, ResourceStrings.GetResourceText65());
		string login = string.Empty;
		if (parameters != null && parameters.Length != 0)
		{
			login = (string)Utilities.ByteArrayToObject((byte[])parameters[0]);
		}
		CreateCommandControl();
		commandController.UserLogin = login;
		((IUdCommandAndControl)this).StartCommandAndControl();
		if (!((IActiveSystemControl)panelConnection).IsActive)
		{
			UpdateDeviceProgressState(GetDeviceIdentifier(), 100, ResourceStrings.GetResourceText39(), UdLogSeverity.Error);
			return;
		}
		((IUdCommandAndControl)this).PerformDisarmAll();
	}

	/// <summary>
	/// Creates an automatic restore point for this device and commits it at once. A failure while
	/// preparing is logged and returns without finishing progress; later failures are logged by the
	/// outer catch.
	/// </summary>
	void ILogSink.Update(object[] parameters)
	{
		try
		{
			IUdTransaction restorePoint;
			try
			{
				restorePoint = ServiceProviderExtensions.Resolve<IUdAutomaticRestorePoint>(this.GetContext()).Prepare(GetDeviceIdentifier(), null);
			}
			catch (Exception exception)
			{
				if (FailureLog.LogOn)
				{
					this.FailureLog.Write(string.Format("{0} {1}", parameters, exception));
				}
				this.Log.Log(UdLogSeverity.Error, 0x00b70600, exception.Message);
				return;
			}
			// Commit runs before Finish, so progress completes only after the restore point is
			// stored.
			restorePoint.Commit();
			((IUdProgressIndicator)this).Finish();
		}
		catch (Exception exception)
		{
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("{0} {1}", parameters, exception));
			}
			this.Log.Log(UdLogSeverity.Error, 0x00b70600, exception.Message);
		}
	}

	/// <summary>
	/// Gets a comparison report from the restore-point helper and delivers it through fileReceived
	/// as RestorePointComparison; a failure is logged and progress is not finished.
	/// </summary>
	void ILogSink.Submit(object[] parameters)
	{
		try
		{
			byte[] report = ServiceProviderExtensions.Resolve<IUdComparisonReportHelper>(this.GetContext()).CompareOrDeleteRestorePoint(this.GetContext());
			NotifyDeviceReport(report, ContentType.MiscellaneousData, DocumentType.RestorePointComparison);
			((IUdProgressIndicator)this).Finish();
		}
		catch (Exception exception)
		{
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("{0} {1}", parameters, exception));
			}
			this.Log.Log(UdLogSeverity.Error, 0x00b70600, exception.Message);
		}
	}

	bool IUdDevice.ReadOnly
	{
		get { return readOnly; }
		set { readOnly = value; }
	}

	/// <summary>
	/// Null until a panel has been discovered; each read wraps the current discovery data in a new
	/// DeviceInfo.
	/// </summary>
	IUdDeviceInfo IUdDevice.Info
	{
		get
		{
			DeviceDiscoveryData info = panelConnection.Info;
			if (info == null)
			{
				return null;
			}
			return new DeviceInfo(info);
		}
	}

	UdDeviceState IUdDevice.DeviceState
	{
		get { return deviceState; }
	}

	/// <summary>
	/// No command needs prepared parameters here.
	/// </summary>
	object[] IUdDevice.PrepareCommandParams(int commandIdentifier)
	{
		return null;
	}

	/// <summary>
	/// Rebinds the panel to the framework's current channel, then blocks until the accept attempt
	/// ends. The bind sits in finally, so it runs even if dropping the old link throws.
	/// </summary>
	void IUdDevice.ConnectionStateChanged()
	{
		try
		{
			panelConnection.DropConnection();
		}
		finally
		{
			IUdConnection connection;
			if (ServiceProviderExtensions.TryResolve<IUdConnection>(this.GetContext(), out connection))
			{
				this.panelConnection.BindConnection((ICommunicationChannel)connection.Channel);
			}
		}

		object state = new object();
		// The caller holds the lock while queuing Download, so the worker's Upload cannot pulse
		// before Monitor.Wait has released the lock; in that order the pulse cannot be missed.
		lock (state)
		{
			Utilities.FireAndForget(this.FailureLog, "IUdDevice.DynamicResponse", Download, state);
			Monitor.Wait(state);
		}
	}

	/// <summary>
	/// Unlike ExecuteFullUpload and AdjustPanelCode, this skips the enabled check for the current
	/// state; an unknown identifier returns false.
	/// </summary>
	bool IUdDevice.ExecuteCommand(int commandIdentifier, object[] parameters)
	{
		PanelCommands configuration = PanelCommands.Load(ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>(this.GetContext()), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext()), this.FailureLog, commandIdentifier);
		if (configuration == null)
		{
			return false;
		}
		return ExecuteCommandHelper(configuration, parameters);
	}

	void IUdDevice.ExecuteFullUpload()
	{
		PanelCommands configuration = GetIUdPanelConfiguration(3);
		if (configuration == null)
		{
			Log.Log(UdLogSeverity.Warning, 0x00ac0301, ResourceStrings.GetResourceText113());
			return;
		}
		ExecuteCommandHelper(configuration, new object[] { });
	}

	/// <summary>
	/// Passes the effective connection parameters, serialized with ToString, as the command's only
	/// argument.
	/// </summary>
	void IUdDevice.AdjustPanelCode()
	{
		PanelCommands configuration = GetIUdPanelConfiguration(11);
		if (configuration == null)
		{
			Log.Log(UdLogSeverity.Warning, 0x00ac0301, ResourceStrings.GetResourceText113());
			return;
		}
		IUdConnection udConnection;

		ServiceProviderExtensions.TryResolve<IUdConnection>(this.GetContext(), out udConnection);
		var runtimeConfig = RuntimeConfig ?? new ConfigurationParameters(udConnection.Parameters);

		ExecuteCommandHelper(configuration, new object[] { runtimeConfig.ToString() });
	}

	/// <summary>
	/// Identifiers 4 and 6 come back unchanged only for users with ServiceLevelB1 permission;
	/// otherwise bit 0x10000 is set, so 4 becomes 65540 and 6 becomes 65542. All other identifiers
	/// pass through.
	/// </summary>
	int IUdDevice.AdjustCommandIdentifier(int commandIdentifier)
	{
		if (commandIdentifier == 4 || commandIdentifier == 6)
		{
			if (ServiceProviderExtensions.Resolve<IUdContextAuthorization>(this.GetContext()).IsAuthorized(UdPermissionType.ServiceLevelB1))
			{
				return commandIdentifier;
			}
			return commandIdentifier | 0x10000;
		}
		return commandIdentifier;
	}

	void IUdProcess.Cancel()
	{
		((IUdProgressIndicator)this).Cancel();
	}

	/// <summary>
	/// Only the panel connection is disposed here; the UI objects are released separately by
	/// DisposeControls.
	/// </summary>
	void IDisposable.Dispose()
	{
		((IDisposable)panelConnection).Dispose();
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Each interface event is backed by a private delegate field. The raise methods below copy the
	/// field to a local before testing it, so an unsubscribe on another thread between the test and
	/// the call cannot leave a null delegate to invoke.
	/// </summary>
	event EventHandler<EventUdConfigurationChanged> IUdDeviceEvents.OnConfigurationChanged { add { configurationChanged += value; } remove { configurationChanged -= value; } }
	event EventHandler<EventUdConnectionStateChangedParameters> IUdDeviceEvents.OnConnectionStateChanged { add { connectionStateChanged += value; } remove { connectionStateChanged -= value; } }
	event EventHandler<EventUdConfigurationParametersChangedParameters> IUdDeviceEvents.OnConnectionStringChanged { add { connectionStringChanged += value; } remove { connectionStringChanged -= value; } }
	event EventHandler<EventUdProgressParameters> IUdDeviceEvents.OnProgress { add { progressChanged += value; } remove { progressChanged -= value; } }
	event EventHandler<EventUdFileParameters> IUdDeviceEvents.OnFile { add { fileReceived += value; } remove { fileReceived -= value; } }
	event EventHandler<EventUdDeviceFlagsChangedParameters> IUdDeviceEvents.OnDeviceFlagsChanged { add { deviceFlagsChanged += value; } remove { deviceFlagsChanged -= value; } }
	event EventHandler<EventUdDeviceTimeChangedParameters> IUdDeviceEvents.OnDeviceTimeChanged { add { deviceTimeChanged += value; } remove { deviceTimeChanged -= value; } }
	/// <summary>
	/// A plain settable delegate rather than an event; a set replaces the whole value.
	/// </summary>
	RequestDeviceResetCodeDelegate IUdDeviceEvents.RequestResetCode { get { return requestResetCode; } set { requestResetCode = value; } }
	event EventHandler<EventUdDeviceAlarmsChangedParameters> IUdDeviceEvents.OnDeviceAlarmsChanged { add { deviceAlarmsChanged += value; } remove { deviceAlarmsChanged -= value; } }
	event EventHandler<EventUdDeviceLiveLogChangedParameters> IUdDeviceEvents.OnDeviceLiveLogChanged { add { deviceLiveLogChanged += value; } remove { deviceLiveLogChanged -= value; } }
	event EventHandler<EventUdDeviceFlagsChangedParameters> IUdDeviceEvents.OnSelectedDeviceFlagsChanged { add { selectedDeviceFlagsChanged += value; } remove { selectedDeviceFlagsChanged -= value; } }
	event EventHandler<EventUdDevicePerformOperationParameters> IUdDeviceEvents.OnDevicePerformOperation { add { devicePerformOperation += value; } remove { devicePerformOperation -= value; } }
	event EventHandler<EventUdReconnectCommandParameters> IUdDeviceEvents.OnDeviceReconnectControl { add { deviceReconnectControl += value; } remove { deviceReconnectControl -= value; } }
	event EventHandler<EventUdDeviceControlProgressChangedParameters> IUdDeviceEvents.OnDeviceControlProgressChanged { add { deviceControlProgressChanged += value; } remove { deviceControlProgressChanged -= value; } }
	event EventHandler<EventUdDeviceControlViewChangedParameters> IUdDeviceEvents.OnDeviceControlViewChanged { add { deviceControlViewChanged += value; } remove { deviceControlViewChanged -= value; } }
	event EventHandler<EventUdDeviceReportParameters> IUdDeviceEvents.OnDevicePerformReport { add { devicePerformReport += value; } remove { devicePerformReport -= value; } }
	event EventHandler<EventUdExecuteCommand> IUdDeviceEvents.OnExecuteCommand { add { executeCommand += value; } remove { executeCommand -= value; } }

	private EventHandler<EventUdProgressParameters> progressChanged = null;
	private EventHandler<EventUdConnectionStateChangedParameters> connectionStateChanged = null;
	private EventHandler<EventUdConfigurationParametersChangedParameters> connectionStringChanged = null;
	private EventHandler<EventUdFileParameters> fileReceived = null;
	private EventHandler<EventUdDeviceFlagsChangedParameters> deviceFlagsChanged = null;
	private EventHandler<EventUdDeviceTimeChangedParameters> deviceTimeChanged = null;
	private EventHandler<EventUdDeviceAlarmsChangedParameters> deviceAlarmsChanged = null;
	private EventHandler<EventUdDevicePerformOperationParameters> devicePerformOperation = null;
	private EventHandler<EventUdDeviceLiveLogChangedParameters> deviceLiveLogChanged = null;
	private EventHandler<EventUdDeviceFlagsChangedParameters> selectedDeviceFlagsChanged = null;
	private EventHandler<EventUdReconnectCommandParameters> deviceReconnectControl = null;
	private EventHandler<EventUdDeviceControlProgressChangedParameters> deviceControlProgressChanged = null;
	private EventHandler<EventUdDeviceControlViewChangedParameters> deviceControlViewChanged = null;
	private EventHandler<EventUdDeviceReportParameters> devicePerformReport = null;
	private EventHandler<EventUdExecuteCommand> executeCommand = null;
	private EventHandler<EventUdConfigurationChanged> configurationChanged = null;

	private RequestDeviceResetCodeDelegate requestResetCode;

	/// <summary>
	/// Raised with a null sender; listeners tell devices apart by the identifier in the parameters.
	/// </summary>
	public void RaiseConnectionStateChanged(int deviceIdentifier, UdDeviceState state)
	{
		var h = connectionStateChanged;
		if (h != null)
		{
			var e = new EventUdConnectionStateChangedParameters(deviceIdentifier, state);
			h(null, e);
		}
	}

	/// <summary>
	/// Re-raises the current state unchanged, for example so a new listener can catch up.
	/// </summary>
	public void NotifyDeviceState()
	{
		RaiseConnectionStateChanged(GetDeviceIdentifier(), deviceState);
	}

	/// <summary>
	/// Wraps report bytes in file parameters with 0 as the first argument and this device's
	/// identifier.
	/// </summary>
	private void NotifyDeviceReport(byte[] data, ContentType type, DocumentType format)
	{
		var h = this.fileReceived;
		if (h != null)
		{
			EventUdFileParameters efp = new EventUdFileParameters(0, GetDeviceIdentifier(), data, type, format);
			h(null, efp);
		}
	}

	/// <summary>
	/// Forwards the progress snapshot only when the message or the percent differs from the last
	/// one sent, or when the state is Completed; for example, Progress(50, "x") twice sends once,
	/// while Finish always sends. The last values are updated only when an event is raised, so with
	/// no subscriber nothing is recorded.
	/// </summary>
	private void UpdateDeviceProgressStateHelper()
	{
		var h = this.progressChanged;
		if (h != null)
		{
			IUdProgressData data = this;
			if (lastProgressMessage != data.Message || data.Progress != lastProgress || data.State == ProgressState.Completed)
			{
				var e = new EventUdProgressParameters(data.Active, data.Name, data.Message, data.Progress, data.DeviceIdentifier, data.ErrorState, data.CompleteCommandIdentifier, data.Canceled);
				h(null, e);
				lastProgressMessage = data.Message;
				lastProgress = data.Progress;
			}
		}
	}

	private void UpdateDeviceProgressState(int commandIdentifier, int progress)
	{
		UpdateDeviceProgressState(commandIdentifier, progress, string.Empty, UdLogSeverity.Unknown);
	}

	private void UpdateDeviceProgressState(int commandIdentifier, int progress, string message)
	{
		UpdateDeviceProgressState(commandIdentifier, progress, message, UdLogSeverity.Unknown);
	}

	/// <summary>
	/// A separate channel from progressChanged: it reports command-and-control progress with a
	/// severity and is not deduplicated.
	/// </summary>
	private void UpdateDeviceProgressState(int commandIdentifier, int progress, string message, UdLogSeverity severity)
	{
		var h = this.deviceControlProgressChanged;
		if (h != null)
		{
			var e = new EventUdDeviceControlProgressChangedParameters(commandIdentifier, progress, message, severity);
			h(null, e);
		}
	}

	/// <summary>
	/// Raises the changed parameters for the host to persist; nothing is stored in this object.
	/// </summary>
	private void UpdateDevicePropertySet(ConfigurationParameter parameter, IUdConfigurationParameters param)
	{
		var h = this.connectionStringChanged;
		if (h != null)
		{
			h(null, new EventUdConfigurationParametersChangedParameters(parameter, param, 11));
		}
	}

	private void NotifyDeviceTreeChanged(string tableName, List<int> identifiers, int action, int totalChanges)
	{
		var h = configurationChanged;
		if (h != null)
		{
			var e = new EventUdConfigurationChanged(tableName, identifiers, action, totalChanges);
			h(null, e);
		}
	}

	private void ExecuteCommandNotification(int commandIdentifier, object[] parameters)
	{
		EventHandler<EventUdExecuteCommand> h = this.executeCommand;
		if (h != null)
		{
			EventUdExecuteCommand efp = new EventUdExecuteCommand(this.GetDeviceIdentifier(), commandIdentifier, parameters);
			h(null, efp);
		}
	}

	private void NotifyDeviceReport(DocumentType report, object[] parameters)
	{
		EventHandler<EventUdDeviceReportParameters> h = this.devicePerformReport;
		if (h != null)
		{
			EventUdDeviceReportParameters efp = new EventUdDeviceReportParameters(this.GetDeviceIdentifier(), report, ContentType.MiscellaneousData, parameters);
			h(null, efp);
		}
	}

	/// <summary>
	/// These relays forward events to this plugin's subscribers with the original sender replaced
	/// by null.
	/// </summary>
	public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters efcp)
	{
		var h = deviceFlagsChanged;
		if (h != null)
		{
			h(null, efcp);
		}
	}

	public void UpdateDeviceTime(object sender, EventUdDeviceTimeChangedParameters edcp)
	{
		var h = deviceTimeChanged;
		if (h != null)
		{
			h(null, edcp);
		}
	}

	public void UpdateDeviceAlarms(object sender, EventUdDeviceAlarmsChangedParameters efcp)
	{
		var h = deviceAlarmsChanged;
		if (h != null)
		{
			h(null, efcp);
		}
	}
	public void UpdateDeviceLiveLog(object sender, EventUdDeviceLiveLogChangedParameters efcp)
	{
		var h = deviceLiveLogChanged;
		if (h != null)
		{
			h(null, efcp);
		}
	}
	public void UpdateDeviceViewState(object sender, EventUdDeviceControlViewChangedParameters efcp)
	{
		var h = deviceControlViewChanged;
		if (h != null)
		{
			h(null, efcp);
		}
	}

	/// <summary>
	/// Serves one named property and returns null for any other. The event list is built only when
	/// the stored terminology version passes IsVersionAtLeast with 100.
	/// </summary>
	object IUdPluginDataAccess.this[string property]
	{
		get
		{
			List<CSReportingData> retList = new List<CSReportingData>();

			if (property == "GetFrequentlyUsedListForCSO")
			{
				String eventLogId = null;
				String eventLogType = null;
				String eventTime = null;
				String eventDate = null;
				String eventName = null;
				String areaName = null;
				using (IDbConnection connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext()).CreateConnection())
				{
					using (IDbCommand command = connection.CreateCommand())
					{
						command.CommandText = "SELECT [Terminology1] FROM [PanelConfigurations] WHERE [DeviceIdentifier] = @DeviceIdentifier";
						IDbDataParameter param2 = command.CreateParameter();
						param2.DbType = DbType.Int32;
						param2.ParameterName = "@DeviceIdentifier";
						param2.Value = this.GetDeviceIdentifier();
						command.Parameters.Add(param2);
						using (var reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								// Only the last row read is kept in areaName.
								areaName = reader.GetString(0);
							}
						}
						// With a missing or too-low version, the whole property returns null
						// rather than an empty list.
						if (!IsVersionAtLeast(100, areaName))
							return null;
					}

					using (IDbCommand command = connection.CreateCommand())
					{
						command.CommandText = "SELECT log.EventTime, log.EventDate, log.EventType, log.Log_ID FROM [ErrorLog] AS log WHERE log.EventSource = @DeviceIdentifier ORDER BY log.Log_ID DESC";
						IDbDataParameter param2 = command.CreateParameter();
						param2.DbType = DbType.Int32;
						param2.ParameterName = "@DeviceIdentifier";
						param2.Value = GetDeviceIdentifier();
						command.Parameters.Add(param2);
						using (IDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								try
								{
									eventTime = reader.GetString(0);
									eventDate = reader.GetString(1);
									eventLogType = reader.GetString(2);
									eventLogId = reader.GetString(3);
									// Each entry is named time.date.id, padded to 4, 4 and 6
									// digits; for example time "930", date "101" and id "42" give
									// "0930.0101.000042". Rows whose columns cannot be read as
									// strings are skipped.
									eventName = string.Format("{0}.{1}.{2}", eventTime.PadLeft(4, '0'), eventDate.PadLeft(4, '0'), eventLogId.PadLeft(6, '0'));
								}
								catch (Exception)
								{
									continue;
								}
								retList.Add(new CSReportingData(eventLogType, eventName));
							}
							// The list comes back newest first, following the descending Log_ID
							// order, and may be empty.
							return retList;
						}
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Reads the four characters after the last dot as an integer. For example "1.2.0150" gives
	/// 150, which passes 100, while "1.2.99" fails the Substring and returns false. A null version,
	/// one with no dot, or one whose only dot is the first character also gives false.
	/// </summary>
	private bool IsVersionAtLeast(int value, string version)
	{
		if (version != null)
		{
			int index = version.LastIndexOf('.');
			if (index > 0)
			{
				try
				{
					// Characters beyond the first four after the dot are ignored, so "1.2.01505"
					// still reads 150.
					version = version.Substring(index + 1, 4);
					if (Convert.ToInt32(version) >= value)
					{
						return true;
					}
				}
				catch (Exception)
				{
					return false;
				} // catch
			} // if (index
		} // if (version
		return false;
	}

	internal Control GetHostControl()
	{
		return hostControl;
	}

	/// <summary>
	/// Disposes the presenter and the configuration control if present; the log control and
	/// hostControl are left alone.
	/// </summary>
	internal void DisposeControls()
	{
		if (configPresenter != null)
		{
			configPresenter.Dispose();
		}
		if (configurationControl != null)
		{
			((Component)configurationControl).Dispose();
		}
	}

	/// <summary>
	/// Active and Canceled are derived from progressState rather than stored separately.
	/// </summary>
	bool IUdProgressData.Active
	{
		get { return progressState == ProgressState.Active; }
	}

	bool IUdProgressData.Canceled
	{
		get { return progressState == ProgressState.Canceled; }
	}

	int IUdProgressData.CompleteCommandIdentifier
	{
		get
		{
			return completeCommandIdentifier;
		}
		set
		{
			this.completeCommandIdentifier = value;
		}
	}

	int IUdProgressData.DeviceIdentifier
	{
		get { return GetDeviceIdentifier(); }
	}

	UdProgressError IUdProgressData.ErrorState
	{
		get
		{
			return errorState;
		}
		set
		{
			this.errorState = value;
		}
	}

	bool IUdProgressData.Exceptions
	{
		get
		{
			return exceptions;
		}
		set
		{
			this.exceptions = value;
		}
	}

	string IUdProgressData.Message
	{
		get
		{
			return progressMessage;
		}
		set
		{
			this.progressMessage = value;
		}
	}

	string IUdProgressData.Name
	{
		get
		{
			return progressName;
		}
		set
		{
			this.progressName = value;
		}
	}

	int IUdProgressData.Progress
	{
		get { return progressPercent; }
		set { progressPercent = value; }
	}

	ProgressState IUdProgressData.State
	{
		get
		{
			return progressState;
		}
		set
		{
			this.progressState = value;
		}
	}

	/// <summary>
	/// Resets every progress field without raising an event; Start calls it first, so no values
	/// carry over from the previous operation.
	/// </summary>
	private void OnFinishStart()
	{
		((IUdProgressData)this).State = ProgressState.Unknown;
		((IUdProgressData)this).Exceptions = false;
		((IUdProgressData)this).CompleteCommandIdentifier = 0;
		((IUdProgressData)this).ErrorState = UdProgressError.None;
		((IUdProgressData)this).Name = string.Empty;
		((IUdProgressData)this).Message = string.Empty;
		((IUdProgressData)this).Progress = 0;
	}

	IUdFailureLog IPanelConnectionEvents.FailureLog { get { return FailureLog; } }

	IValueTranslator IPanelConnectionEvents.ValueTranslator
	{
		get { return ServiceProviderExtensions.Resolve<IValueTranslator>(this.GetContext()); }
	}

	IUdPocketCipher IPanelConnectionEvents.PocketCipher
	{
		get { return ServiceProviderExtensions.Resolve<IUdPocketCipher>(this.GetContext()); }
	}

	byte[] IPanelConnectionEvents.GetMasterEncryptionKey(EncryptionMode mode)
	{
		ConfigurationParameters config = RuntimeConfig ?? new ConfigurationParameters(ServiceProviderExtensions.Resolve<IUdConnection>(this.GetContext()).Parameters);

		if (mode == EncryptionMode.L2)
		{
			return AdvancedControlPanel.MakeEncryptionKey((int)mode, new string[] { config.ConnectionLine2(), config.ConnectionLine3() });
		}

		return null;
	}

	string IPanelConnectionEvents.GetPin(Action<Exception> notify)
	{
		int pinLength;
		using (var connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext()).CreateConnection())
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = "SELECT [UserPin] FROM [PanelConfigurations] WHERE [DeviceIdentifier] = ?";
				command.AddParameter("@p1", DbType.Int32).Value = this.GetDeviceIdentifier();
				// A null column converts to 0, so any non-empty PIN then triggers the mismatch
				// notice.
				pinLength = Convert.ToInt32(command.ExecuteScalar());
			}
			connection.Close();
		}

		string pin = null;
		if (((IActiveSystemControl)panelConnection).IsActive && commandController != null)
		{
			pin = commandController.UserLogin;
		}

		if (string.IsNullOrEmpty(pin))
		{
			pin = (RuntimeConfig ?? new ConfigurationParameters(ServiceProviderExtensions.Resolve<IUdConnection>(this.GetContext()).Parameters)).ConnectionLine1();
		}

		// A null PIN counts as length 0, so a stored length of 0 accepts it silently.
		if (pinLength != (pin ?? string.Empty).Length)
		{
			notify(new Exception(ResourceStrings.GetResourceText118()));
		}

		return pin;
	}

	/// <summary>
	/// Compares the stored DeviceVersion with the version the panel reports. When the stored
	/// Database number is lower, for example stored 4 against panel 5, the host is warned, a
	/// restore point is committed at once and the device is upgraded. Otherwise a restore point is
	/// kept pending only when backup is true, for Rollback to commit or ExecuteInProcessHelper to
	/// dispose.
	/// </summary>
	void IPanelConnectionEvents.VerifyConfiguration(IDeviceDiscoveryData data, Action<Exception> notify, bool backup, bool always)
	{
		IXRIREL.Utilities.PanelVersion panelPlugin;
		using (var connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext()).CreateConnection())
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = "SELECT DeviceVersion FROM [PanelConfigurations] WHERE [DeviceIdentifier] = ?";
				command.AddParameter("@p1", DbType.Int32).Value = this.GetDeviceIdentifier();
				panelPlugin = new IXRIREL.Utilities.PanelVersion(command.ExecuteScalar().ToString());
			} // IDbCommand command
			connection.Close();
		} // IDbConnection connection
		IXRIREL.Utilities.PanelVersion panelDevice = new IXRIREL.Utilities.PanelVersion(data.Version);

		// The restore point is committed before UpgradeDevice, so it holds the data as it was
		// before the upgrade.
		if (panelPlugin.Database < panelDevice.Database)
		{
			string message = string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetResourceText119(), panelPlugin, panelDevice);
			notify(new WarningException(message));

			ServiceProviderExtensions.Resolve<IUdContextBackup>(this.GetContext()).RestorePoint(ResourceStrings.GetResourceText9()).Commit();

			new IXRIREL.PanelManager.PanelManager(this.GetContext()).UpgradeDevice(data);
		} // Plugin.Database < Msi.Database
		else
			if (backup == true)
			{
				pendingRestorePoint = ServiceProviderExtensions.Resolve<IUdContextBackup>(this.GetContext()).RestorePoint(ResourceStrings.GetResourceText9());
			} // if (backup
	}

	/// <summary>
	/// Logs the details, or a default text when they are null, then disconnects the framework
	/// connection.
	/// </summary>
	void IPanelConnectionEvents.CommunicationTimeout(string details)
	{
		this.Log.Log(UdLogSeverity.Error, 0x00c10900, details ?? ResourceStrings.GetResourceText86());
		ServiceProviderExtensions.Resolve<IUdConnection>(this.GetContext()).Disconnect();
	}

	int IPanelConnectionEvents.ReadConfigurationSetting(string name, int defaultValue)
	{
		return NonZeroAppSettingHelper(name, defaultValue);
	}
	void IPanelConnectionEvents.ChangeSystemIdentifier(DeviceDiscoveryData data)
	{
		IUdDeviceInfo info = new DeviceInfo(data);
		ServiceProviderExtensions.Resolve<IUdContextUpdate>(this.GetContext()).ChangeSystemIdentifier(info);
	}

	/// <summary>
	/// Only marks the state and publishes it; the running operation stops at its next Progress
	/// call, which throws OperationCanceledException.
	/// </summary>
	void IUdProgressIndicator.Cancel()
	{
		((IUdProgressData)this).State = ProgressState.Canceled;
		this.UpdateDeviceProgressStateHelper();
	}

	/// <summary>
	/// The Completed state makes the helper send this event even when the percent and message
	/// repeat.
	/// </summary>
	void IUdProgressIndicator.Finish()
	{
		((IUdProgressData)this).State = ProgressState.Completed;
		((IUdProgressData)this).Progress = 100;
		((IUdProgressData)this).Message = null;
		this.UpdateDeviceProgressStateHelper();
	}

	/// <summary>
	/// Line breaks become spaces so the message stays on one line; for example "a\r\nb" becomes "a
	/// b". Each call clears the error state.
	/// </summary>
	void IUdProgressIndicator.Progress(int percent, string message)
	{
		if (message != null)
		{
			message = message.Replace('\r', ' ').Replace('\n', ' ');
		}
		((IUdProgressData)this).Message = message;
		((IUdProgressData)this).Progress = percent;
		((IUdProgressData)this).ErrorState = UdProgressError.None;
		this.UpdateDeviceProgressStateHelper();

		// The cancel check comes after publishing, so the host sees the last progress before the
		// operation unwinds into its catch block.
		if (((IUdProgressData)this).Canceled)
		{
			throw new OperationCanceledException();
		}
	}

	/// <summary>
	/// Sets the state to Active without raising an event; the first Progress or Finish call
	/// publishes it.
	/// </summary>
	void IUdProgressIndicator.Start(string name, int commandIdentifier)
	{
		this.OnFinishStart();
		((IUdProgressData)this).Name = name;
		((IUdProgressData)this).CompleteCommandIdentifier = commandIdentifier;
		((IUdProgressData)this).State = ProgressState.Active;
	}

	/// <summary>
	/// SetExceptionMessage fills the message only while an operation is in progress, meaning the
	/// state is not Unknown. ErrorState ends as Warnings, or as Exceptions when prompt is empty.
	/// The method then publishes and calls Rollback, so every Warn commits a pending restore point.
	/// </summary>
	void IUdProgressIndicator.Warn(string prompt, Exception exception)
	{
		SetExceptionMessage(ResourceStrings.GetResourceText80(), exception);
		((IUdProgressData)this).ErrorState = UdProgressError.Warnings;
		if (string.IsNullOrEmpty(prompt))
		{
			((IUdProgressData)this).ErrorState = UdProgressError.Exceptions;
		}
		this.UpdateDeviceProgressStateHelper();
		this.Rollback();
	}

	/// <summary>
	/// Builds the title and exception message, then one line per Data entry; for example title T,
	/// message M and Data {Code: 5} give "T M", then a new line ", Code: 5". Outside an operation,
	/// meaning state Unknown, nothing is changed.
	/// </summary>
	internal void SetExceptionMessage(string title, Exception exception)
	{
		if (((IUdProgressData)this).State == ProgressState.Unknown)
		{
			return;
		}
		StringBuilder builder = new StringBuilder();
		builder.AppendFormat("{0} {1}", title, exception.Message);
		foreach (System.Collections.DictionaryEntry d in exception.Data)
		{
			builder.AppendLine().AppendFormat(", {0}: {1}", d.Key, d.Value);
		}
		((IUdProgressData)this).Message = builder.ToString();
		((IUdProgressData)this).Exceptions = true;
		((IUdProgressData)this).ErrorState = UdProgressError.Exceptions;
	}

	/// <summary>
	/// WaitCallback wrappers queued by the ILogSink entry points; each ignores its state argument
	/// and leaves error handling to ExecuteInProcessHelper.
	/// </summary>
	private void AsyncUpload(object state)
	{
		this.ExecuteInProcessHelper(this.panelConnection.Upload, ResourceStrings.GetResourceText54(), null);
	}

	private void AsyncSynchronizationPanelMaster(object state)
	{
		this.ExecuteInProcessHelper(this.panelConnection.SynchronizationPanelMaster, ResourceStrings.GetResourceText50(), null);
	}

	private void AsyncDownloadPanelDataWithoutUserAccounts(object state)
	{
		this.ExecuteInProcessHelper(this.panelConnection.UploadLog, ResourceStrings.GetResourceText57(), null);
	}

	/// <summary>
	/// Builds the synchronize report with this object as progress, compresses it and delivers it
	/// through fileReceived; a failure goes through Warn and the logs. The finally block disposes
	/// the connection, returns the state to Connected and finishes progress in every outcome.
	/// </summary>
	private void AsyncSynchronizeReport(object state)
	{
		IDbConnection connection = null;
		try
		{
			connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext()).CreateConnection();
			IList<SynchronizeReport> syncReports;

			syncReports = panelConnection.SynchronizeReport(connection, this);

			((IUdProgressIndicator)this).Progress(100, "PI_CreatingSynchronizeReport");

			byte[] fileContent = GenerateSyncronizeXmlReportContent(ResourceStrings.GetResourceText94(), syncReports);

			NotifyDeviceReport(fileContent, ContentType.MiscellaneousData, DocumentType.SynchronizeReports);
		}
		catch (Exception exception)
		{
			((IUdProgressIndicator)this).Warn(ResourceStrings.GetResourceText79(), exception);
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("IUdPluginInfo.SynchronizeReport {0}", exception));
			}
			this.Log.Log(UdLogSeverity.Error, 0x00b70600, exception.Message);
		}
		finally
		{
			if (connection != null)
			{
				connection.Dispose();
			}
			this.UpdateDeviceStateLocal(UdDeviceState.Connected);
			((IUdProgressIndicator)this).Finish();
		}
	}

	/// <summary>
	/// Moves to Maintenance and runs the History report, whose own session ends with Connected and
	/// Finish. The finally block here repeats both, so the state is settled even if the report
	/// throws before its own cleanup.
	/// </summary>
	private void RunReportCommand(object[] parameters)
	{
		try
		{
			Log.Log(UdLogSeverity.Info, 0, ResourceStrings.GetResourceText26());
			UpdateDeviceStateLocal(UdDeviceState.Maintenance);
			((IUdCommandAndControl)this).PerformCommandReport(DocumentType.History, parameters);
		}
		catch (Exception exception)
		{
			((IUdProgressIndicator)this).Warn(ResourceStrings.GetResourceText79(), exception);
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("{0} {1}", parameters, exception));
			}
			this.Log.Log(UdLogSeverity.Error, 0x00b70600, exception.Message);
		}
		finally
		{
			UpdateDeviceStateLocal(UdDeviceState.Connected);
			((IUdProgressIndicator)this).Finish();
		}
	}

	/// <summary>
	/// Clears RuntimeConfig before committing, so later reads use the newly committed connection
	/// parameters. The change is committed through the transaction that ChangeConnectionParameters
	/// returns, and the using block disposes it.
	/// </summary>
	private void ApplyConnectionParameters(ConfigurationParameters connectionParameters)
	{
		this.RuntimeConfig = null;
		((IUdProgressIndicator)this).Progress(40, ResourceStrings.GetResourceText71());
		using (IUdConfigurationParameters config = ServiceProviderExtensions.Resolve<IUdContextUpdate>(this.GetContext()).ChangeConnectionParameters(connectionParameters))
		{
			((IUdTransaction)config).Commit();
		}
	}

	/// <summary>
	/// Same as ApplyConnectionParameters, then records the custom identifier on the panel
	/// connection, only after the commit has succeeded.
	/// </summary>
	private void ApplyConnectionParametersAndRecordIdentifier(ConfigurationParameters connectionParameters, string customIdentifier)
	{
		this.RuntimeConfig = null;
		((IUdProgressIndicator)this).Progress(90, ResourceStrings.GetResourceText70());
		using (IUdConfigurationParameters config = ServiceProviderExtensions.Resolve<IUdContextUpdate>(this.GetContext()).ChangeConnectionParameters(connectionParameters))
		{
			((IUdTransaction)config).Commit();
		}
		this.panelConnection.SetCustomIdentifier(customIdentifier);
	}

	/// <summary>
	/// Writes the uncompressed report to the chosen path and opens it with Process.Start, which
	/// uses the shell's handler for the file type; errors in either step go through Warn and the
	/// logs.
	/// </summary>
	private void WriteAndOpenReport(string reportPath)
	{
		IDbConnection connection = null;
		try
		{
			connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>(this.GetContext()).CreateConnection();
			IList<SynchronizeReport> syncReports;

			syncReports = panelConnection.SynchronizeReport(connection, this);

			((IUdProgressIndicator)this).Progress(100, "PI_CreatingSynchronizeReport");

			GenerateSyncronizeXmlReportFile(reportPath, ResourceStrings.GetResourceText94(), syncReports);
			System.Diagnostics.Process.Start(reportPath);
		}
		catch (Exception exception)
		{
			((IUdProgressIndicator)this).Warn(ResourceStrings.GetResourceText79(), exception);
			if (FailureLog.LogOn)
			{
				this.FailureLog.Write(string.Format("IUdPluginInfo.SynchronizeReport {0}", exception));
			}
			this.Log.Log(UdLogSeverity.Error, 0x00b70600, exception.Message);
		}
		finally
		{
			if (connection != null)
			{
				connection.Dispose();
			}
			this.UpdateDeviceStateLocal(UdDeviceState.Connected);
			((IUdProgressIndicator)this).Finish();
		}
	}
}

using System;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.C4;
using ZalvaRel;
using ZalvaRel.IoC;
using Timer = System.Windows.Forms.Timer;

namespace GUIClient {
  internal class TemplateSaver : IDisposable {
    private readonly IUdDbConnectionFactory appDbFactory;
    private readonly IUdContext context;
    private readonly Boolean isMultiuser;
    private readonly IUdFailureLog failureLog;
    private readonly IUdAuthorizationParametersHelper authorizationHelper;
    private readonly ILog log;
    private readonly SysPanelData panelData;
    private readonly UdManagerFormatInfo requiredFormat;
    private readonly String filename;

    private TemplateSaver(IUdDbConnectionFactory appDbFactory, IUdContext context, Boolean isMultiuser, IUdFailureLog failureLog, IUdAuthorizationParametersHelper authorizationHelper, ILog log, SysPanelData panelData, UdManagerFormatInfo requiredFormat, String filename) {
      this.appDbFactory = appDbFactory;
      this.context = context;
      this.isMultiuser = isMultiuser;
      this.failureLog = failureLog;
      this.authorizationHelper = authorizationHelper;
      this.log = log;
      this.panelData = panelData;
      this.requiredFormat = requiredFormat;
      this.filename = filename;
    }

    /// <summary>
    /// Resolved from the context on each access rather than cached.
    /// </summary>
    private PluginData PluginData {
      get {
        return this.context.Resolve<PluginData>();
      }
    }

    /// <summary>
    /// Loads the panel data first because its plugin type decides which export filters the dialog
    /// offers. Returns null on cancel; the 1-based FilterIndex minus one selects the
    /// UdManagerFormatInfo.
    /// </summary>
    internal static TemplateSaver OpenSaveDialog(IUdDbConnectionFactory appDbFactory, IUdContext context, IRunningPlugins plugins, Boolean isMultiuser, IUdFailureLog failureLog, IUdAuthorizationParametersHelper authorizationHelper, ILog log, Int32 deviceIdentifier) {
      SysPanelData panelData = SysPanelData.GetPanelData(appDbFactory, plugins, deviceIdentifier);
      PluginData plugin = panelData.PluginData;
      using (SaveFileDialog saveFileDialog = new SaveFileDialog()) {
        FileFilterManager filterManager = new FileFilterManager(plugins);
        filterManager.PrepareExportFilters(plugin.PluginType);
        saveFileDialog.Filter = filterManager.Filter;
        saveFileDialog.FilterIndex = 1;

        if (saveFileDialog.ShowDialog() != DialogResult.OK) {
          // operation cancelled
          return null;
        }

        return new TemplateSaver(appDbFactory, context, isMultiuser, failureLog, authorizationHelper, log, panelData, filterManager[saveFileDialog.FilterIndex - 1], saveFileDialog.FileName);
      }
    }

    /// <summary>
    /// exportSuccessful starts true so that a failure to create the file leaves any existing file
    /// alone. It turns false only once the file has been created and truncated, and back to true
    /// after the chosen writer finishes. Errors are logged, not rethrown.
    /// </summary>
    internal void Export() {
      bool exportSuccessful = true;
      try {
        using (FileStream output = new FileStream(this.filename, FileMode.Create, FileAccess.Write, FileShare.None)) {
          exportSuccessful = false;

          if (this.requiredFormat.Identifier == C4.C4UsersFileFormat.FormatIdentifier) {
            this.ExportC4Users(output, null);
          }
          else if (this.requiredFormat.Identifier == C4.C4UserByCardsFileFormat.FormatIdentifier) {
            using (C4.CardFileManager cardFileManager = new C4.CardFileManager(this.filename)) {
              this.ExportC4Users(output, cardFileManager);
            }
          }
          else if (this.requiredFormat.Identifier == Guid.Empty) {
            this.ExportUniversalData(output);
          }
          else {
            this.ExportCustomData(output);
          }

          exportSuccessful = true;
        }
      }
      catch (Exception e) {
        if (this.failureLog.LogOn) {
          this.failureLog.Write($"GUIClient.TemplateSaver.Export() FAILED. Exception: {e}");
        }

        this.log.Add(new LogEvent(15206144, this.log.DefaultComponent, UdLogSeverity.Error, e));
      }
      finally {
        // The finally runs after the using block has closed the file, so the open handle does not
        // block the delete.
        if (!exportSuccessful) {
          // remove partially created file
          File.Delete(this.filename);
        }
      }
    }

    /// <summary>
    /// Writes one person per panel user. The root uuid comes from the account code when there is
    /// one, so repeated exports of the same account give the same identifiers; without an account
    /// code a new random GUID is used each time. Each user uuid is derived from the root and the
    /// text PANELUSER plus the user Id, for example PANELUSER.7 for Id 7. When cardFileManager is
    /// given, its CreateWriter is passed to the writer.
    /// </summary>
    private void ExportC4Users(Stream outputStream, C4.CardFileManager cardFileManager) {
      IUdC4UsersProvider c4Users = PluginData.Resolve<IUdC4UsersProvider>();

      StreamWriter streamWriter = new StreamWriter(outputStream, Encoding.UTF8);

      String personPrefix = c4Users.NamePrefix + " " + this.panelData.Name + " (MINETEC)";

      String accountCode = this.authorizationHelper.Read(this.context.Resolve<UdPluginApi.Framework.Context.IUdContextInfo>().DeviceIdentifier).AccountCode;

      Guid uuid = String.IsNullOrEmpty(accountCode) ? Guid.NewGuid() : UdHash.CreateGuidFromName(c4Users.MasterGenerator, accountCode);

      C4.C4UsersWriter writer = new C4.C4UsersWriter(this.isMultiuser, streamWriter,
        uuid, personPrefix, cardFileManager == null ? (Func<Int32, TextWriter>)null : cardFileManager.CreateWriter);
      try {
        foreach (UdC4UserData e in c4Users.GetC4Users(this.context)) {
          Guid userUuid = UdHash.CreateGuidFromName(uuid, $"PANELUSER.{e.Id}");
          writer.AppendPerson(userUuid, e.Description, e.CardSize, e.CardValue, e.Disabled);
        }
      }
      finally {
        // The writer is closed before the StreamWriter is flushed so its closing output reaches
        // the file. Disposing the StreamWriter also closes the output stream. The provider is
        // disposed only if it implements IDisposable.
        writer.Close();
        streamWriter.Flush();
        cardFileManager?.Flush();
        streamWriter.Dispose();

        (c4Users as IDisposable)?.Dispose();
      }
    }

    /// <summary>
    /// Native formats are exported by the plugin alone, with no application data. Other formats
    /// first have the application XML built in memory, and that XML is passed to the export manager
    /// as a read-only input stream.
    /// </summary>
    private void ExportCustomData(Stream outputStream) {
      if (this.requiredFormat.Parent.Native) {
        this.PluginData.Resolve<IUdExportManager>().Export(this.context, null, outputStream, this.requiredFormat.Identifier);
      }
      else {
        Byte[] data;
        using (MemoryStream ms = new MemoryStream()) {
          this.ExportApplicationDeviceData(ms);
          data = ms.ToArray();
        }

        using (MemoryStream ms = new MemoryStream(data, false)) {
          this.PluginData.Resolve<IUdExportManager>().Export(this.context, ms, outputStream, this.requiredFormat.Identifier);
        }
      }
    }

    private void ExportUniversalData(Stream outputStream) {
      // export application panel data
      Byte[] appData;
      using (MemoryStream outer = new MemoryStream())
      using (DeflateStream ms = new DeflateStream(outer, CompressionMode.Compress)) {
        this.ExportApplicationDeviceData(ms);
        // Closing the DeflateStream before ToArray writes its final compressed block into the
        // MemoryStream; ToArray still works after the MemoryStream is closed. The same holds for
        // the dev payload below.
        ms.Close();
        appData = outer.ToArray();
      }

      // export device data
      Byte[] devData;
      using (MemoryStream outer = new MemoryStream())
      using (DeflateStream ms = new DeflateStream(outer, CompressionMode.Compress)) {
        this.PluginData.Resolve<IUdManager>().BackupDevice(this.context, ms);
        ms.Close();
        devData = outer.ToArray();
      }

      // export universal format data
      XmlWriterSettings writerSettings = new XmlWriterSettings();
      writerSettings.CloseOutput = false;
      writerSettings.ConformanceLevel = ConformanceLevel.Document;
      writerSettings.Indent = false;
      // Writes the layout RecognizeUniversalFormat expects, in the same order: a root with version
      // 1.0, typ with the plugin GUID, then app and dev. CloseOutput is false, so the writer
      // leaves closing the gzip stream to the using blocks.
      using (ObfuscateStream stream = new ObfuscateStream(outputStream, ObfuscateStream.Purpose.Write, false))
      using (GZipStream zippedStream = new GZipStream(stream, CompressionMode.Compress))
      using (XmlWriter writer = XmlWriter.Create(zippedStream, writerSettings)) {
        writer.WriteStartDocument(true);
        writer.WriteStartElement("device-template");
        writer.WriteAttributeString("version", "1.0");
        // The loader compares this plugin type with the target device's plugin type on import.
        writer.WriteElementString("typ", this.PluginData.PluginType.ToString());

        writer.WriteStartElement("app");
        writer.WriteBase64(appData, 0, appData.Length);
        writer.WriteEndElement();

        writer.WriteStartElement("dev");
        writer.WriteBase64(devData, 0, devData.Length);
        writer.WriteEndElement();

        writer.WriteEndElement();
        writer.WriteEndDocument();
        writer.Flush();
      }
    }

    /// <summary>
    /// Writes the panel's application data as XML through DeviceAppTemplateBuilder at its default
    /// version. CloseOutput is false so the caller's stream stays open; that stream may be a
    /// DeflateStream the caller still has to close.
    /// </summary>
    private void ExportApplicationDeviceData(Stream stream) {
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.CloseOutput = false;
      settings.Indent = false;
      settings.ConformanceLevel = ConformanceLevel.Document;

      using (XmlWriter writer = XmlWriter.Create(stream, settings)) {
        DeviceAppTemplateBuilder exporter = new DeviceAppTemplateBuilder(this.appDbFactory, this.failureLog, this.authorizationHelper, panelData, writer, DeviceAppTemplateBuilder.DefaultVersion);
        exporter.Prepare();
        writer.Flush();
      }
    }

    void IDisposable.Dispose() {
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// One filter entry from the dialogs: display text and file filter, the format identifier, the
  /// plugin that handles it, and the plugin's raw format info in Parent. The Native flag on Parent
  /// decides how ExportCustomData calls the plugin, and an empty Identifier selects the universal
  /// template on export.
  /// </summary>
  internal class UdManagerFormatInfo {
    private readonly String description;
    private readonly String filter;
    private readonly Guid identifier;
    private readonly PluginData plugin;
    private readonly IUdManagerFormatInfo parent;

    internal UdManagerFormatInfo(String displayName, String filter, Guid formatIdentifier, PluginData plugin, IUdManagerFormatInfo rawInfo) {
      this.description = displayName;
      this.filter = filter;
      this.identifier = formatIdentifier;
      this.plugin = plugin;
      this.parent = rawInfo;
    }

    internal String Description {
      get {
        return this.description;
      }
    }

    internal String Filter {
      get {
        return this.filter;
      }
    }

    internal Guid Identifier {
      get {
        return this.identifier;
      }
    }

    internal PluginData Plugin {
      get {
        return this.plugin;
      }
    }

    internal IUdManagerFormatInfo Parent {
      get {
        return this.parent;
      }
    }
  }
}

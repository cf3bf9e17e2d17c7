using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.IoC;
using Timer = System.Windows.Forms.Timer;

namespace GUIClient {
  internal class TemplateLoader : IDisposable {
    private readonly IUdDbConnectionFactory appDbFactory;
    private readonly IRunningPlugins plugins;
    private readonly IUdFailureLog failureLog;
    private readonly UdManagerFormatInfo requiredFormat;
    private readonly ILog log;
    private readonly string filename;

    /// <summary>
    /// Opened by Open and released by Dispose; Probe seeks it when a required plugin is set, so
    /// Open has to run first in that case.
    /// </summary>
    private Stream stream;
    /// <summary>
    /// Set by RecognizeUniversalFormat when the file parses as a universal template; a non-null
    /// value means appData and devData hold deflate-compressed payloads from the file.
    /// </summary>
    private PluginData universalFormatPlugin;
    /// <summary>
    /// Deflate-compressed application XML and device backup taken from the app and dev elements;
    /// both are reset to null when parsing fails.
    /// </summary>
    private byte[] appData;
    private byte[] devData;

    internal TemplateLoader(IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IUdFailureLog failureLog, ILog log, UdManagerFormatInfo requiredFormat, string filename) {
      this.appDbFactory = appDbFactory;
      this.plugins = plugins;
      this.failureLog = failureLog;
      this.log = log;
      this.requiredFormat = requiredFormat;
      this.filename = filename;
    }

    /// <summary>
    /// Shows the open dialog with the import filters of the running plugins, preselecting the first
    /// filter, and returns null on cancel. FilterIndex is 1-based, so subtracting one picks the
    /// matching UdManagerFormatInfo.
    /// </summary>
    internal static TemplateLoader ShowOpenDialog(IUdDbConnectionFactory appDbFactory, IRunningPlugins plugins, IUdFailureLog failureLog, ILog log) {
      using (OpenFileDialog openFileDialog = new OpenFileDialog()) {
        FileFilterManager filterManager = new FileFilterManager(plugins);
        filterManager.PrepareImportFilters();
        openFileDialog.Filter = filterManager.Filter;
        openFileDialog.FilterIndex = 1;

        if (openFileDialog.ShowDialog() != DialogResult.OK) {
          // operation cancelled
          return null;
        }

        return new TemplateLoader(appDbFactory, plugins, failureLog, log, filterManager[openFileDialog.FilterIndex - 1], openFileDialog.FileName);
      }
    }

    internal void Open() {
      this.stream = new FileStream(this.filename, FileMode.Open, FileAccess.Read, FileShare.Read);
    }

    /// <summary>
    /// Chooses the plugin that should import the file. A format chosen in the dialog wins if it
    /// carries a plugin; otherwise a recognized universal template wins; otherwise every plugin
    /// probes the file and the result must be unambiguous. Returns null and logs an error when no
    /// choice can be made.
    /// </summary>
    internal PluginData Probe() {
      this.RecognizeUniversalFormat();

      if (this.requiredFormat.Plugin != null) {
        // Rewinds the stream opened by Open; the probe itself reads a fresh stream from
        // GetDeviceTemplateStream.
        this.stream.Seek(0, SeekOrigin.Begin);
        IUdManagerFormatInfo formatInfo = this.requiredFormat.Plugin.Resolve<IUdImportManager>().Probe(this.GetDeviceTemplateStream());
        if (formatInfo == null) {
          this.log.Add(new LogEvent(15149312, this.log.DefaultComponent, UdLogSeverity.Error, "Unrecognized file type"));
          return null;
        }

        // A mismatch between the probed and the chosen format is only a warning; the chosen plugin
        // is still returned.
        if (formatInfo.FormatIdentifier != this.requiredFormat.Identifier) {
          this.log.Add(new LogEvent(15149313, this.log.DefaultComponent, UdLogSeverity.Warning, "Unrecognized file type"));
        }

        return this.requiredFormat.Plugin;
      }

      if (this.universalFormatPlugin != null) {
        return this.universalFormatPlugin;
      }

      // we should try to recognize the file ourselves
      List<UdManagerFormatInfo> certainFormats = new List<UdManagerFormatInfo>();
      List<UdManagerFormatInfo> uncertainFormats = new List<UdManagerFormatInfo>();

      // Each plugin that offers an import manager gets its own fresh stream, so one probe cannot
      // leave the position advanced for the next. Native matches count as certain, others as
      // uncertain.
      foreach (PluginData plugin in this.plugins) {
        if (plugin.TryResolve(out IUdImportManager importManager) && importManager != null) {
          IUdManagerFormatInfo formatInfo = importManager.Probe(this.GetDeviceTemplateStream());
          if (formatInfo != null) {
            this.log.Add(new LogEvent(15149314, this.log.DefaultComponent, UdLogSeverity.Ok, "Recognised file type '" + (formatInfo.Description ?? plugin.Resolve<IUdPluginInfo>().GetDisplayName()) + "'."));
            String description = formatInfo.Description ?? plugin.Resolve<IUdPluginInfo>().GetDisplayName();
            (formatInfo.Native ? certainFormats : uncertainFormats).Add(new UdManagerFormatInfo(description, formatInfo.Filter, formatInfo.FormatIdentifier, plugin, formatInfo));
          }
        }
      }

      // Exactly one certain match wins even if uncertain ones exist; uncertain matches decide only
      // when there is no certain one. For example, one native and three non-native matches return
      // the native plugin, while two native matches, or zero native and two non-native, fall
      // through to the error.
      if (certainFormats.Count == 1) {
        return certainFormats[0].Plugin;
      } else if (certainFormats.Count == 0 && uncertainFormats.Count == 1) {
        return uncertainFormats[0].Plugin;
      }

      this.log.Add(new LogEvent(15149315, this.log.DefaultComponent, UdLogSeverity.Error, "The required format cannot be determined."));
      return null;
    }

    /// <summary>
    /// Inflates the cached dev payload into a byte array in 32 KB chunks. Returns null when the
    /// file was not a universal template or Probe has not run yet.
    /// </summary>
    internal Byte[] LoadDeviceDataFromUniversalTemplate() {
      if (this.devData == null) {
        return null;
      }

      using (MemoryStream output = new MemoryStream())
      using (MemoryStream input = new MemoryStream(this.devData))
      using (DeflateStream inputDecompress = new DeflateStream(input, CompressionMode.Decompress)) {
        Byte[] buffer = new Byte[32768];

        Int32 read;
        while ((read = inputDecompress.Read(buffer, 0, buffer.Length)) > 0) {
          output.Write(buffer, 0, read);
        }

        return output.ToArray();
      }
    }

    /// <summary>
    /// Files that are not universal templates, or whose template names another plugin type than the
    /// device's, go to the device's own import manager with the raw file. Otherwise the application
    /// data is written first and the device is then restored from the dev payload; this path always
    /// returns true, and failures surface as exceptions.
    /// </summary>
    internal Boolean Import(IUdContext device) {
      if (this.universalFormatPlugin == null || device.GetPluginType() != this.universalFormatPlugin.PluginType) {
        return device.Resolve<IUdImportManager>().Import(device, this.GetDeviceTemplateStream());
      }

      this.ImportUniversalData(device.Resolve<IUdContextInfo>().DeviceIdentifier);
      this.universalFormatPlugin.Resolve<IUdManager>().RestoreDevice(device, this.GetDeviceTemplateStream());
      return true;
    }

    /// <summary>
    /// Expects this layout in order: a device-template root with version 1.0, a typ element holding
    /// the plugin GUID, then app and dev elements holding base64 data. Any exception, including a
    /// wrong root or version, resets universalFormatPlugin, appData and devData to null, so the
    /// file is then handled as a plain plugin file.
    /// </summary>
    private void RecognizeUniversalFormat() {
      try {
        XmlReaderSettings readerSettings = new XmlReaderSettings();
        readerSettings.ConformanceLevel = ConformanceLevel.Document;
        // The reader does not close the gzip stream; the using blocks close the stream chain
        // themselves.
        readerSettings.CloseInput = false;

        using (FileStream outerStream = new FileStream(this.filename, FileMode.Open, FileAccess.Read, FileShare.Read))
        using (ObfuscateStream stream = new ObfuscateStream(outerStream, ObfuscateStream.Purpose.Read, true))
        using (GZipStream unzippedStream = new GZipStream(stream, CompressionMode.Decompress))
        using (XmlReader reader = XmlReader.Create(unzippedStream, readerSettings)) {
          reader.MoveToContent();
          if (reader.NodeType != XmlNodeType.Element || !StringComparer.Ordinal.Equals(reader.Name, "device-template") || reader.IsEmptyElement) {
            throw new FileLoadException("expected 'device-template' node");
          }

          String version = reader.GetAttribute("version");
          if (!StringComparer.Ordinal.Equals(version, "1.0")) {
            throw new FileLoadException("expected 'version=1.0' attribute");
          }

          reader.ReadStartElement();

          // ReadElementContentAsString also moves past the typ end tag, leaving the reader on the
          // app start tag; an invalid GUID throws and ends recognition.
          Guid applicationIdentifier = new Guid(reader.ReadElementContentAsString("typ", String.Empty));

          // application panel data
          reader.ReadStartElement("app");

          using (MemoryStream ms = new MemoryStream()) {
            Byte[] buffer = new Byte[8192];
            while (true) {
              // ReadContentAsBase64 decodes up to one buffer per call and returns 0 at the end of
              // the element text, so the loop collects payloads of any size.
              Int32 read = reader.ReadContentAsBase64(buffer, 0, buffer.Length);
              if (read == 0) {
                break;
              }

              ms.Write(buffer, 0, read);
            }

            this.appData = ms.ToArray();
          }

          reader.ReadEndElement();

          // device data
          reader.ReadStartElement("dev");

          using (MemoryStream ms = new MemoryStream()) {
            Byte[] buffer = new Byte[8192];
            while (true) {
              Int32 read = reader.ReadContentAsBase64(buffer, 0, buffer.Length);
              if (read == 0) {
                break;
              }

              ms.Write(buffer, 0, read);
            }

            this.devData = ms.ToArray();
          }

          reader.ReadEndElement();

          // Closes device-template; nothing after it is read.
          reader.ReadEndElement();

          // A GUID that GetPlugin rejects still counts as a universal template: the exception is
          // logged and the plugin from NotSupported is stored, which keeps universalFormatPlugin
          // non-null so the cached payloads stay in use.
          try {
            this.universalFormatPlugin = this.plugins.GetPlugin(applicationIdentifier);
          }
          catch (Exception e) {
            if (this.failureLog.LogOn) {
              this.failureLog.Write($"GUIClient.TemplateLoader.RecognizeUniversalFormat() FAILED. Exception: {e}");
            }

            this.universalFormatPlugin = this.plugins.NotSupported(applicationIdentifier);
          }
        }
      }
      catch (Exception e) {
        if (this.failureLog.LogOn) {
          this.failureLog.Write($"GUIClient.TemplateLoader.RecognizeUniversalFormat() FAILED. Exception: {e}");
        }

        this.universalFormatPlugin = null;
        this.appData = null;
        this.devData = null;
      }
    }

    /// <summary>
    /// Inflates the app payload, parses it as XML and has DeviceAppTemplateImporter write it to the
    /// application database for the given device. Requires appData, which is set only after a
    /// successful RecognizeUniversalFormat.
    /// </summary>
    private void ImportUniversalData(Int32 deviceIdentifier) {
      XPathDocument xdoc;
      using (MemoryStream ms = new MemoryStream(this.appData))
      using (DeflateStream decompress = new DeflateStream(ms, CompressionMode.Decompress)) {
        xdoc = new XPathDocument(decompress);
      }

      DeviceAppTemplateImporter importer = new DeviceAppTemplateImporter(this.appDbFactory, this.failureLog, this.log, deviceIdentifier, xdoc);
      importer.Import();
    }

    /// <summary>
    /// Returns a new stream on each call, positioned at the start and owned by the caller: the
    /// inflated dev payload for universal templates, otherwise the file itself opened read-only
    /// with shared reading.
    /// </summary>
    private Stream GetDeviceTemplateStream() {
      if (this.universalFormatPlugin != null) {
        return new DeflateStream(new MemoryStream(this.devData, false), CompressionMode.Decompress);
      }

      return new FileStream(this.filename, FileMode.Open, FileAccess.Read, FileShare.Read);
    }

    void IDisposable.Dispose() {
      // Exchange clears the field atomically, so a second Dispose call finds null and does not
      // dispose the stream twice.
      Stream originalStream = Interlocked.Exchange(ref this.stream, null);
      if (originalStream != null) {
        originalStream.Dispose();
      }

      GC.SuppressFinalize(this);
    }
  }
}

/*
 * Implements the custom-reports provider for one panel. The constructor resolves the value
 * translator, context info and log once. The report methods use these to load the embedded program
 * list, build the reports configuration, format titles and values, open database connections and
 * bind the current panel id into report queries. GetDeviceInfo answers device questions, reading
 * the account and version of the current panel from t_Panel by that same id.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel.CustomReports;
using ZalvaRel.IoC;
using ZalvaRel.Tools;
using Classic.Config;
using Classic.Utilities;

internal sealed class CustomReportsProvider : IUdCustomReportsProvider
{
    public CustomReportsProvider(IUdContext context)
    {
        // Every later call resolves through this stored context, so it must outlive the provider.
        _context = context;
        _translator = context.Resolve<IValueTranslator>();
        _module = context.Resolve<IUdContextInfo>();
        _log = context.Resolve<IUdContextLog>();
    }

    void IUdCustomReportsProvider.Log(Exception ex)
    {
        _log.Log(UdLogSeverity.Error, 0xB91500, ex.Message);
    }

    XPathDocument IUdCustomReportsProvider.LoadPrograms()
    {
        // XPathDocument reads the whole stream in its constructor, so disposing the stream on
        // return does not affect the returned document.
        using (Stream stream = new LoaderStream("Classic.Config.Reports.Programs.xml"))
        {
            return new XPathDocument(stream);
        }
    }

    IUdConfiguration IUdCustomReportsProvider.GetConfiguration()
    {
        // A new configuration object is built on each call, so changes held in one instance are
        // not shared with another.
        return new UdConfiguration(_context.Resolve<IUdFailureLog>(),
            Environment.SpecialFolder.ApplicationData,
            "Reports\\Configuration.xml",
            "Classic_Concept");
    }

    string IUdCustomReportsProvider.FormatDescription(string title)
    {
        // The part before the first colon is the format and the rest are its arguments: for
        // example, "Title:a:b" gives format "Title" with arguments "a" and "b". A title without a
        // colon gives no arguments.
        var tokens = title.Split(':');
        var arguments = new string[tokens.Length - 1];
        Array.Copy(tokens, 1, arguments, 0, arguments.Length);
        var format = tokens[0];
        // Typing the array as object[] makes it go through as the params array itself, not as a
        // single argument.
        object[] args = arguments;
        return CultureResources.Format(format, args);
    }

    string IUdCustomReportsProvider.FormatValue(string item, string value)
    {
        return _translator.FormatValue(item, value);
    }

    IDbConnection IUdCustomReportsProvider.CreateDatabaseConnection()
    {
        var factory = _context.Resolve<IUdDbConnectionFactory>();
        return factory.CreateConnection();
    }

    void IUdCustomReportsProvider.PrepareReportQuery(IDbCommand cmd, string name)
    {
        // Binds the current panel's id to @CachedID, so report SQL must use that parameter name to
        // filter by panel.
        cmd.AddParameter("@CachedID", DbType.Int32, _module.DeviceIdentifier);
        cmd.Prepare();
    }

    string IUdCustomReportsProvider.GetDeviceInfo(UdCustomReportDeviceInfo info)
    {
        switch (info)
        {
            case UdCustomReportDeviceInfo.Description:
                return _module.GetDeviceDescription(false);
            case UdCustomReportDeviceInfo.Alias:
            // The serial number request returns the same panel account value as the alias.
            case UdCustomReportDeviceInfo.SerialNumber:
                return GetAlias();
            case UdCustomReportDeviceInfo.DatabaseVersion:
                return GetPanelVersion().Database.Value.ToString();
            case UdCustomReportDeviceInfo.PanelVersion:
                return GetPanelVersion().ToString();
            default:
                return null;
        }
    }

    private string GetAlias()
    {
        using (var c = _context.Resolve<IUdDbConnectionFactory>().CreateConnection())
        using (var cmd = c.CreateCommand())
        {
            cmd.CommandText = "SELECT P_Acct FROM t_Panel WHERE Panel_Code = @CachedID";
            cmd.AddParameter("@CachedID", DbType.Int32, _module.DeviceIdentifier);
            return cmd.ExecuteScalar().ToString();
        }
    }

    private PanelVersion GetPanelVersion()
    {
        using (var c = _context.Resolve<IUdDbConnectionFactory>().CreateConnection())
        using (var cmd = c.CreateCommand())
        {
            cmd.CommandText = "SELECT Version FROM t_Panel WHERE Panel_Code = @CachedID";
            cmd.AddParameter("@CachedID", DbType.Int32, _module.DeviceIdentifier);
            // The stored version is split at '-': for example, "5.1 - 3" gives ("5.1", "3"). Text
            // without a dash gives an empty second part, and three or more pieces also keep only
            // the first, with an empty second part.
            var ver = cmd.ExecuteScalar().ToString().Split('-');
            return ver.Length == 2 ? new PanelVersion(ver[0].Trim(), ver[1].Trim()) : new PanelVersion(ver[0].Trim(), string.Empty);
        }
    }

    private IUdContext _context;
    private IValueTranslator _translator;
    private IUdContextInfo _module;
    private IUdContextLog _log;
}

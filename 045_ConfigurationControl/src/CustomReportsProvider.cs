/*
 * Exposes host services to a custom-reports engine. The constructor resolves the value translator,
 * device context and log once from the IUdContext, and every later call reuses them: failures are
 * logged, the embedded programs resource is loaded as an XPath document, configuration is built,
 * and descriptions and values are formatted. Report queries and device-info lookups both bind the
 * current device identifier to the same device parameter, so each query is scoped to one device.
 * Each name, model or version lookup runs its own short-lived connection and scalar query.
 */
using System;
using UdPluginApi;
using System.Data;
using System.Xml.XPath;
using IXRIREL.Config;
using IXRIREL.Utilities;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Framework.Context;
using ZalvaRel;
using ZalvaRel.CustomReports;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using ZalvaRel.Tools;

sealed class CustomReportsProvider : IUdCustomReportsProvider
{
    readonly IUdContextLog udLog;
    readonly IUdContextInfo context;
    readonly IUdContext udContext;
    readonly IValueTranslator translator;

    public CustomReportsProvider(IUdContext sp)
    {
        udContext = sp;
        translator = sp.Resolve<IValueTranslator>();
        context = sp.Resolve<IUdContextInfo>();
        udLog = sp.Resolve<IUdContextLog>();
    }
    
    void IUdCustomReportsProvider.Log(Exception e)
    {
        // Only the exception message is written; the stack trace and inner exceptions are not
        // logged.
        udLog.Log(UdLogSeverity.Failure, 12129536, e.Message);
    }

    XPathDocument IUdCustomReportsProvider.LoadPrograms()
    {
        // XPathDocument reads the whole stream in its constructor, so disposing the stream
        // afterwards leaves the returned document usable.
        using (var s = new LoaderStream(IXRIREL.ConfigurationControl.Resources.Reports.programs))
        {
            return new XPathDocument(s);
        }
    }

    IUdConfiguration IUdCustomReportsProvider.GetConfiguration()
    {
        return new UdConfiguration(udContext.Resolve<UdPluginApi.Utilities.IUdFailureLog>(), Environment.SpecialFolder.ApplicationData, PathCache.RootNode, PathCache.ReportNode);
    }

    string IUdCustomReportsProvider.FormatDescription(string desc)
    {
        // Text before the first colon is the format key and each later colon-separated piece is an
        // argument. For example, "Key:a:b" gives key "Key" and arguments {"a","b"}, and text with
        // no colon gives an empty argument array.
        var parameter = desc.Split(new[] { ':' });
        var args = new string[parameter.Length - 1];
        Array.Copy(parameter, 1, args, 0, args.Length);

        return CultureResources.Format(parameter[0], args);
    }

    string IUdCustomReportsProvider.FormatValue(string name, string val)
    {
        return translator.FormatValue(name, val);
    }

    IDbConnection IUdCustomReportsProvider.CreateDatabaseConnection()
    {
        return udContext.Resolve<IUdDbConnectionFactory>().CreateConnection();
    }

    void IUdCustomReportsProvider.PrepareReportQuery(IDbCommand command, string s)
    {
        // The command text must already be set and must reference the device parameter before
        // Prepare runs.
        command.AddParameter(PathCache.DeviceParam, DbType.Int32).Value = context.DeviceIdentifier;
        command.Prepare();
    }

    string IUdCustomReportsProvider.GetDeviceInfo(UdCustomReportDeviceInfo info)
    {
        switch (info)
        {
            case UdCustomReportDeviceInfo.DeviceDesc: return context.GetDeviceDescription(false);
            // ModelNumber and Name fall through to the same query, so both return the same string.
            case UdCustomReportDeviceInfo.ModelNumber:
            case UdCustomReportDeviceInfo.Name: return GetNameOrModel();
            case UdCustomReportDeviceInfo.Database: return GetVersion().Database.Value.ToString();
            case UdCustomReportDeviceInfo.Version: return GetVersion().ToString();
            // Event and any unlisted value yield null.
            case UdCustomReportDeviceInfo.Event: return default(String);
            default: return default(String);
        }
    }

    string GetNameOrModel()
    {
        // A new connection and command are created for each lookup and disposed when it returns.
        using (var conn = udContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
        using (var cmd = conn.CreateCommand())
        {
            cmd.CommandText = PathCache.ModelNumber;
            cmd.AddParameter(PathCache.DeviceParam, DbType.Int32).Value = context.DeviceIdentifier;
            return cmd.ExecuteScalar().ToString();
        }
    }

    PanelVersion GetVersion()
    {
        using (var conn = udContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
        using (var cmd = conn.CreateCommand())
        {
            cmd.CommandText = PathCache.Version;
            cmd.AddParameter(PathCache.DeviceParam, DbType.Int32).Value = context.DeviceIdentifier;
            // The scalar result is turned into text for PanelVersion to parse. GetDeviceInfo
            // returns its Database part for Database and the whole value's text for Version.
            return new PanelVersion(cmd.ExecuteScalar().ToString());
        }
    }
}

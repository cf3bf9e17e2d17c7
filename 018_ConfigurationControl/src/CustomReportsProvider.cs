/*
 * Serves the host's custom reports requests by passing them to services taken from the panel
 * context. The constructor resolves the value translator, the context info and the log once. The
 * connection factory is resolved again on each database call. Device details come from SQL queries
 * that read the x:String element of a property's XML value for the current device. The device
 * model text is parsed into a PanelVersion. Program bookmarks are read from a stream into an
 * XPathDocument, and descriptions are split on colons into a resource key and its format
 * arguments.
 */
using System;
using System.Data;
using System.Xml.XPath;

using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;

using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using ZalvaRel.Properties;
using ZalvaRel.Tools;

using SYTELOR.Config;
using SYTELOR.Utilities;

internal sealed class CustomReportsProvider : IUdCustomReportsProvider
{
    private readonly IUdContext context;
    private readonly IValueTranslator valueTranslator;
    private readonly IUdContextInfo contextInfo;
    private readonly IUdContextLog contextLog;

    /// <summary>
    /// Resolves three services up front and keeps the context itself, so the failure log and the
    /// connection factory can be resolved later, when they are needed.
    /// </summary>
    public CustomReportsProvider(IUdContext panelContext)
    {
        context = panelContext;
        valueTranslator = panelContext.Resolve<IValueTranslator>();
        contextInfo = panelContext.Resolve<IUdContextInfo>();
        contextLog = panelContext.Resolve<IUdContextLog>();
    }
    void IUdCustomReportsProvider.Log(Exception exception)
    {
        // Only the exception message is logged, at error severity, with the numeric code passed as
        // given; the stack trace and inner exceptions are not recorded.
        contextLog.Log(UdLogSeverity.Error, 12129536, exception.Message);
    }
    XPathDocument IUdCustomReportsProvider.LoadPrograms()
    {
        // XPathDocument reads the whole stream in its constructor, so the returned document stays
        // usable after the loader stream is disposed at the end of the block.
        using (var loader = new LoaderStream(PanelCustomReportsServices.BookmarksDbUILocation))
        {
            return new XPathDocument(loader);
        }
    }
    IUdConfiguration IUdCustomReportsProvider.GetConfiguration()
    {
        // Builds a new UdConfiguration on every call, rooted in the user's application data folder
        // under the organization and application names.
        return new UdConfiguration(
            context.Resolve<IUdFailureLog>(),
            Environment.SpecialFolder.ApplicationData,
            PanelCustomReportsServices.OrganizationName,
            PanelCustomReportsServices.ApplicationName);
    }
    string IUdCustomReportsProvider.FormatDescription(string source)
    {
        // Example: "Key:a:b" splits into ["Key","a","b"], giving the resource key "Key" and args
        // ["a","b"]; text without a colon gives an empty args array.
        var sourceparts = source.Split(':');

        var args = new string[sourceparts.Length - 1];

        Array.Copy(sourceparts, 1, args, 0, args.Length);

        return CultureResources.Format(sourceparts[0], args);
    }
    string IUdCustomReportsProvider.FormatValue(string signal, string value)
    {
        return valueTranslator.FormatValue(signal, value);
    }

    IDbConnection IUdCustomReportsProvider.CreateDatabaseConnection()
    {
        return context.Resolve<IUdDbConnectionFactory>().CreateConnection();
    }

    void IUdCustomReportsProvider.PrepareReportQuery(IDbCommand command, string variableName)
    {
        // Binds the current device identifier as an Int32 under the report property variable name.
        var directParameter = command.AddParameter(PanelCustomReportsServices.ReportPropertyValueVariable, DbType.Int32);

        directParameter.Value = contextInfo.DeviceIdentifier;

        // Prepare runs after the typed parameter is added, so that parameter is part of the
        // prepared command.
        command.Prepare();
    }

    string IUdCustomReportsProvider.GetDeviceInfo(UdCustomReportDeviceInfo info)
    {
        // Values not listed here return null rather than throwing; both service-version cases read
        // the same property.
        switch (info)
        {
            case UdCustomReportDeviceInfo.ModelName:
                return this.contextInfo.GetDeviceDescription(false);

            case UdCustomReportDeviceInfo.DBcsNicServiceVersion:
            case UdCustomReportDeviceInfo.DBcsRasVersion:
                return this.GetPropertyValue(InstanceProperties.DBcsServiceVersionValue.Identity);

            case UdCustomReportDeviceInfo.TblVer8:
                // Each panel-version case runs its own query; TblVer8 returns only the Variant
                // part of the parsed version, while PanelVer returns the whole version's text.
                return this.GetPanelVersion().Variant.ToString();

            case UdCustomReportDeviceInfo.PanelVer:
                return this.GetPanelVersion().ToString();

            default:
                return null;
        }
    }

    /// <summary>
    /// Opens a separate connection for each call and filters on the device identifier and on the
    /// tuple's Item2 as the property ID. The result is the first column of the first row, as text.
    /// </summary>
    private string GetPropertyValue(Tuple<string, string> name)
    {
        using (var connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
        {
            using (var command = connection.CreateCommand())
            {
                // The namespace declarations bind the x: prefix that the XQuery path in
                // Value.query relies on; the selected column is an XML fragment.
                command.CommandText = @"
WITH xmlnamespaces (
     'http://schemas.microsoft.com/winfx/2006/xaml' as x
    ,'clr-namespace:PropertyInitialization;assembly=SYTELOR.ConfigurationControl' as pi
    ,'clr-namespace:SYTELOR.ConfigurationControl.UIEditors;assembly=SYTELOR.ConfigurationControl' as e
    ,'clr-namespace:SYTELOR.Utilities.Configuration;assembly=SYTELOR.Utilities' as dm
  )
SELECT 
   Value.query('/Configuration/Editor/x:String') AS Element
FROM
   Properties 
INNER JOIN
   Configurations On Configurations.[Key] = Properties.ConfigurationKey
WHERE
   Configurations.[Key] = @DeviceKey AND
   Properties.ID = @PropertyName
";
                command.AddParameter(PanelCustomReportsServices.ReportPropertyValueVariable, DbType.Int32).Value = contextInfo.DeviceIdentifier;
                command.AddParameter("PropertyName", DbType.String).Value = name.Item2;

                return command.ExecuteScalar().ToString();
            }
        }
    }

    /// <summary>
    /// Runs the same query as GetPropertyValue, but with the property ID fixed to DeviceModel in
    /// the SQL; the resulting text is parsed by the PanelVersion constructor.
    /// </summary>
    private PanelVersion GetPanelVersion()
    {
        using (var connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = @"
WITH xmlnamespaces (
     'http://schemas.microsoft.com/winfx/2006/xaml' as x
    ,'clr-namespace:PropertyInitialization;assembly=SYTELOR.ConfigurationControl' as pi
    ,'clr-namespace:SYTELOR.ConfigurationControl.UIEditors;assembly=SYTELOR.ConfigurationControl' as e
    ,'clr-namespace:SYTELOR.Utilities.Configuration;assembly=SYTELOR.Utilities' as dm
  )
SELECT 
   Value.query('/Configuration/Editor/x:String') AS Element
FROM
   Properties 
INNER JOIN
   Configurations On Configurations.[Key] = Properties.ConfigurationKey
WHERE
   Configurations.[Key] = @DeviceKey AND
   Properties.ID = 'DeviceModel'
";
                command.AddParameter(PanelCustomReportsServices.ReportPropertyValueVariable, DbType.Int32).Value = contextInfo.DeviceIdentifier;
                var columnData = command.ExecuteScalar().ToString();

                return new PanelVersion(columnData);
            }
        }

    }
}

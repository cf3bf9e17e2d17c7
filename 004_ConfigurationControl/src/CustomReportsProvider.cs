// Joined from EvteTix 012 (CustomReportsProvider.cs) into the BraleNix family: the device's custom-report services,
// which AtsDeviceConfigurator.CreateCustomReportsProvider hands out.
using System;
using System.Windows.Forms;

using UdPluginApi;
using UdPluginApi.Framework;
using ZalvaRel.IoC;
using ZalvaRel.CustomReports;
using ZalvaRel.Extensions;

using BraleNix.Utilities;

using BraleNix.Config;
using System.Xml.XPath;
using System.Data;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel.Tools;

internal sealed class CustomReportsProvider : IUdCustomReportsProvider
{
    #region Public interfaces.

    /// <summary>
    /// Resolves all services once at construction. Members later use them without null checks.
    /// </summary>
    public CustomReportsProvider(IUdContext context)
    {
        m_context = context;
        m_translator = context.Resolve<IValueTranslator>();
        m_device = context.Resolve<IUdContextInfo>();
        m_logging = context.Resolve<IUdContextLog>();
    }

    #region IUdCustomReports.

    void IUdCustomReportsProvider.Log(Exception exception)
    {
        // The fixed number is the event id attached to every logged failure. Only the message is
        // recorded, not the stack trace.
        m_logging.Log(UdLogSeverity.Error, 12129536, exception.Message);
    }

    XPathDocument IUdCustomReportsProvider.LoadPrograms()
    {
        // The stream is disposed only after XPathDocument has fully loaded it into memory, so
        // returning the document is fine.
        using (var stream = new LoaderStream(@"menuhelp.bin"))
        {
            return new XPathDocument(stream);
        }
    }

    IUdConfiguration IUdCustomReportsProvider.GetConfiguration()
    {
        return new UdConfiguration(m_context.Resolve<IUdFailureLog>(), Environment.SpecialFolder.ApplicationData, @"BraleNix", @"CustomReports.xml");
    }

    string IUdCustomReportsProvider.FormatDescription(string description)
    {
        // The text before the first ':' is the resource key, and the remaining pieces become
        // format arguments. For "Key:a:b" this gives Format("Key", ["a","b"]). With no ':', the
        // argument array is empty.
        var split = description.Split(':');
        var arg = new string[split.Length - 1];

        Array.Copy(split, 1, arg, 0, arg.Length);
        var format = split[0];
        return CultureResources.Format(format, arg);
    }

    string IUdCustomReportsProvider.FormatValue(string name, string value)
    {
        return m_translator.FormatValue(name, value);
    }

    IDbConnection IUdCustomReportsProvider.CreateDatabaseConnection()
    {
        return m_context.Resolve<IUdDbConnectionFactory>().CreateConnection();
    }

    void IUdCustomReportsProvider.PrepareReportQuery(IDbCommand command, string _)
    {
        // Report queries must contain exactly one positional placeholder, which is bound to this
        // device's id.
        command.AddParameter("Id", DbType.Int32).Value = m_device.DeviceIdentifier;
        command.Prepare();
    }

    string IUdCustomReportsProvider.GetDeviceInfo(UdCustomReportDeviceInfo kind)
    {
        switch (kind)
        {
            case UdCustomReportDeviceInfo.CustomKind:
                return m_device.GetDeviceDescription(false);

            case UdCustomReportDeviceInfo.CustomName:
            // CustomName shares the MAC address case, so both return the same text.
            case UdCustomReportDeviceInfo.MacAddress:
                return GetMacAddress();

            case UdCustomReportDeviceInfo.FirmwareName:
                return Version().Protocol.ToString();

            case UdCustomReportDeviceInfo.FirmwareVersion:
                return Version().ToString();

            // Unlisted kinds return null, so callers must handle a missing value.
            default:
                return null;
        }
    }

    #endregion
    #endregion

    #region Private implementation.

    /// <summary>
    /// Follows Device to parent Module to Board to find the MAC address. ExecuteScalar returns null
    /// when no row matches, and ToString then throws.
    /// </summary>
    private string GetMacAddress()
    {
        var factory = m_context.Resolve<IUdDbConnectionFactory>();

        using (var connection = factory.CreateConnection())
        using (var command  = connection.CreateCommand())
        {
            command.CommandText = @"SELECT b.mac_address FROM [Device] d INNER JOIN [Module] m ON m.Id = d.ParentId INNER JOIN [CenturionBoard] b ON b.Id = m.Parent WHERE d.Id = ?";
            command.AddParameter("Id", DbType.Int32).Value = m_device.DeviceIdentifier;

            return command.ExecuteScalar().ToString();
        }
    }

    /// <summary>
    /// Opens its own connection on each call, so FirmwareName and FirmwareVersion each query
    /// separately.
    /// </summary>
    private PanelVersion Version()
    {
        var factory = m_context.Resolve<IUdDbConnectionFactory>();

        using (var connection = factory.CreateConnection())
        using (var command = connection.CreateCommand())
        {
            command.CommandText = @"SELECT unit_firmware_version FROM [Device] WHERE Id = ?";
            command.AddParameter("Id", DbType.Int32).Value = m_device.DeviceIdentifier;

            return new PanelVersion(command.ExecuteScalar().ToString());
        }
    }
    #endregion

    private readonly IUdContext m_context;
    private readonly IValueTranslator m_translator;
    private readonly IUdContextInfo m_device;
    private readonly IUdContextLog m_logging;

}

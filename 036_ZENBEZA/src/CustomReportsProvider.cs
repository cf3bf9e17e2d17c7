using System;
using System.Data;
using System.Xml.XPath;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using ZalvaRel.CustomReports;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using ZalvaRel.Tools;
using ZENBEZA.Config;
using ZENBEZA.Utilities;


/// <summary>
/// Supplies custom reports with device details, database connections and text formatting for the
/// device in the current context.
/// </summary>
internal sealed class CustomReportsProvider : IUdCustomReportsProvider {
    /// <summary>
    /// Defines the _context.
    /// </summary>
    private readonly IUdContext _context;

    /// <summary>
    /// Defines the _log.
    /// </summary>
    private readonly IUdContextLog _log;

    /// <summary>
    /// Defines the _info.
    /// </summary>
    private readonly IUdContextInfo _info;

    /// <summary>
    /// Defines the _translator.
    /// </summary>
    private readonly IValueTranslator _translator;

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomReportsProvider"/> class.
    /// </summary>
    /// <param name="context">The context<see cref="IUdContext"/>.</param>
    public CustomReportsProvider(IUdContext context) {
        _context = context;
        _translator = _context.Resolve<IValueTranslator>();
        _info = _context.Resolve<IUdContextInfo>();
        _log = _context.Resolve<IUdContextLog>();
    }

    /// <summary>
    /// The Log.
    /// </summary>
    /// <param name="exception">The exception<see cref="Exception"/>.</param>
    void IUdCustomReportsProvider.Log(Exception exception) {
        // Only the exception message is logged, so the stack trace and inner exceptions are
        // dropped.
        _log.Log(UdLogSeverity.Error, 12129536, exception.Message);
    }

    /// <summary>
    /// The LoadPrograms.
    /// </summary>
    /// <returns>The <see cref="XPathDocument"/>.</returns>
    XPathDocument IUdCustomReportsProvider.LoadPrograms() {
        // The stream must stay open while XPathDocument reads it, so the document is built inside
        // the using block.
        using (var stream = new LoaderStream("SOFTWARE\\Unified\\CCure\\ProgramRegister")) {
            return new XPathDocument(stream);
        }
    }

    /// <summary>
    /// The GetConfiguration.
    /// </summary>
    /// <returns>The <see cref="UdPluginApi.Utilities.IUdConfiguration"/>.</returns>
    UdPluginApi.Utilities.IUdConfiguration IUdCustomReportsProvider.GetConfiguration() {
        // Report settings sit under the user's application data folder.
        return new UdConfiguration(_context.Resolve<UdPluginApi.Utilities.IUdFailureLog>(), Environment.SpecialFolder.ApplicationData, "Reports", "Reports");
    }

    /// <summary>
    /// The FormatDescription.
    /// </summary>
    /// <param name="description">The description<see cref="String"/>.</param>
    /// <returns>The <see cref="String"/>.</returns>
    string IUdCustomReportsProvider.FormatDescription(String description) {
        // The text before the first colon is the format key and each later segment is an argument.
        // For example "Key:a:b" gives key "Key" with arguments "a" and "b", and text without a
        // colon gives no arguments.
        string[] splitDescription = description.Split(new[] { ':' });
        string[] variables = new string[splitDescription.Length - 1];
        Array.Copy(splitDescription, 1, variables, 0, variables.Length);
        return CultureResources.Format(splitDescription[0], variables);
    }

    /// <summary>
    /// The FormatValue.
    /// </summary>
    /// <param name="value">The value<see cref="String"/>.</param>
    /// <param name="target">The target<see cref="String"/>.</param>
    /// <returns>The <see cref="String"/>.</returns>
    string IUdCustomReportsProvider.FormatValue(String value, String target) {
        return _translator.FormatValue(value, target);
    }

    /// <summary>
    /// The CreateDatabaseConnection.
    /// </summary>
    /// <returns>The <see cref="IDbConnection"/>.</returns>
    IDbConnection IUdCustomReportsProvider.CreateDatabaseConnection() {
        return _context.Resolve<IUdDbConnectionFactory>().CreateConnection();
    }

    /// <summary>
    /// The PrepareReportQuery.
    /// </summary>
    /// <param name="command">The command<see cref="IDbCommand"/>.</param>
    /// <param name="xPathQuery">The xPathQuery<see cref="String"/>.</param>
    void IUdCustomReportsProvider.PrepareReportQuery(IDbCommand command, String xPathQuery) {

        // Every report query gets @OID bound to the current device, so report SQL can filter on
        // it; the xPathQuery argument is not used.
        var parameter = command.AddParameter("@OID", DbType.Int32);
        parameter.Value = _info.DeviceIdentifier;

        // Prepare is called only after the parameter is added, so the prepared statement includes
        // it.
        command.Prepare();
    }

    /// <summary>
    /// The GetDeviceInfo.
    /// </summary>
    /// <param name="infoKind">The infoKind<see cref="UdCustomReportDeviceInfo"/>.</param>
    /// <returns>The <see cref="string"/>.</returns>
    string IUdCustomReportsProvider.GetDeviceInfo(UdCustomReportDeviceInfo infoKind) {
        switch (infoKind) {
        case UdCustomReportDeviceInfo.Name:
            return _info.GetDeviceDescription(false);

        // The door count request returns the controller name, the same value as the manufacturer
        // request.
        case UdCustomReportDeviceInfo.NumberOfDoors:
        case UdCustomReportDeviceInfo.Manufacturer:
            return GetControllerName();

        case UdCustomReportDeviceInfo.Protocol:
            // The protocol is reported as its numeric enum value, not as a name.
            return ((int)GetControllerVersion().Protocol).ToString();

        case UdCustomReportDeviceInfo.ReaderInterface:
            return GetControllerVersion().ToString();

        // Any other info kind returns null instead of throwing.
        default:
            return null;
        }
    }

    /// <summary>
    /// The GetControllerName.
    /// </summary>
    /// <returns>The <see cref="string"/>.</returns>
    private string GetControllerName() {
        // Each call opens its own connection, so a single report request may query the database
        // several times.
        using (IDbConnection connection = _context.Resolve<IUdDbConnectionFactory>().CreateConnection()) {
            using (IDbCommand command = connection.CreateCommand()) {
                command.CommandText = "SELECT C_Name FROM tOL_CTRL WHERE OID = @OID";

                var parameter = command.AddParameter("@OID", DbType.Int32);
                parameter.Value = _info.DeviceIdentifier;

                // ExecuteScalar returns null when no controller row matches, so ToString would
                // throw here.
                return command.ExecuteScalar().ToString();
            }
        }
    }

    /// <summary>
    /// The GetControllerVersion.
    /// </summary>
    /// <returns>The <see cref="PanelVersion"/>.</returns>
    private PanelVersion GetControllerVersion() {
        using (IDbConnection connection = _context.Resolve<IUdDbConnectionFactory>().CreateConnection()) {
            using (IDbCommand command = connection.CreateCommand()) {
                command.CommandText = "SELECT Panel_Version FROM tOL_CTRL WHERE OID = @OID";

                var parameter = command.AddParameter("@OID", DbType.Int32);
                parameter.Value = _info.DeviceIdentifier;

                // Same behaviour as above: a missing row throws before PanelVersion sees any text.
                return new PanelVersion(command.ExecuteScalar().ToString());
            }
        }
    }
}

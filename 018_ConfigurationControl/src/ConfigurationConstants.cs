using System;
using UdPluginApi.Data;

/// <summary>
/// Names the custom reports of this family use: the program list resource, the settings file and
/// the query parameter that carries the current device.
/// </summary>
internal static class PanelCustomReportsServices
{
    internal const string BookmarksDbUILocation = "SYTELOR.Config.Reports.Programs.xml";

    internal const string OrganizationName = "Reports";

    internal const string ApplicationName = "SYTELOR";

    /// <summary>The parameter the report queries name the current device by.</summary>
    internal const string ReportPropertyValueVariable = "@DeviceKey";
}

/// <summary>
/// Stored properties of a device's configuration the reports read: (group, property id).
/// </summary>
internal static class InstanceProperties
{
    internal static class DBcsServiceVersionValue
    {
        internal static readonly Tuple<string, string> Identity = Tuple.Create("DBcs", "DBcsServiceVersion");
    }
}

/// <summary>
/// The external resource card: a device type whose default visibility marks it as shown only
/// when chosen.
/// </summary>
internal static class ExternalResourceCard
{
    internal const string NO_DEFAULT_VALUE = "";
}

namespace SYTELOR.ConfigurationControl.UIEditors
{
    using SYTELOR.Config;

    /// <summary>
    /// Texts of the configuration editors, looked up by name in the family's localized texts.
    /// </summary>
    internal static class Resources
    {
        internal static string CancelButtonText => CultureResources.GetString("CancelButtonText");
    }
}

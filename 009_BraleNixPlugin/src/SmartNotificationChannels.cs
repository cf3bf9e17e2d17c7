// Joined from ZENBEZA's plug-in (040 NotificationChannels.cs and PanelUrlResolver.cs, itself joined from IXRIREL 001)
// into BraleNix's: the plug-in class registers it with its provider; BraleNix's panels are the rows of SYSTEM_T.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using BraleNix.Utilities;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

internal sealed class SmartNotificationChannels : IUdSmartNotyficationChannels
{
    private readonly IUdDbConnectionFactory dbFactory;

    internal SmartNotificationChannels(IServiceProvider provider)
    {
        this.dbFactory = provider.Resolve<IUdDbConnectionFactory>();
    }

    /// <summary>
    /// Only the URL is resolved here; the database factory is used by GetChannels.
    /// </summary>
    string IUdSmartNotyficationChannels.FormatMessage(Uri connectorAddress, string message)
    {
        return PanelUrlResolver.ResolveUrl(connectorAddress, message);
    }

    /// <summary>
    /// The firmware update address, read over the plug-in's own database factory (as IXRIREL's).
    /// </summary>
    IEnumerable<Uri> IUdSmartNotyficationChannels.GetChannels(string databaseConnectionContext)
    {
        return new PanelUrlResolver(() => dbFactory.CreateConnection()).EnumerateUrls();
    }
}

/// <summary>
/// Resolves the firmware update address the smart notifications poll (SmartNotificationChannels).
/// Its setting key, default address, query and message format are hidden in IXRIREL's and BraleNix's
/// code names none, so the address is the application setting below (no built-in default), the channel
/// is listed while the database holds a BraleNix panel, and the message is the panel's version text.
/// </summary>
internal sealed class PanelUrlResolver
{
    internal const string UpdateUrlSetting = "BraleNix.FirmwareUpdateUrl";

    private readonly Func<IDbConnection> connectionDelegate;

    internal PanelUrlResolver(Func<IDbConnection> connectionDelegate)
    {
        this.connectionDelegate = connectionDelegate;
    }

    private static Uri TryGetUri()
    {
        Uri ret;

        // Only absolute http or https addresses from the setting are accepted.
        if (Uri.TryCreate(ConfigurationManager.AppSettings[UpdateUrlSetting], UriKind.Absolute, out ret) &&
            (ret.Scheme == Uri.UriSchemeHttps || ret.Scheme == Uri.UriSchemeHttp))
        {
            return ret;
        }
        return null;
    }

    /// <summary>
    /// The panel's version text for a notification on the update address; null for another
    /// address, an empty or unparsable version.
    /// </summary>
    internal static string ResolveUrl(Uri baseUrl, string panelVersion)
    {
        Uri updateUrl = TryGetUri();
        if (updateUrl == null || !updateUrl.Equals(baseUrl) || string.IsNullOrWhiteSpace(panelVersion))
        {
            return null;
        }

        try
        {
            return new PanelVersion(panelVersion).ToString();
        }
        catch (Exception)
        {
            return null;
        }
    }

    internal IEnumerable<Uri> EnumerateUrls()
    {
        Uri updateUrl = TryGetUri();
        if (updateUrl == null) yield break;

        using (var cn = connectionDelegate())
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(*) FROM [SYSTEM_T]";

                var raw = cmd.ExecuteScalar();
                if (raw == null || raw == DBNull.Value || Convert.ToInt32(raw) == 0) yield break;

                yield return updateUrl;
            }
        }
    }
}

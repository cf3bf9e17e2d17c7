using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using ZENBEZA.Utilities;

/// <summary>
/// Resolves the firmware update address the smart notifications poll (NotificationChannels).
/// Joined from IXRIREL's PanelUrlResolver (001); its setting key, default address, query and
/// message format are hidden there and ZENBEZA's code names none, so the address is the
/// application setting below (no built-in default), the channel is listed while the database
/// holds a ZENBEZA panel, and the message is the panel's version text.
/// </summary>
internal sealed class PanelUrlResolver
{
    internal const string UpdateUrlSetting = "ZENBEZA.FirmwareUpdateUrl";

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
                cmd.CommandText = "SELECT COUNT(*) FROM [Panel]";

                var raw = cmd.ExecuteScalar();
                if (raw == null || raw == DBNull.Value || Convert.ToInt32(raw) == 0) yield break;

                yield return updateUrl;
            }
        }
    }
}

/*
 * Resolves panel-related web addresses from application settings. TryGetUri accepts only absolute
 * http or https values. For one specific key it falls back to a built-in URI, and any other key
 * gives null. EnumerateUrls yields that key's URI once, and only when a scalar query returns a
 * value. GetVersionIfMatchingUrl formats the panel version into a resource string only when the
 * base URL equals that same URI.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using IXRIREL.Utilities;

internal sealed class PanelUrlResolver
{
    private readonly Func<IDbConnection> connectionDelegate;

    internal PanelUrlResolver(Func<IDbConnection> connectionDelegate)
    {
        this.connectionDelegate = connectionDelegate;
    }

    private static Uri TryGetUri(string key)
    {
        Uri ret;

        if (
            Uri.TryCreate(ConfigurationManager.AppSettings[key], UriKind.Absolute, out ret) &&
            (ret.Scheme == Uri.UriSchemeHttps || ret.Scheme == Uri.UriSchemeHttp))
        {
            return ret;
        }

        return key == 1258794534.ToAbonentString() ? new Uri(1258794522.ToAbonentString()) : null;
    }

    private static string GetFormat(string panelVersion)
    {
        try
        {
            // An unparseable version string or a formatting failure returns null instead of
            // throwing.
            return string.Format(ResourceStrings.GetResourceText10(), new PanelVersion(panelVersion).ToString());
        }
        catch (Exception)
        {
            return null;
        }
    }

    internal static string GetVersionIfMatchingUrl(Uri baseUrl, string panelVersion)
    {
        if (!TryGetUri(1258794534.ToAbonentString()).Equals(baseUrl) || string.IsNullOrWhiteSpace(panelVersion))
        {
            return null;
        }

        return GetFormat(panelVersion);
    }

    internal IEnumerable<Uri> EnumerateUrls()
    {
        // Because this is an iterator, the connection is created only when enumeration starts. It
        // is disposed when enumeration finishes or the enumerator is disposed.
        using (var cn = connectionDelegate())
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = 1258794590.ToAbonentString();

                var raw = cmd.ExecuteScalar();
                // A null or DBNull result ends the sequence empty.
                if (raw == null || raw == DBNull.Value) yield break;

                yield return TryGetUri(1258794534.ToAbonentString());
            }
        }
    }
}

/*
 * Resolves two server endpoints, credentials and two switches from application settings once, in
 * the constructor; every field is readonly afterwards. Values are layered: looked-up defaults with
 * port 8083, then a mode setting that may swap the hosts of the default URL, then explicit URL and
 * port pairs, then a username and password pair. Each pair replaces the current values only when
 * both of its parts are valid.
 */
using System;

internal sealed class ServerConfig
{
    private readonly string primaryUrl;
    private readonly int primaryPort;
    private readonly string secondaryUrl;
    private readonly int secondaryPort;
    private readonly string userName;
    private readonly string password;
    private readonly bool ordinalEnabled;
    private readonly bool ignoreCaseEnabled;

    internal ServerConfig()
    {
        this.primaryUrl = StringLookup.GetString(282937428);
        this.primaryPort = 8083;
        this.secondaryUrl = StringLookup.GetString(282937749);
        this.secondaryPort = 8083;
        this.userName = StringLookup.GetString(282937770);
        this.password = StringLookup.GetString(282937816);
        // Both switches compare a setting with the same looked-up value; the first needs an
        // exact-case match, while the second accepts any casing. A missing setting is null and
        // gives false.
        this.ordinalEnabled = StringComparer.Ordinal.Equals(System.Configuration.ConfigurationManager.AppSettings[StringLookup.GetString(282937804)], StringLookup.GetString(282940205));
        this.ignoreCaseEnabled = StringComparer.OrdinalIgnoreCase.Equals(System.Configuration.ConfigurationManager.AppSettings[StringLookup.GetString(282937835)], StringLookup.GetString(282940205));
        var mode = System.Configuration.ConfigurationManager.AppSettings[StringLookup.GetString(282937652)];
        // Modes are matched case-sensitively with ==. Each group rewrites only the host of the
        // default URL, and Port = -1 makes UriBuilder omit an explicit port so the scheme default
        // applies. The ports stay at 8083.
        if (mode == StringLookup.GetString(282937635) || mode == StringLookup.GetString(282937684) || mode == StringLookup.GetString(282937695) || mode == StringLookup.GetString(282937665) || mode == StringLookup.GetString(282937675) || mode == StringLookup.GetString(282937696) || mode == StringLookup.GetString(282936985) || mode == StringLookup.GetString(282937022) || mode == StringLookup.GetString(282937055) || mode == StringLookup.GetString(282937033))
        {
            this.primaryUrl = new System.UriBuilder(StringLookup.GetString(282937428)){ Host = StringLookup.GetString(282936985), Port = -1 }.ToString();
            this.secondaryUrl = new System.UriBuilder(StringLookup.GetString(282937428)){ Host = StringLookup.GetString(282937022), Port = -1 }.ToString();
        }
        else if (mode == StringLookup.GetString(282937083) || mode == StringLookup.GetString(282937069) || mode == StringLookup.GetString(282936839) || mode == StringLookup.GetString(282936889) || mode == StringLookup.GetString(282936920))
        {
            this.primaryUrl = new System.UriBuilder(StringLookup.GetString(282937428)){ Host = StringLookup.GetString(282936889), Port = -1 }.ToString();
            this.secondaryUrl = new System.UriBuilder(StringLookup.GetString(282937428)){ Host = StringLookup.GetString(282936920), Port = -1 }.ToString();
        }
        else if (mode == StringLookup.GetString(282936955) || mode == StringLookup.GetString(282936937) || mode == StringLookup.GetString(282937221))
        {
            // This group points both URLs at the same host.
            this.primaryUrl = new System.UriBuilder(StringLookup.GetString(282937428)){ Host = StringLookup.GetString(282937221), Port = -1 }.ToString();
            this.secondaryUrl = new System.UriBuilder(StringLookup.GetString(282937428)){ Host = StringLookup.GetString(282937221), Port = -1 }.ToString();
        }

        var url1 = ReadHttpsUrl(StringLookup.GetString(282937252));
        var port1 = ReadPort(StringLookup.GetString(282937307));
        // A valid URL with a missing or invalid port is ignored, and so is a valid port without a
        // valid URL.
        if (!string.IsNullOrWhiteSpace(url1) && port1 >= 0)
        {
            this.primaryUrl = url1;
            this.primaryPort = port1;
        }

        var url2 = ReadHttpsUrl(StringLookup.GetString(282937340));
        var port2 = ReadPort(StringLookup.GetString(282937107));
        if (!string.IsNullOrWhiteSpace(url2) && port2 >= 0)
        {
            this.secondaryUrl = url2;
            this.secondaryPort = port2;
        }

        var userNameSetting = System.Configuration.ConfigurationManager.AppSettings[StringLookup.GetString(282937140)];
        var passwordSetting = System.Configuration.ConfigurationManager.AppSettings[StringLookup.GetString(282937131)];
        if (!string.IsNullOrWhiteSpace(userNameSetting) && !string.IsNullOrWhiteSpace(passwordSetting))
        {
            this.userName = userNameSetting;
            this.password = passwordSetting;
        }
    }

    internal string GetPrimaryUrl()
    {
        return this.primaryUrl;
    }
    internal int GetPrimaryPort()
    {
        return this.primaryPort;
    }
    internal string GetSecondaryUrl()
    {
        return this.secondaryUrl;
    }
    internal int GetSecondaryPort()
    {
        return this.secondaryPort;
    }
    internal string GetUserName()
    {
        return this.userName;
    }
    internal string GetPassword()
    {
        return this.password;
    }
    internal bool IsOrdinalEnabled()
    {
        return this.ordinalEnabled;
    }
    internal bool IsIgnoreCaseEnabled()
    {
        return this.ignoreCaseEnabled;
    }
    /// <summary>
    /// Returns the setting exactly as written only if it is an absolute https URI with no user info
    /// and no port other than the default. For example, a value with :8443 is rejected, while one
    /// with no port or with :443 is accepted. Anything else, including a missing setting, yields
    /// null.
    /// </summary>
    private static string ReadHttpsUrl(string key)
    {
        var value = System.Configuration.ConfigurationManager.AppSettings[key];
        System.Uri url;
        if (!System.Uri.TryCreate(value, System.UriKind.Absolute, out url) || url.Scheme != System.Uri.UriSchemeHttps || (url.Port != -1 && !url.IsDefaultPort) || !string.IsNullOrEmpty(url.UserInfo) || string.IsNullOrEmpty(url.PathAndQuery))
            return null;
        return url.OriginalString;
    }

    /// <summary>
    /// Accepts 1 to 65535, so 8083 is kept, while 0, 70000, non-numeric text or a missing setting
    /// give -1, which the constructor treats as invalid.
    /// </summary>
    private static int ReadPort(string key)
    {
        var str = System.Configuration.ConfigurationManager.AppSettings[key];
        int value;
        if (!int.TryParse(str, out value) || value <= 0 || value > 65535)
            return -1;
        return value;
    }
}

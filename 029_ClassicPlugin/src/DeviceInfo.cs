/// <summary>
/// Holds a version, an identifier and a detail string, and exposes them through explicit interface
/// properties. DisplayIdentifier and Version both return the version unchanged, while
/// SystemIdentifier and CustomIdentifier are derived through BuildCustomIdentifier.
/// </summary>
internal sealed class DeviceInfo : UdPluginApi.Plugin.IUdDeviceInfo, System.IDisposable, UdPluginApi.Plugin.IUdCustomDeviceInfo
{
    private readonly string version;

    private readonly string identifier;

    private readonly string detail;

    internal DeviceInfo(string version, string identifier, string detail)
    {
        this.version = version;
        this.identifier = identifier;
        this.detail = detail;
    }

    string UdPluginApi.Plugin.IUdDeviceInfo.SystemIdentifier
    {
        get
        {
            // The version must have at least four characters, or Append throws; for example,
            // version "1234567" gives "1234@" followed by the custom identifier.
            return new System.Text.StringBuilder().Append(version, 0, 4).Append('@').Append(BuildCustomIdentifier()).ToString();
        }
    }

    string UdPluginApi.Plugin.IUdDeviceInfo.DisplayIdentifier
    {
        get
        {
            return version;
        }
    }

    string UdPluginApi.Plugin.IUdDeviceInfo.Model
    {
        get
        {
            // Only the first character of the version reaches the format string, so an empty
            // version makes Substring throw.
            return string.Format(StringLookup.kt(2076190130), version.Substring(0, 1));
        }
    }

    string UdPluginApi.Plugin.IUdDeviceInfo.Version
    {
        get
        {
            return version;
        }
    }

    string UdPluginApi.Plugin.IUdCustomDeviceInfo.CustomIdentifier
    {
        get
        {
            return BuildCustomIdentifier();
        }
    }

    void System.IDisposable.Dispose()
    {
        System.GC.SuppressFinalize(this);
    }

    private string BuildCustomIdentifier()
    {
        // A null or empty identifier is returned as is; otherwise a constant part is appended,
        // then the detail, or a second constant when the detail is null or empty.
        if (!string.IsNullOrEmpty(identifier))
        {
            return identifier + StringLookup.kt(2076195194) + (string.IsNullOrEmpty(detail) ? StringLookup.kt(2076195234) : detail);
        }
        return identifier;
    }
}

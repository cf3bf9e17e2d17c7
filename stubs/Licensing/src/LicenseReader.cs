// Stand-in for the licensing library, which is not in the tree and not served: it always refuses.

using System;

/// <summary>
/// The feature tiers a device licence grants, lowest first (038's PanelPollingSession compares them
/// by order).
/// </summary>
public enum LicenseTier
{
    Basic,
    Standard,
    Advanced,
    Full
}

/// <summary>
/// Reads the tier a device's licence grants from the device's password. This stand-in finds no
/// licence: reading refuses.
/// </summary>
public sealed class LicenseReader
{
    private readonly string devicePassword;

    public LicenseReader(string devicePassword)
    {
        this.devicePassword = devicePassword;
    }

    public LicenseTier ReadTier()
    {
        throw new UnauthorizedAccessException("No licence: the device's features are not licensed.");
    }
}

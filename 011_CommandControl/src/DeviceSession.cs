using System.Collections.Generic;

/// <summary>
/// The diagnostics the panel's control definition offers for the open command and control view.
/// </summary>
internal sealed class DeviceSession
{
    private readonly ICollection<string> diagnosticsItems;

    internal DeviceSession(ICollection<string> diagnosticsItems)
    {
        this.diagnosticsItems = diagnosticsItems;
    }
}

internal static class ObserverFactory
{
    internal static DeviceSession CreateSession(ICollection<string> diagnosticsItems)
    {
        return new DeviceSession(diagnosticsItems);
    }
}

// The model-name lists of PanelPollingSession, in a file of their own: PanelConnection's IsSupportedSYTELOR reads
// them, and the polling session (PanelPollingSession.cs) its supported firmware.
using System.Collections.Generic;

internal sealed partial class PanelPollingSession
{
    internal static IEnumerable<string> AllModelNames()
    {
        yield return StringResolver.Lookup(1061039137);
        yield return StringResolver.Lookup(1061039123);
        yield return StringResolver.Lookup(1061039109);
        yield return StringResolver.Lookup(1061039223);
        yield return StringResolver.Lookup(1061039081);
        yield return StringResolver.Lookup(1061039067);
        yield return StringResolver.Lookup(1061039053);
        yield return StringResolver.Lookup(1061039167);
    }

    /// <summary>
    /// Получить список поддерживаемых на данный момент версией плагина ПО ЦП.
    /// </summary>
    internal static IEnumerable<string> SupportedModelNames()
    {
        yield return StringResolver.Lookup(1061039081);
        yield return StringResolver.Lookup(1061039067);
        yield return StringResolver.Lookup(1061039053);
        yield return StringResolver.Lookup(1061039167);
    }
}

/*
 * Writes a Devices or Data diagnostics report to an XmlWriter, with int progress and completion
 * callbacks, and returns an IDisposable.
 */
using System;
using System.Xml;

namespace IXRIREL.Utilities
{
    public enum DiagnosticsReportType
    {
        None,
        Devices,
        Data
    }

    public interface IDiagnostics : IPanelControl
    {
        IDisposable StartDiagnostics(DiagnosticsReportType type, XmlWriter report, Action<int> progress, Action<int> completed);
    }
}

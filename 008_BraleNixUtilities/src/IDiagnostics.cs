using System;
using System.Xml;
using UdPluginApi.Controls;

namespace BraleNix.Utilities
{
    public interface IDiagnostics : IPanelControl, IDisposable
    {
        /// <summary>
        /// The returned IDisposable is the handle for the running report; the two callbacks receive
        /// int values.
        /// </summary>
        IDisposable StartDiagnostics(DiagnosticsReportType type, XmlWriter report, Action<int> progress, Action<int> completed);
    }
}

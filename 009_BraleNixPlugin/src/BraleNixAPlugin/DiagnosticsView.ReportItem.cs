// The accessor halves of DiagnosticsView.ReportItem that no file of the tree holds (its fields and
// callers are in DiagnosticsView.cs): the report element and the label it is built with.
using BraleNix.CommandControl;

namespace BraleNixAPlugin
{
    public partial class DiagnosticsView
    {
        internal sealed partial class ReportItem
        {
            private void SetReportElement(DiagnosticReportElement element) => this.reportElement = element;

            private void SetDisplayText(string text) => this.displayText = text;

            internal DiagnosticReportElement GetReportElement() => this.reportElement;

            private string GetDisplayText() => this.displayText;
        }
    }
}

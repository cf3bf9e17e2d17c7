namespace ZENBEZA.Plugin.Forms
{
    // The rest of DiagnosticsView's ReportItem, written from its calls (as BraleNix 009's
    // DiagnosticsView.ReportItem.cs holds its own): the item's element and name, set once and read by
    // the view.
    public partial class DiagnosticsView
    {
        internal sealed partial class ReportItem
        {
            internal ZENBEZA.CommandControl.DiagnosticReportElement GetElement() => _element;

            private void GetElement(ZENBEZA.CommandControl.DiagnosticReportElement element) => _element = element;

            internal string GetName() => _name;

            private void GetName(string name) => _name = name;
        }
    }
}

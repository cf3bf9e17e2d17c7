/*
 * Lists report kinds; Xml, Html, HtmlReport and XmlReport reuse the numbers 1 to 4.
 */
namespace UdPluginApi.Data
{
    public enum UdReportType
    {
        None,
        XML,
        HTML,
        HtmlCompareReport,
        XmlCompareReport,
        Edit,
        Xml = XML,
        Html = HTML,
        HtmlReport = HtmlCompareReport,
        XmlReport = XmlCompareReport
    }
}

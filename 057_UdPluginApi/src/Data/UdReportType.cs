namespace UdPluginApi.Data
{
    /// <summary>
    /// None is zero.
    /// </summary>
    public enum UdReportType
    {
        None,
        XML,
        HTML,
        HtmlCompareReport
    }
}

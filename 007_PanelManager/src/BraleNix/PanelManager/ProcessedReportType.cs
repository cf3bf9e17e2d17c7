/*
 * Selects which builder PluginReportsPostprocessor.Process creates: xml or html.
 */
namespace BraleNix.PanelManager
{
	public enum ProcessedReportType
	{
		xml,
		html
	}
}

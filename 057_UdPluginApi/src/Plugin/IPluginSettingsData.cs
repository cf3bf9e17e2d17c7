/*
 * Holds the XML and HTML report locations and validates the settings.
 */
namespace UdPluginApi.Plugin
{
    public interface IPluginSettingsData
    {
        string xmlReportsLocation { get; set; }
        string htmlReportsLocation { get; set; }
        bool Validate();
    }
}

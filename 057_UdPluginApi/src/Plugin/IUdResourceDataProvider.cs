using UdPluginApi.Data;

namespace UdPluginApi.Plugin
{
    /// <summary>
    /// Interface providing device information for presenting device data in graphical
    /// user interface. 
    /// </summary>
    public interface IUdResourceDataProvider
    {
        /// <summary>
        /// Gets documented types of device properties.
        /// </summary>
        object Get(UdResourceDataType dataType, int resourceIdentifier);
    }
}

/*
 * Returns a default parameter value by name through an indexer.
 */
namespace UdPluginApi.Plugin
{
    public interface IUdDefaultParameters
    {
        string this[string name] { get; }
    }
}

/*
 * Exposes plugin data as untyped objects looked up by string name.
 */
namespace UdPluginApi.Plugin
{
    public interface IUdPluginDataAccess
    {
        object this[string name] { get; }
    }
}

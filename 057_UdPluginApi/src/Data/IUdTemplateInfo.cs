/*
 * Describes a named template whose content Load returns as a Stream.
 */
using System.IO;

namespace UdPluginApi.Data
{
    public interface IUdTemplateInfo
    {
        string Name { get; }
        string Description { get; }
        Stream Load();
    }
}

/*
 * Maps scheduler command names to integer identifiers and back. Connection parameters can be read
 * from an XML node into IUdConfigurationParameters, or from a string into a plain dictionary.
 */
using System.Collections.Generic;
using System.Xml;
using UdPluginApi.Data;

namespace UdPluginApi.Plugin
{
    public interface IUdSchedulerInfo 
    {
        int GetCommandIdentifier(string name);

        string GetCommandName(int id);

        IUdConfigurationParameters GetConnectionParameters(XmlNode node);

        Dictionary<string, string> GetConnectionParameters(string parameters);
    }
}

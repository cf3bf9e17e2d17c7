/*
 * Configures command parameters as bytes and reads or writes them as XML.
 */
using System.Xml;

namespace UdPluginApi.Plugin
{
    public interface IUdCommandConfiguration
    {
        byte[] Configure(byte[] input, params object[] args);
        byte[] ReadParameters(XmlNode node);
        void WriteParameters(XmlWriter writer, byte[] parameters);
    }
}

/*
 * Holds one scheduled device's connection string and panel code, taken from an XML "device" node
 * through the plugin's IUdSchedulerInfo and written back out as XML elements. The node constructor
 * and WriteXml both go through the same plugin. A Device built with the parameterless constructor
 * has no plugin, so it can only write its PanelId. Status is derived from PanelId, so any path
 * that leaves the panel code empty marks the device Invalid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using RalroLin.Api;
using UdPluginApi.Plugin;
using ZalvaRel.IoC;

namespace Scheduler.Config
{
    public enum TaskNodeStatus
    {
        Valid,
        Invalid
    }

    public class Device : IXmlSerializable
    {
        private readonly PluginData _plugin;
        private string _connectionParameters;
        private int _id;
        private string _panelId;

        public Device(PluginData plugin)
        {
            _plugin = plugin;
        }

        public Device(PluginData plugin, XmlNode node)
            : this(plugin)
        {
            // The node is parsed only when the plugin resolves a scheduler interface and the
            // element is named device in any letter case; otherwise both properties stay null.
            if (plugin.TryResolve(out IUdSchedulerInfo pluginResolved) && pluginResolved != null && node.Name.Equals("device", StringComparison.InvariantCultureIgnoreCase))
            {
                var parameters = pluginResolved.GetConnectionParameters(node);
                ConnectionParameters = parameters.ConnectionString;
                PanelId = parameters.AccountCode;
            }
        }

        [Obsolete("This default constructor is left only for serialization purposes")]
        public Device()
        {
        }

        [XmlIgnore]
        public string ConnectionParameters
        {
            get => _connectionParameters;
            set => _connectionParameters = value;
        }

        [XmlIgnore]
        public int Id
        {
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// Invalid when no panel code was read (e.g. from a node the plugin could not take).
        /// </summary>
        [XmlIgnore]
        public TaskNodeStatus Status => string.IsNullOrEmpty(PanelId) ? TaskNodeStatus.Invalid : TaskNodeStatus.Valid;

        [XmlElement(ElementName = "PanelId")]
        public string PanelId
        {
            get => _panelId;
            set => _panelId = value;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
        }

        public void WriteXml(XmlWriter writer)
        {
            // The null-conditional covers the parameterless constructor, where _plugin is null.
            // With no connection string or no plugin, only the PanelId element is written.
            // Otherwise each key/value pair that the plugin derives from the connection string
            // becomes one element, and PanelId appears only if the plugin returns it among those
            // pairs.
            var pluginResolved = _plugin?.Resolve<IUdSchedulerInfo>();
            if (string.IsNullOrEmpty(ConnectionParameters) || pluginResolved == null)
            {
                writer.WriteElementString("PanelId", _panelId);
                return;
            }

            var parameters = pluginResolved.GetConnectionParameters(ConnectionParameters);
            foreach (KeyValuePair<string, string> param in parameters)
            {
                writer.WriteElementString(param.Key, param.Value);
            }
        }
    }
}

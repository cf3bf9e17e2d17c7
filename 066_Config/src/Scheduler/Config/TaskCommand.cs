/*
 * Describes one plugin command: its text, hint, image, identifier and owning plugin type, all
 * copied from an IUdCommandInfo. When the info also implements IUdCommandConfiguration, it is
 * kept. The command can then read and write its parameters as XML and offers that interface's
 * Configure as a delegate.
 */
using System;
using System.Drawing;
using System.Xml;
using UdPluginApi.Plugin;

namespace Scheduler.Config
{
    public class TaskCommand
    {
        private readonly IUdCommandConfiguration _commandConfig;
        private ActionConfigurationDelegate _configure;
        private string _description;
        private Image _icon;
        private int _identifier;
        private string _name;
        private int _pluginIdentifier;
        private Guid _pluginType;

        public TaskCommand(IUdCommandInfo info, Guid pluginType, Image image)
        {
            Name = info.Text;
            Description = info.Hint;
            Icon = image;
            Identifier = info.Identifier; //module Id
            PluginType = pluginType;
            // GetParameters, and WriteParameters with non-null parameters, use this field, so they
            // work only for commands built from an IUdCommandConfiguration.
            _commandConfig = info as IUdCommandConfiguration;
            if (_commandConfig != null)
            {
                Configure = _commandConfig.Configure;
            }
        }

        public byte[] GetParameters(XmlNode node)
        {
            return _commandConfig.ReadParameters(node);
        }

        public void WriteParameters(XmlWriter writer, byte[] parameters)
        {
            // Null parameters write nothing, so an action without parameters yields only its Name
            // element.
            if (parameters != null)
            {
                _commandConfig.WriteParameters(writer, parameters);
            }
        }

        /// <summary>
        /// The command's configuration dialog; null when the command has no configuration.
        /// </summary>
        public ActionConfigurationDelegate Configure
        {
            get => _configure;
            set => _configure = value;
        }

        public string Description
        {
            get => _description;
            set => _description = value;
        }

        public Image Icon
        {
            get => _icon;
            set => _icon = value;
        }

        public int Identifier
        {
            get => _identifier;
            set => _identifier = value;
        }

        /// <summary>
        /// Identifier 5 with a plugin type Guid gives "5:" followed by the Guid in its default
        /// hyphenated form, which keeps keys distinct across plugins that reuse ids.
        /// </summary>
        public string ImageKey => Identifier + ":" + PluginType;

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public int PluginIdentifier
        {
            get => _pluginIdentifier;
            set => _pluginIdentifier = value;
        }

        public Guid PluginType
        {
            get => _pluginType;
            set => _pluginType = value;
        }
    }
}

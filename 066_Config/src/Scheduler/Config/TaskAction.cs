/*
 * Represents one action in a scheduled task: a plugin command identified by number and by name,
 * plus its serialized parameters. It is built either from explicit values or from a Module XML
 * node. In both cases the matching TaskCommand is looked up in a CommandDictionary freshly built
 * from this action's plugin, and that TaskCommand then reads, edits and writes the parameters.
 * Type is derived from whether the lookup found a command.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using RalroLin.Api;
using UdPluginApi.Plugin;
using ZalvaRel.IoC;

namespace Scheduler.Config
{
    public enum TaskActionType
    {
        Valid,
        Invalid
    }

    public class TaskAction : IXmlSerializable
    {
        private readonly PluginData _plugin;
        private int _identifier;
        private string _nameIdentifier;
        private byte[] _parameters;
        private TaskCommand _command;

        public TaskAction()
        {
        }

        public TaskAction(int id, PluginData plugin, byte[] parameters)
        {
            _plugin = plugin;
            Identifier = id;
            Parameters = parameters;
            var moduleInfo = plugin.Resolve<IUdSchedulerInfo>();
            // The name comes from the plugin by id, and the command lookup uses the same id, so an
            // unknown id leaves Command null and Type Invalid.
            NameIdentifier = moduleInfo.GetCommandName(Identifier);
            Command = GetCommandsDictionary().GetCommandById(GetPluginType(), id);
        }

        /// <summary>
        /// check and configure the current action
        /// </summary>
        /// <param name="node"></param>
        public TaskAction(XmlNode node, PluginData plugin)
        {
            _plugin = plugin;

            if (plugin.TryResolve(out IUdSchedulerInfo pluginResolved) && pluginResolved != null)
            {
                if (node.Name.Equals("Module", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Parameters are decoded with whatever Identifier is set so far, so the Name
                    // child must come before the Parameters child; otherwise the lookup uses
                    // Identifier 0.
                    foreach (XmlNode nodeChild in node.ChildNodes)
                    {
                        if (nodeChild.Name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
                        {
                            Identifier = pluginResolved.GetCommandIdentifier(nodeChild.InnerText);
                            NameIdentifier = pluginResolved.GetCommandName(Identifier);
                        }
                        else if (nodeChild.Name.Equals("Parameters", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // GetCommandParameters returns null when no command matches the plugin
                            // type and identifier.
                            Parameters = GetCommandsDictionary().GetCommandParameters(GetPluginType(), Identifier, nodeChild);
                        }
                    }
                }

                Command = GetCommandsDictionary().GetCommandById(GetPluginType(), Identifier);
            }
        }

        private Guid GetPluginType()
        {
            return _plugin.PluginType;
        }

        private CommandDictionary GetCommandsDictionary()
        {
            // Each call builds a new dictionary, loading every command and its image from the
            // plugin again. The XML constructor can do this more than once.
            return new CommandDictionary(Enumerable.Repeat(_plugin, 1));
        }

        public void RunConfiguration()
        {
            if (Command?.Configure != null)
            {
                // The result replaces the stored parameters; commands without a configuration
                // delegate leave them unchanged.
                Parameters = Command.Configure(Parameters);
            }
        }

        [XmlIgnore]
        public int Identifier
        {
            get => _identifier;
            set => _identifier = value;
        }

        [XmlElement(ElementName = "Id")]
        public string NameIdentifier
        {
            get => _nameIdentifier;
            set => _nameIdentifier = value;
        }

        [XmlIgnore]
        public byte[] Parameters
        {
            get => _parameters;
            set => _parameters = value;
        }

        /// <summary>
        /// Invalid when the identifier is not among the plugin's commands.
        /// </summary>
        [XmlIgnore]
        public TaskActionType Type => Command == null ? TaskActionType.Invalid : TaskActionType.Valid;

        [XmlIgnore]
        public TaskCommand Command
        {
            get => _command;
            set => _command = value;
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
            // Command must be set, that is, Type must be Valid. The parameters are written only
            // when they are not null.
            writer.WriteElementString("Name", NameIdentifier);
            Command.WriteParameters(writer, Parameters);
        }
    }
}

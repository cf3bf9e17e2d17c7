using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Scheduler.Config
{
    using RalroLin.Api;
    using UdPluginApi.Plugin;
    using ZalvaRel.IoC;

    /// <summary>
    ///     Commands (tasks) dictionary do get the plugins
    /// </summary>
    public class CommandDictionary : List<TaskCommand>
    {
        /// <summary>
        ///     Construtor
        /// </summary>
        public CommandDictionary(IEnumerable<PluginData> plugins)
        {
            foreach (PluginData plugin in plugins)
            {
                // Only commands that are scheduler info or carry their own configuration are kept;
                // other commands the plugin offers never reach the dictionary.
                IEnumerable<IUdCommandInfo> schedulerPluginCommands = plugin.Resolve<IUdActivator>().GetCommandsInfo().Where(info => info is IUdSchedulerInfo || info is IUdCommandConfiguration).ToArray();
                var resourceDataProvider = plugin.Resolve<IUdResourceDataProvider>();
                foreach (IUdCommandInfo info in schedulerPluginCommands)
                {
                    // One entry per command and plugin; the icon is loaded here once, so the
                    // dictionary holds the images for its lifetime.
                    this.Add(new TaskCommand(info, plugin.PluginType, resourceDataProvider.LoadCommandImage(info)));
                }
            }
        }

        /// <summary>
        ///     Check the presence of a specific command in the dictionary
        /// </summary>
        /// <param name="pluginType">The identification of the plugin this command is for</param>
        /// <param name="commandIdentifier">The command identifier</param>
        public bool ContainsCommand(Guid pluginType, int commandIdentifier)
        {
            // Exactly one match counts as present; a duplicate identifier within the same plugin
            // makes this false even though GetCommandById would still return the first one.
            TaskCommand[] targetCommand = this.Where(command => command.PluginType == pluginType && command.Identifier == commandIdentifier).ToArray();
            return targetCommand.Length == 1;
        }


        /// <summary>
        ///     Get a command by its identifier
        /// </summary>
        /// <param name="pluginType">The identification of the plugin this command belongs to</param>
        /// <param name="commandIdentifier">The command identifier</param>
        /// <returns>The command requested</returns>
        public TaskCommand GetCommandById(Guid pluginType, int commandIdentifier)
        {
            // Returns null when no command matches; with duplicates the first added wins.
            return this.Where(command => command.PluginType == pluginType && command.Identifier == commandIdentifier).FirstOrDefault();
        }


        /// <summary>
        ///     Get the XMLNode of a command
        /// </summary>
        /// <param name="pluginType">The identification of the plugin this command belongs to</param>
        /// <param name="commandIdentifier">The command identifier</param>
        /// <param name="node">A command node</param>
        /// <returns>A byte array with the command parameters</returns>
        public byte[] GetCommandParameters(Guid pluginType, int commandIdentifier, XmlNode node)
        {
            TaskCommand command = GetCommandById(pluginType, commandIdentifier);
            if (command != null)
            {
                return command.GetParameters(node);
            }
            else
            {
                // An unknown command yields null parameters rather than an exception, so callers
                // must accept a null array.
                return null;
            }
        }

        /// <summary>
        ///     Get a list of commands by type
        /// </summary>
        /// <param name="pluginType">The identification of the plugin these commands belong to (null to get all of them)</param>
        public List<TaskCommand> GetCommands(Guid? pluginType)
        {
            // A null plugin type returns a copy of every command, so callers may change the list
            // without touching the dictionary.
            if (pluginType == null) { return this.ToList(); }
            return this.Where(command => command.PluginType == pluginType).ToList();
        }


        /// <summary>
        /// Builds one line per known action; actions whose command is not found are skipped
        /// silently, so an empty list or no matches gives an empty string.
        /// </summary>
        internal string GetDescriptions(Guid pluginType, List<TaskAction> actions)
        {
            string returnValue = string.Empty;
            foreach (TaskAction taskAction in actions)
            {
                TaskCommand command = GetCommandById(pluginType, taskAction.Identifier);
                if (command != null)
                {
                    // Multi-line hints are flattened, so each command occupies exactly one line of
                    // the result, e.g. "Read\r\nlog" becomes "Read - log".
                    string commandDescription = command.Description.Replace(Environment.NewLine, " - ");
                    returnValue += commandDescription + Environment.NewLine;
                }
            }
            return returnValue;
        }
    }
}

using System;

namespace Scheduler.Control
{
    /// <summary>
    /// A plugin as listed in the wizard's plugin type box: shown by its display name.
    /// </summary>
    public class PluginEntry
    {
        private readonly Guid pluginType;
        private readonly int pluginIdentifier;
        private readonly string displayName;

        public PluginEntry(Guid pluginType, int pluginIdentifier, string displayName)
        {
            this.pluginType = pluginType;
            this.pluginIdentifier = pluginIdentifier;
            this.displayName = displayName;
        }

        public Guid GetPluginType()
        {
            return this.pluginType;
        }

        /// <summary>
        /// The panel type the plugin's panels carry (AlarmPanel.Type): the plugin identifier.
        /// </summary>
        public int GetEventPanelCategoryId()
        {
            return this.pluginIdentifier;
        }

        public override string ToString()
        {
            return this.displayName;
        }
    }
}

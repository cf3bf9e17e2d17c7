using System;

namespace Minetec
{
    /// <summary>
    /// Constants fixing this plugin's identity and version in the system.
    /// </summary>
    static class UdPlugin
    {
        /*
          You should set the following values for each plugin that you create, so that your plugin has
          a unique identity in the system. the value "Class" must be a uuid that is generated during 
          the code setup. Each "class" has a certain API that it implements. All plugins that share the
          same "class" must implement the same API. 
        */

        internal const string Class = "afff4abe-bc41-43f8-bd27-60bbd039f467";

        // Version number of the plugin. 
        internal const string Version = "0.16";

        /// <summary>
        /// Appended to a name to give the plugin's database schema; changing it points the plugin
        /// at a different schema name.
        /// </summary>
        internal const string DBSuffix = "_Application";
    }
}

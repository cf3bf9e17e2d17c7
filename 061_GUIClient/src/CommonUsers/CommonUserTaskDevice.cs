/*
 * Holds the fixed settings of one device used by a common-user task: its id, plugin type, name,
 * connection parameters, account and site. It turns them into a Device bound to the running plugin
 * whose identifier equals the stored type. All values are set once in the constructor.
 */
using System;
using System.Linq;
using Scheduler.Config;
using RalroLin.Api;

namespace GUIClient.CommonUsers
{
    class CommonUserTaskDevice
    {
        private readonly int id;
        private readonly int type;
        private readonly string deviceName;
        private readonly string connectionParameters;
        private readonly string account;
        private readonly string siteName;

        internal CommonUserTaskDevice(int id, int type, string deviceName, string connectionParameters, string account, string siteName)
        {
            this.id = id;
            this.type = type;
            this.deviceName = deviceName;
            this.connectionParameters = connectionParameters;
            this.account = account;
            this.siteName = siteName;
        }

        internal int PluginType
        {
            get
            {
                return this.type;
            }
        }

        internal string DeviceName
        {
            get
            {
                return this.deviceName;
            }
        }

        internal string Account
        {
            get
            {
                return this.account;
            }
        }

        internal string SiteName
        {
            get
            {
                return this.siteName;
            }
        }

        /// <summary>
        /// Single throws if no running plugin, or more than one, has this identifier. The account
        /// becomes the device's PanelId.
        /// </summary>
        internal Device GetDevice(IRunningPlugins plugins)
        {
            return new Device(plugins.Single(p => p.PluginIdentifier == this.type))
            {
                Id = this.id,
                ConnectionParameters = this.connectionParameters,
                PanelId = this.account,
            };
        }
    }
}

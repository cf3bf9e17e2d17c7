/*
 * Dispatches application queries by GUID. Only the call-device query id is handled; it builds a
 * CallDeviceCommand from the stored plugins, the database factory and the main form's panel
 * explorer.
 */
namespace GUIClient.Query
{
    using System;
    using Newtonsoft.Json;
    using RalroLin.Api;
    using UdPluginApi.Framework;

    internal class ApplicationQuery : IApplicationQuery
    {
        private const string QueryCallDeviceCommand = "6F3CF2AD-C092-4151-B48C-D6DA0E0489F0";
        private readonly IRunningPlugins plugins;
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly GUIClient.Api.IWorkingMainForm workingMainForm;

        internal ApplicationQuery(IRunningPlugins plugins, IUdDbConnectionFactory appDbFactory, GUIClient.Api.IWorkingMainForm workingMainForm)
        {
            this.plugins = plugins;
            this.appDbFactory = appDbFactory;
            this.workingMainForm = workingMainForm;
        }

        string IApplicationQuery.Run(Guid id, string args)
        {
            // Any other id, or a main form that has no panel explorer, yields null.
            if (id == new Guid(QueryCallDeviceCommand))
            {
                if (!this.workingMainForm.TryGetPanelExplorer(out var panelExplorer))
                {
                    return null;
                }

                // A new command is created for each call, so no state carries over between
                // queries.
                return new CallDeviceCommand(this.plugins, this.appDbFactory, panelExplorer).Run(args);
            }

            return null;
        }
    }
}

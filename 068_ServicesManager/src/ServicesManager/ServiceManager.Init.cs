using System;
using System.Configuration;
using System.ServiceModel.Configuration;
using RalroLin.Api;
using UdPluginApi.Utilities.Dbg;

namespace ServicesManager
{
    public sealed partial class ServiceManager
    {
        /// <summary>
        /// Name under which the generated proxy's contract appears in the client section of a
        /// program's configuration.
        /// </summary>
        private const string ContractConfigurationName = "CommunicationService.IPanelConnection";

        /// <summary>
        /// Creates one connection for each communication-service endpoint in the client section of
        /// the given configuration.
        /// </summary>
        ServiceinitResult IServiceManager.Init(IAppType appType, Configuration config, EventHandler channelFaultedEvent)
        {
            ServiceModelSectionGroup serviceModel = ServiceModelSectionGroup.GetSectionGroup(config);
            if (serviceModel == null)
            {
                return ServiceinitResult.NoServicesDefined;
            }

            ServiceinitResult result = ServiceinitResult.NoServicesDefined;
            foreach (ChannelEndpointElement endpoint in serviceModel.Client.Endpoints)
            {
                if (endpoint.Contract != ContractConfigurationName || endpoint.Address == null)
                {
                    continue;
                }

                var service = new ServiceConnection(this.callback, endpoint.Address.ToString(), this.traceStatistic);
                if (this.statusChangedHandler != null)
                {
                    service.StatusChanged += this.statusChangedHandler.Invoke;
                }

                if (channelFaultedEvent != null)
                {
                    service.AddFaultedHandler(channelFaultedEvent);
                }

                this.services.TryAdd(service.Address, service);
                result = ServiceinitResult.OK;
            }

            return result;
        }
    }
}

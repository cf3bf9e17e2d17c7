using System;
using System.Configuration;
using System.ServiceModel.Configuration;
using LicensingModels;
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
        /// Reads the licence's number of services for the application type (the application type when
        /// it is a number, otherwise the downloader type the database names) and connects up to that
        /// many.
        /// </summary>
        ServiceinitResult IServiceManager.Init(IAppType appType, Configuration config, EventHandler channelFaultedEvent)
        {
            if (!int.TryParse(appType.Value, out int downloaderType))
            {
                downloaderType = this.environmentInfo.DownloaderTypeDB;
            }

            return this.Init(Licensing.GetModelLimits(this.dbConnectionFactory.CreateConnection, downloaderType).NumOfServices, config, channelFaultedEvent);
        }

        /// <summary>
        /// Creates one connection for each communication-service endpoint in the client section of
        /// the given configuration, up to the licensed number of services; when there are more, the
        /// rest are not connected and the limit is returned.
        /// </summary>
        internal ServiceinitResult Init(int licensedServices, Configuration config, EventHandler channelFaultedEvent)
        {
            ServiceModelSectionGroup serviceModel = ServiceModelSectionGroup.GetSectionGroup(config);
            if (serviceModel == null)
            {
                return ServiceinitResult.NoServicesDefined;
            }

            ServiceinitResult result = ServiceinitResult.NoServicesDefined;
            int connected = 0;
            foreach (ChannelEndpointElement endpoint in serviceModel.Client.Endpoints)
            {
                if (endpoint.Contract != ContractConfigurationName || endpoint.Address == null)
                {
                    continue;
                }

                if (connected >= licensedServices)
                {
                    return ServiceinitResult.ServiceLimitReached;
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
                connected++;
                result = ServiceinitResult.OK;
            }

            return result;
        }
    }
}

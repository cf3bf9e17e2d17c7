using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using ServicesManager;

namespace GUIClient.Api
{
    /// <summary>
    /// The client's view of the configured communication services.
    /// </summary>
    internal interface IGuiServiceManager : IEnumerable<ICommunicationServiceClientData>
    {
        ServiceinitResult Init(IAppType appType, Configuration config, EventHandler channelFaultedEvent);

        Task<Tuple<ICommunicationService, int>> GetPreferedServiceAsync();

        ICommunicationService GetCommunicationServiceById(int serviceId);

        int GetServiceId(object channel);

        Task<int> GetServiceWithPSTNDefinedAsync(string networkId);

        Task<int> GetServiceWithTDA75DefinedAsync();

        Task<string[]> GetAvailableModemNetworkIdentifiersAsync();

        Task<IEnumerable<ICommunicationServiceClientData>> GetServicesWithOHDefinedAsync();

        int NumberOfDefinedServices { get; }

        Task<int> NumOfGUIConncted(int serviceId);

        void AbortAllServices();
    }
}

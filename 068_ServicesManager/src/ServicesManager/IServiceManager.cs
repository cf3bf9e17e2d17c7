using System.Collections;
using System.Configuration;
using System.Threading.Tasks;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;

namespace ServicesManager
{
    /// <summary>
    /// Enumerating yields the service entries that the extension helpers cast to
    /// ICommunicationServiceClientData.
    /// </summary>
    public interface IServiceManager : IEnumerable

    {
        int NumberOfDefinedServices { get; }
        ServiceinitResult Init(IAppType appType, Configuration config,System.EventHandler channelFaultedEvent);
        void UpdaterInit();
        Task UnregisterAsync();
      
        void UpdateServices();
        Task<System.Tuple<ICommunicationService, int>> GetPreferedServiceAsync();
        int GetServiceId(object channel);
        Task<string[]> GetAvailableModemNetworkIdentifiersAsync();
        void AbortAllServices();


        /// <summary>
        /// Spolehlivé testování stavu služby (používá only-once koncept testování)
        /// </summary>
        /// <returns>True - if the test is passed by any free communication channel</returns>
        Task<bool> TestServiceParams(int serviceId, System.Predicate<ServiceParams> predicate);





    }

     
}

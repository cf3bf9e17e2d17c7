using ServicesManager;

namespace CommunicationMonitor
{
    internal static class Extensions
    {
        /// <summary>
        /// Collapses the service status into three texts: all initialization and device-check
        /// phases read as checking, Working as working, every other status as not working.
        /// </summary>
        internal static string StatusString(this ICommunicationServiceClientData service)
        {
            switch (service.Status)
            {
                case ServiceStatus.CheckingDeviceState:
                case ServiceStatus.InitializingCommunicationManager:
                case ServiceStatus.InitializingDataProcessor:
                case ServiceStatus.InitializingDeviceManager:
                    return Properties.Resources.CheckingStatus;
                case ServiceStatus.Working:
                    return Properties.Resources.WorkingStatus;
            }

            return Properties.Resources.NotWorkingStatus;
        }
    }
}

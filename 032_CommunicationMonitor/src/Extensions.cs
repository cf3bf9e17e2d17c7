using ServicesManager;

namespace CommunicationMonitor
{
    internal static class Extensions
    {
        /// <summary>
        /// Collapses the service status into three texts: the checking and registering
        /// phases read as checking, Working as working, every other status as not working.
        /// </summary>
        internal static string StatusString(this ICommunicationServiceClientData service)
        {
            switch (service.Status)
            {
                case ServiceStatus.Checking:
                case ServiceStatus.CheckingWorking:
                case ServiceStatus.Registering:
                    return Properties.Resources.CheckingStatus;
                case ServiceStatus.Working:
                    return Properties.Resources.WorkingStatus;
            }

            return Properties.Resources.NotWorkingStatus;
        }
    }
}

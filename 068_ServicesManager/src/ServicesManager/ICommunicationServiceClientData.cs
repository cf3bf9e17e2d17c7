using System;
using RalroLin.Contract.CommunicationManager;

namespace ServicesManager
{
    /// <summary>
    /// Společné rozhraní a texntová informace
    /// </summary>
    public interface ICommunicationServiceClientData : ICommunicationService
    {
        /// <summary>
        /// Carries the old and new Status on each transition.
        /// </summary>
        event EventHandler<StatusEventArgs> StatusChanged;

        /// <summary>
        /// Identifikátor služby
        /// </summary>
        int ServiceId { get; set; }
        /// <summary>
        /// Je služba Alive
        /// </summary>
        bool Alive { get; }
        /// <summary>
        /// Name of service
        /// </summary>
        string ServiceName { get; }
        /// <summary>
        /// Getter for Uri
        /// </summary>
        Uri Address { get; }
        /// <summary>
        /// Gets the current status of the service
        /// </summary>
        ServiceStatus Status { get; }
        /// <summary>
        /// Určuje, zda má služba dostatek volných kanálů, aby se na ní klient mohl zaregistrovat
        /// </summary>
        bool IsServiceAvailable();
       
    }
}

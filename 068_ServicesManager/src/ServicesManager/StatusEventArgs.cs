/*
 * Immutable event data for StatusChanged, carrying the status a service left and the status it
 * entered, both set once in the constructor.
 */
using System;

namespace ServicesManager
{
    public sealed class StatusEventArgs : EventArgs
    {
        private readonly ServiceStatus fromStatus;
        private readonly ServiceStatus toStatus;

        public StatusEventArgs(ServiceStatus fromStatus, ServiceStatus toStatus)
        {
            this.fromStatus = fromStatus;
            this.toStatus = toStatus;
        }

        public ServiceStatus FromStatus
        {
            get { return fromStatus; }
        }

        public ServiceStatus ToStatus
        {
            get { return toStatus; }
        }
    }
}

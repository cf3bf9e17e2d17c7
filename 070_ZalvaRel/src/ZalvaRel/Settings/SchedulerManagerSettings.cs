/*
 * Holds tuning values for the scheduler manager (intervals, retry counts, timeouts and a callback
 * delay), serialized to XML through the CommonSettings base. The defaults come from field
 * initializers, so the empty constructor leaves ActionInterval 3000, ActionRetries 1,
 * ConnectionInterval 1000, ConnectionRetries 3 and CallbackDelay 10. ActionTimeout and TaskTimeout
 * start at 0.
 */
namespace ZalvaRel.Settings
{
    using System.Xml.Serialization;

    public sealed class SchedulerManagerSettings : CommonSettings<SchedulerManagerSettings>
    {
        private int actionInterval = 3000;
        private int actionRetries = 1;
        private int actionTimeout;
        private int connectionInterval = 1000;
        private int connectionRetries = 3;
        private int callbackDelay = 10;
        private int taskTimeout;

        public SchedulerManagerSettings()
        {
        }

        [XmlElement(ElementName = "ActionInterval")]
        public int ActionInterval
        {
            get => this.actionInterval;
            set => this.actionInterval = value;
        }

        [XmlElement(ElementName = "ActionRetries")]
        public int ActionRetries
        {
            get => this.actionRetries;
            set => this.actionRetries = value;
        }

        [XmlElement(ElementName = "ActionTimeout")]
        public int ActionTimeout
        {
            get => this.actionTimeout;
            set => this.actionTimeout = value;
        }

        [XmlElement(ElementName = "ConnectionInterval")]
        public int ConnectionInterval
        {
            get => this.connectionInterval;
            set => this.connectionInterval = value;
        }

        [XmlElement(ElementName = "ConnectionRetries")]
        public int ConnectionRetries
        {
            get => this.connectionRetries;
            set => this.connectionRetries = value;
        }

        /// <summary>
        /// This property has no XmlElement attribute, but it is public and read-write, so the
        /// serializer still writes it under its own name, CallbackDelay.
        /// </summary>
        public int CallbackDelay
        {
            get => this.callbackDelay;
            set => this.callbackDelay = value;
        }

        [XmlElement(ElementName = "TaskTimeout")]
        public int TaskTimeout
        {
            get => this.taskTimeout;
            set => this.taskTimeout = value;
        }
    }
}

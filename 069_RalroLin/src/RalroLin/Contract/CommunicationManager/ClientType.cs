namespace RalroLin.Contract.CommunicationManager
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A type of client application that is running in a specific context.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public enum ClientType
    {
        /// <summary>
        /// An undefined application.
        /// </summary>
        [EnumMember]
        Undefined = 0,

        /// <summary>
        /// Active configurator application, requests a session with a device.
        /// </summary>
        [EnumMember]
        ConfiguratorActive,

        /// <summary>
        /// Passive configurator application, only updates its data.
        /// </summary>
        [EnumMember]
        ConfiguratorPasive,

        /// <summary>
        /// Monitor client application.
        /// </summary>
        [EnumMember]
        Monitor,

        /// <summary>
        /// Scheduler application.
        /// </summary>
        [EnumMember]
        Scheduler
    }
}

namespace RalroLin.Contract.CommunicationManager
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a communication manager error code.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public enum ErrorCode
    {
        /// <summary>
        /// No error - operation succeeded.
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Unspecified error, communication server has failed.
        /// </summary>
        [EnumMember]
        Unspecified,

        /// <summary>
        /// Invalidated client and the service both refer to different databases.
        /// </summary>
        [EnumMember]
        InvalidClientAndServiceDatabaseError,

        /// <summary>
        /// Client limit has been reached.
        /// </summary>
        [EnumMember]
        ClientsLimit
    }
}

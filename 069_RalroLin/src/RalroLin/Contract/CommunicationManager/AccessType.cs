namespace RalroLin.Contract.CommunicationManager
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a type of access to the device.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public enum AccessType
    {
        /// <summary>
        /// Full access to the device.
        /// </summary>
        [EnumMember]
        FullAccess,

        /// <summary>
        /// The device has been opened in read-only mode.
        /// </summary>
        [EnumMember]
        ReadAccess,

        /// <summary>
        /// Access is undefined.
        /// </summary>
        [EnumMember]
        None
    }
}

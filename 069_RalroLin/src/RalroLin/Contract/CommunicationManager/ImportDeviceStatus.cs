namespace RalroLin.Contract.CommunicationManager
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains assign device operation status.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public enum ImportDeviceStatus
    {
        /// <summary>
        /// None.
        /// </summary>
        [EnumMember]
        None,
        
        /// <summary>
        /// Assignment has been successful.
        /// </summary>
        [EnumMember]
        Success,

        /// <summary>
        /// Device is not connected.
        /// </summary>
        [EnumMember]
        NotConnected,

        /// <summary>
        /// Device import error has occured.
        /// </summary>
        [EnumMember]
        Error,

        /// <summary>
        /// There exist device(s) in the database, which use the same access code.
        /// </summary>
        [EnumMember]
        AlreadyInUse,

        /// <summary>
        /// Encryption key defined by user may be wrong.
        /// Therefore no device could be imported. Or the device may not be dialoged in encrypted mode.
        /// </summary>
        [EnumMember]
        EncKeyMayBeWrong
    }
}

/*
 * Status codes for an OH request, carried by data contract serialization with each member marked
 * EnumMember.
 */
namespace RalroLin.Contract.CommunicationManager
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The values are not contiguous: NoOHDefined starts at 1, so OHNotResponding is 2,
    /// OHCallbackNotsupported 3 and NoCSDefined 4, then the explicit codes 200, 201, 400, 404 and
    /// 500 follow. No member is 0, so a default-initialized value has no name.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public enum OHRequestStatus
    {
        /// <summary>
        /// No OH defined
        /// </summary>
        [EnumMember]
        NoOHDefined = 1,

        /// <summary>
        /// OH not responding
        /// </summary>
        [EnumMember]
        OHNotResponding,

        /// <summary>
        /// OH callback not supported
        /// </summary>
        [EnumMember]
        OHCallbackNotsupported,

        /// <summary>
        /// No CS defined
        /// </summary>
        [EnumMember]
        NoCSDefined,

        /// <summary>
        /// OH request succeeded
        /// </summary>
        [EnumMember]
        RequestSucceeded = 200,

        /// <summary>
        /// No device heart beat
        /// </summary>
        [EnumMember]
        NoDeviceHeartBeat = 201,

        /// <summary>
        /// Undefind error occurred while processing OH request
        /// </summary>
        [EnumMember]
        UndefinedError = 400,

        /// <summary>
        /// No device available
        /// </summary>
        [EnumMember]
        NoDeviceAvaialble = 404,

        /// <summary>
        /// Unknown command recevied.
        /// </summary>
        [EnumMember]
        CommandNotRecognized = 500,
    }
}

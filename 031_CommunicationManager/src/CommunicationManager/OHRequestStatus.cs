/*
 * Request status codes serialized by data contract. No member is zero, so a default or unset value
 * matches none of the named statuses.
 */
using System.Runtime.Serialization;

namespace CommunicationManager
{
    [DataContract]
    public enum OHRequestStatus
    {
        [EnumMember]
        NoOHDefined = 1,
        [EnumMember]
        OHNotResponding = 2,
        [EnumMember]
        OHCallbackNotsupported = 3,
        [EnumMember]
        NoCSDefined = 4,
        [EnumMember]
        RequestSucceeded = 200,
        [EnumMember]
        NoDeviceHeartBeat = 201,
        [EnumMember]
        UndefinedError = 400,
        [EnumMember]
        NoDeviceAvaialble = 404,
        [EnumMember]
        CommandNotRecognized = 500,
    }
}

/*
 * Device import outcomes serialized by data contract; None is zero and means no outcome has been
 * set.
 */
using System.Runtime.Serialization;

namespace CommunicationManager
{
    [DataContract]
    public enum ImportDeviceStatus
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Success = 1,
        [EnumMember]
        NotConnected = 2,
        [EnumMember]
        Error = 3,
        [EnumMember]
        AlreadyInUse = 4,
        [EnumMember]
        EncKeyMayBeWrong = 5,
    }
}

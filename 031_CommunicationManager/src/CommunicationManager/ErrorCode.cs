/*
 * Error codes carried through data contracts; None is zero and is the value when a member is
 * unset.
 */
using System.Runtime.Serialization;

namespace CommunicationManager
{
    [DataContract]
    public enum ErrorCode
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Unspecified = 1,
        [EnumMember]
        InvalidClientAndServiceDatabaseError = 2,
        [EnumMember]
        ClientsLimit = 3,
    }
}

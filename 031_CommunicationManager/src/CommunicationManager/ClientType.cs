/*
 * Client kinds carried through data contracts; Undefined is zero, so an unset value reads as
 * Undefined.
 */
using System.Runtime.Serialization;

namespace CommunicationManager
{
    [DataContract]
    public enum ClientType
    {
        [EnumMember]
        Undefined = 0,
        [EnumMember]
        ConfiguratorActive = 1,
        [EnumMember]
        ConfiguratorPasive = 2,
        [EnumMember]
        Monitor = 3,
        [EnumMember]
        Scheduler = 4,
    }
}

/*
 * Restart kinds for data contracts; the values skip one, so a numeric one matches no member.
 */
using System.Runtime.Serialization;

namespace CommunicationManager
{
    [DataContract]
    public enum ServiceRestartType
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Service = 2,
        [EnumMember]
        Modems = 3,
    }
}

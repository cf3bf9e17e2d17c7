using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace ServicesManager.CommunicationService
{
    /// <summary>
    /// Access type for data access
    /// </summary>
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "AccessType", Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]

    public enum AccessType
    {
        /// <summary>
        /// Services
        /// </summary>
        [EnumMember()] FullAccess,
        /// <summary>
        /// Reader
        /// </summary>
        [EnumMember()] ReadAccess,
        [EnumMember()] None
    }
}

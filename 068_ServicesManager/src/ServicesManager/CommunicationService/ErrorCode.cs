using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace ServicesManager.CommunicationService
{
    /// <summary>
    /// Eror code
    /// </summary>
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ErrorCode", Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public enum ErrorCode
    {
        /// <summary>
        /// No error
        /// </summary>
        [EnumMember()] None,
        /// <summary>
        /// Unspecified
        /// </summary>
        [EnumMember()] Unspecified,
        /// <summary>
        /// InvalidClientAndServiceDatabaseError
        /// </summary>
        [EnumMember()] InvalidClientAndServiceDatabaseError,
        /// <summary>
        /// Cannot create new client because of limit of clients
        /// </summary>
        [EnumMember()] ClientsLimit
    }
}

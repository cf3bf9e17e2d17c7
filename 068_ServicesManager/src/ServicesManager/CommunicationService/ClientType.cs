using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace ServicesManager.CommunicationService
{
    /// <summary>
    /// Type of sevice Active
    /// </summary>
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ClientType", Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public enum ClientType
    {
        /// <summary>
        /// Not defined
        /// </summary>
        [EnumMember()] Undefined,
        /// <summary>
        /// Configurator with active authorisation
        /// </summary>
        [EnumMember()] ConfiguratorActive,
        /// <summary>
        /// Configurator with pasive authorisation
        /// </summary>
        [EnumMember()] ConfiguratorPasive,
        /// <summary>
        /// Monitor or Log Viewer
        /// </summary>
        [EnumMember()] Monitor,
        /// <summary>
        /// HostProvider has CDR and OH from database
        /// </summary>
        [EnumMember()] Scheduler
    }
}

/*
 * Service control actions sent with ServiceControlAsync.
 */
namespace RalroLin.Contract.CommunicationManager
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public enum ServiceControlAction
    {
        /// <summary>
        /// None is 0, and the rest count up in order, ending with ResumeModem at 4.
        /// </summary>
        [EnumMember]
        None = 0,
        [EnumMember]
        RestartService,
        [EnumMember]
        RestartModems,
        [EnumMember]
        SuspendModem,
        [EnumMember]
        ResumeModem
    }
}

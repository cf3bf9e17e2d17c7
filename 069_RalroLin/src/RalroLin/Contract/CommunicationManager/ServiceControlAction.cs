namespace RalroLin.Contract.CommunicationManager
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public enum ServiceControlAction
    {
        None = 0,
        RestartService,
        RestartModems,
        SuspendModem,
        ResumeModem
    }
}

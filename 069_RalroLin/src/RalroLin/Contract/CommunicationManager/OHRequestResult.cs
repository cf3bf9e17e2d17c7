using System.Runtime.Serialization;

namespace RalroLin.Contract.CommunicationManager
{
    /// <summary>
    /// Represents the result of an OH request.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public class OHRequestResult
    {
        /// <summary>
        /// Gets or sets the state of the request.
        /// </summary>
        [DataMember]
        public OHRequestStatus OHRequestState
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a message which illustrates the result of the request.
        /// </summary>
        [DataMember]
        public string Message
        {
            get;
            set;
        }
    }
}

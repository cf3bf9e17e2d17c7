/*
 * Data contract describing one modem for the communication manager, with a numeric identifier, a
 * description, a network identifier, an integer status, and suspended and ready flags. All members
 * are public read-write properties, each marked as a data member.
 */
using System.Runtime.Serialization;

namespace RalroLin.Contract.CommunicationManager
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public class ModemStatus
    {
        [DataMember]
        public int Identifier
        {
            get;
            set;
        }

        [DataMember]
        public string Description
        {
            get;
            set;
        }

        [DataMember]
        public string NetworkIdentifier
        {
            get;
            set;
        }

        [DataMember]
        public int Status
        {
            get;
            set;
        }

        [DataMember]
        public bool Suspended
        {
            get;
            set;
        }

        [DataMember]
        public bool Ready
        {
            get;
            set;
        }
    }
}

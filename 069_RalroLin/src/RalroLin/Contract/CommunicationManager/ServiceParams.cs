/*
 * Data contract summarizing one communication service: its id, its registration flag, the number
 * of clients, the counts of OH channels and connected panels, scheduler availability and a TDA75
 * channel flag. The two PSTN members are arrays of string and integer pairs rather than
 * dictionaries, so repeated keys are not prevented. All members are public read-write data
 * members.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace RalroLin.Contract.CommunicationManager
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public class ServiceParams
    {
        [DataMember]
        public int ClientsNumber
        {
            get;
            set;
        }

        [DataMember]
        public int ServiceId
        {
            get;
            set;
        }

        [DataMember]
        public bool Registered
        {
            get;
            set;
        }

        [DataMember]
        public KeyValuePair<string, int>[] PSTNChannelsDefined
        {
            get;
            set;
        }

        [DataMember]
        public KeyValuePair<string, int>[] PSTNModemsReady
        {
            get;
            set;
        }

        [DataMember]
        public int OHChannelsDefined
        {
            get;
            set;
        }

        [DataMember]
        public bool IsSchedulerAvailable
        {
            get;
            set;
        }

        [DataMember]
        public int ConnectedPanels
        {
            get;
            set;
        }

        /// <summary>
        /// Checks if the channel is supported.
        /// </summary>
        [DataMember]
        public bool TDA75ChannelSupported
        {
            get;
            set;
        }
    }
}

/*
 * Data contract carrying what the communication manager reports about one device. It holds
 * numeric, custom, system and display identifiers, model and version, two GUIDs for plugin type
 * and device system, and the connection as a Uri. It also carries discovery and new-arrival flags,
 * the requesting client and service ids, panel code status, panel and channel type texts, and
 * device and modem state. Every member is a plain read-write property marked as a data member,
 * with no logic or validation, so any value set is serialized as it stands.
 */
using System;
using System.Runtime.Serialization;
using UdPluginApi;

namespace RalroLin.Contract.CommunicationManager
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public class ServiceDeviceInfo
    {
        [DataMember]
        public int DeviceIdentifier
        {
            get;
            set;
        }

        [DataMember]
        public string CustomIdentifier
        {
            get;
            set;
        }

        [DataMember]
        public string SystemIdentifier 
        {
            get;
            set;
        }

        [DataMember]
        public string DisplayIdentifier 
        {
            get;
            set;
        }

        [DataMember]
        public string Model
        {
            get;
            set;
        }

        [DataMember]
        public string Version
        {
            get;
            set;
        }

        [DataMember]
        public Guid PluginType
        {
            get;
            set;
        }

        [DataMember]
        public Guid DeviceSystemIdentifier
        {
            get;
            set;
        }

        [DataMember]
        public Uri ConnectionString
        {
            get;
            set;
        }

        [DataMember]
        public bool NewDeviceArrived
        {
            get;
            set;
        }

        [DataMember]
        public int RequestingClientIdentifier
        {
            get;
            set;
        }

        [DataMember]
        public bool Discovered
        {
            get;
            set;
        }

        [DataMember]
        public UdAccVerificationStatus PanelCodeStatus
        {
            get;
            set;
        }

        [DataMember]
        public int ServiceIdentifier
        {
            get;
            set;
        }

        [DataMember]
        public UdDeviceState DeviceState
        {
            get;
            set;
        }

        [DataMember]
        public string PanelType
        {
            get;
            set;
        }

        [DataMember]
        public string ChannelType
        {
            get;
            set;
        }

        [DataMember]
        public UdModemState ModemState
        {
            get;
            set;
        }
    }
}

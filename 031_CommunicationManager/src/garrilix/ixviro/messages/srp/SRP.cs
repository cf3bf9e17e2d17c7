/*
 * Defines the protobuf-net message contracts for the SRP protocol. MessageContainer is the
 * envelope: its type value names which of its optional sub-messages it carries, such as Login,
 * RemoteSessionRequest, ApplicationData, Status, Ping, Pong or Quit. A RemoteSessionRequest nests
 * RemoteEquipmentParams, which holds GeneralParams plus one parameter block for each connection
 * kind. Every class is a plain data holder whose properties only read and write a backing field.
 * The ProtoMember numbers, not the property names, set the wire layout. Each class implements
 * IExtensible, so field numbers it does not declare are kept in an extension object and written
 * out again when the object is re-serialized.
 */
using System.ComponentModel;
using ProtoBuf;
// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global
namespace garrilix.ixviro.messages.srp
{
	/// <summary>
	/// Wraps an opaque byte payload that MessageContainer carries in application_data; the class
	/// never inspects, copies or limits the bytes.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"ApplicationData")]
	public class ApplicationData : IExtensible
	{
		private byte[] _data;
		/// <summary>
		/// Stays null until Extensible.GetExtensionObject is called with createIfMissing true,
		/// which protobuf-net does when it reads a field number this class does not declare.
		/// </summary>
		private IExtension extensionObject;

		public ApplicationData() {}

		/// <summary>
		/// IsRequired makes protobuf-net write tag 1 even for an empty array, and the setter stores
		/// the caller's array reference, so changing that array after assignment changes what is
		/// serialized.
		/// </summary>
		[ProtoMember(1, IsRequired = true, Name=@"data", DataFormat = DataFormat.Default)]
		public byte[] data
		{
			get { return _data; }
			set { _data = value; }
		}

		/// <summary>
		/// An explicit interface implementation, so protobuf-net reaches it through IExtensible and
		/// it stays off the message's public surface; the same pattern recurs in every class below.
		/// </summary>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}

	/// <summary>
	/// Field initializers and DefaultValue attributes must agree here. protobuf-net omits an
	/// optional member whose value equals its DefaultValue, and a reader that finds the member
	/// absent keeps the initializer. For example, retry_cnt set to 3 is not written and reads back
	/// as 3 from the initializer.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"GeneralParams")]
	public class GeneralParams : IExtensible
	{
		/// <summary>
		/// Paired with DefaultValue(3L). If the initializer became 5 while the attribute stayed 3,
		/// a sender's 3 would be omitted and read back as 5.
		/// </summary>
		private uint _loc_data_acc_tm = (uint)3;
		private uint _loc_data_acc_sz;
		private uint _retry_cnt = (uint)3;
		/// <summary>
		/// Initializer 10 matches DefaultValue(10L), so 10 never reaches the wire and any other
		/// value does.
		/// </summary>
		private uint _retry_tmo = (uint)10;
		/// <summary>
		/// Zero both by language default and by attribute, so a value of 0 is never written and an
		/// absent field reads back as 0.
		/// </summary>
		private uint _idle_tmo;
		private bool _manage_stream;
		private bool _return_packet_id;
		/// <summary>
		/// The only flag here that starts true: false differs from DefaultValue(true) and is
		/// written, while true is left off the wire.
		/// </summary>
		private bool _elevate_prio = true;
		private IExtension extensionObject;

		public GeneralParams() {}

		[global::System.ComponentModel.DefaultValue(3L)]
		[ProtoMember(1, IsRequired = false, Name=@"loc_data_acc_tm", DataFormat = DataFormat.TwosComplement)]
		public uint loc_data_acc_tm
		{
			get { return _loc_data_acc_tm; }
			set { _loc_data_acc_tm = value; }
		}

		[global::System.ComponentModel.DefaultValue(0L)]
		[ProtoMember(2, IsRequired = false, Name=@"loc_data_acc_sz", DataFormat = DataFormat.TwosComplement)]
		public uint loc_data_acc_sz
		{
			get { return _loc_data_acc_sz; }
			set { _loc_data_acc_sz = value; }
		}

		[global::System.ComponentModel.DefaultValue(3L)]
		[ProtoMember(3, IsRequired = false, Name=@"retry_cnt", DataFormat = DataFormat.TwosComplement)]
		public uint retry_cnt
		{
			get { return _retry_cnt; }
			set { _retry_cnt = value; }
		}

		[global::System.ComponentModel.DefaultValue(10L)]
		[ProtoMember(4, IsRequired = false, Name=@"retry_tmo", DataFormat = DataFormat.TwosComplement)]
		public uint retry_tmo
		{
			get { return _retry_tmo; }
			set { _retry_tmo = value; }
		}

		[global::System.ComponentModel.DefaultValue(0L)]
		[ProtoMember(5, IsRequired = false, Name=@"idle_tmo", DataFormat = DataFormat.TwosComplement)]
		public uint idle_tmo
		{
			get { return _idle_tmo; }
			set { _idle_tmo = value; }
		}

		[global::System.ComponentModel.DefaultValue(false)]
		[ProtoMember(6, IsRequired = false, Name=@"manage_stream", DataFormat = DataFormat.Default)]
		public bool manage_stream
		{
			get { return _manage_stream; }
			set { _manage_stream = value; }
		}

		[global::System.ComponentModel.DefaultValue(false)]
		[ProtoMember(7, IsRequired = false, Name=@"return_packet_id", DataFormat = DataFormat.Default)]
		public bool return_packet_id
		{
			get { return _return_packet_id; }
			set { _return_packet_id = value; }
		}

		[global::System.ComponentModel.DefaultValue(true)]
		[ProtoMember(8, IsRequired = false, Name=@"elevate_prio", DataFormat = DataFormat.Default)]
		public bool elevate_prio
		{
			get { return _elevate_prio; }
			set { _elevate_prio = value; }
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}

	/// <summary>
	/// Holds the protocol, address and port of an IP link. protocol starts at TCP to match its
	/// DefaultValue, so TCP is omitted and UDP is written as 2.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"IpParams")]
	public class IpParams : IExtensible
	{
		private Protocol _protocol = Protocol.TCP;
		/// <summary>
		/// Starts as an empty string rather than null, matching DefaultValue(""), so an empty
		/// address is not written and reads back empty.
		/// </summary>
		private string _address = string.Empty;
		private uint _port;
		private IExtension extensionObject;

		public IpParams() {}

		/// <summary>
		/// ProtoEnum Value fixes each member's wire number, starting at 1; renumbering a member
		/// changes what is sent for it.
		/// </summary>
		[ProtoContract(Name=@"Protocol")]
		public enum Protocol
		{

			[ProtoEnum(Name=@"TCP", Value=1)]
			TCP = 1,

			[ProtoEnum(Name=@"UDP", Value=2)]
			UDP = 2,
		}

		[global::System.ComponentModel.DefaultValue(Protocol.TCP)]
		[ProtoMember(1, IsRequired = false, Name=@"protocol", DataFormat = DataFormat.TwosComplement)]
		public Protocol protocol
		{
			get { return _protocol; }
			set { _protocol = value; }
		}

		[global::System.ComponentModel.DefaultValue("")]
		[ProtoMember(2, IsRequired = false, Name=@"address", DataFormat = DataFormat.Default)]
		public string address
		{
			get { return _address; }
			set { _address = value; }
		}

		[global::System.ComponentModel.DefaultValue(0L)]
		[ProtoMember(3, IsRequired = false, Name=@"port", DataFormat = DataFormat.TwosComplement)]
		public uint port
		{
			get { return _port; }
			set { _port = value; }
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}

	/// <summary>
	/// Carries a required protocol version and optional UsernamePasswordCredentials; credentials
	/// stays null unless set, and a null member is not written.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"Login")]
	public class Login : IExtensible
	{
		private ProtocolVersion _protocol_version;
		private UsernamePasswordCredentials _credentials;
		private IExtension extensionObject;

		public Login() {}

		/// <summary>
		/// Required, yet the backing field starts null, so a caller assigns a ProtocolVersion
		/// before serializing.
		/// </summary>
		[ProtoMember(1, IsRequired = true, Name=@"protocol_version", DataFormat = DataFormat.Default)]
		public ProtocolVersion protocol_version
		{
			get { return _protocol_version; }
			set { _protocol_version = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(2, IsRequired = false, Name=@"credentials", DataFormat = DataFormat.Default)]
		public UsernamePasswordCredentials credentials
		{
			get { return _credentials; }
			set { _credentials = value; }
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}

	/// <summary>
	/// The envelope for every SRP message. type names the message kind, and the sub-message fields
	/// hold the payload for that kind.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"MessageContainer")]
	public class MessageContainer : IExtensible
	{
		/// <summary>
		/// Starts at 0, which is not one of the MsgType members, until type is assigned.
		/// </summary>
		private MsgType _type;
		private Login _login;
		private RemoteSessionRequest _remote_session_request;
		private ApplicationData _application_data;
		private Status _status;
		private Ping _ping;
		private Pong _pong;
		private Quit _quit;
		private IExtension extensionObject;

		public MessageContainer() {}

		[ProtoContract(Name=@"MsgType")]
		public enum MsgType
		{

			[ProtoEnum(Name=@"LOGIN", Value=1)]
			LOGIN = 1,

			[ProtoEnum(Name=@"REMOTE_SESSION_REQUEST", Value=2)]
			REMOTE_SESSION_REQUEST = 2,

			[ProtoEnum(Name=@"APPLICATION_DATA", Value=3)]
			APPLICATION_DATA = 3,

			[ProtoEnum(Name=@"STATUS", Value=4)]
			STATUS = 4,

			[ProtoEnum(Name=@"PING", Value=5)]
			PING = 5,

			[ProtoEnum(Name=@"PONG", Value=6)]
			PONG = 6,

			[ProtoEnum(Name=@"QUIT", Value=7)]
			QUIT = 7,
		}

		/// <summary>
		/// Required, so type is always on the wire while every sub-message is optional. The class
		/// does not check that the populated member matches type; for example, type PING with only
		/// pong set still serializes.
		/// </summary>
		[ProtoMember(1, IsRequired = true, Name=@"type", DataFormat = DataFormat.TwosComplement)]
		public MsgType type
		{
			get { return _type; }
			set { _type = value; }
		}

		/// <summary>
		/// Each sub-message field defaults to null and is written only when set, so the container's
		/// encoded size depends only on the members actually assigned.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(2, IsRequired = false, Name=@"login", DataFormat = DataFormat.Default)]
		public Login login
		{
			get { return _login; }
			set { _login = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(3, IsRequired = false, Name=@"remote_session_request", DataFormat = DataFormat.Default)]
		public RemoteSessionRequest remote_session_request
		{
			get { return _remote_session_request; }
			set { _remote_session_request = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(4, IsRequired = false, Name=@"application_data", DataFormat = DataFormat.Default)]
		public ApplicationData application_data
		{
			get { return _application_data; }
			set { _application_data = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(5, IsRequired = false, Name=@"status", DataFormat = DataFormat.Default)]
		public Status status
		{
			get { return _status; }
			set { _status = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(6, IsRequired = false, Name=@"ping", DataFormat = DataFormat.Default)]
		public Ping ping
		{
			get { return _ping; }
			set { _ping = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(7, IsRequired = false, Name=@"pong", DataFormat = DataFormat.Default)]
		public Pong pong
		{
			get { return _pong; }
			set { _pong = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(8, IsRequired = false, Name=@"quit", DataFormat = DataFormat.Default)]
		public Quit quit
		{
			get { return _quit; }
			set { _quit = value; }
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}

	/// <summary>
	/// Declares no fields of its own. A non-null instance still appears on the wire as an empty
	/// sub-message, and any fields it receives are held only in the extension object.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"MiBusParams")]
	public class MiBusParams : IExtensible
	{
		private IExtension extensionObject;

		public MiBusParams() {}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}

	/// <summary>
	/// Modem settings. bits is kept as a free string that this class does not parse, and both flags
	/// default to false, so only true values are written.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"ModemParams")]
	public class ModemParams : IExtensible
	{
		/// <summary>
		/// Initializer AUTO matches DefaultValue(Protocol.AUTO), so AUTO is omitted and an absent
		/// field reads back as AUTO.
		/// </summary>
		private Protocol _protocol = Protocol.AUTO;
		private string _bits = string.Empty;
		private bool _answer_mode;
		private bool _double_call;
		private IExtension extensionObject;

		public ModemParams() {}

		[ProtoContract(Name=@"Protocol")]
		public enum Protocol
		{

			[ProtoEnum(Name=@"AUTO", Value=1)]
			AUTO = 1,

			[ProtoEnum(Name=@"V21", Value=2)]
			V21 = 2,

			[ProtoEnum(Name=@"V22", Value=3)]
			V22 = 3,

			[ProtoEnum(Name=@"B103", Value=4)]
			B103 = 4,
		}

		[global::System.ComponentModel.DefaultValue(Protocol.AUTO)]
		[ProtoMember(1, IsRequired = false, Name=@"protocol", DataFormat = DataFormat.TwosComplement)]
		public Protocol protocol
		{
			get { return _protocol; }
			set { _protocol = value; }
		}

		[global::System.ComponentModel.DefaultValue("")]
		[ProtoMember(2, IsRequired = false, Name=@"bits", DataFormat = DataFormat.Default)]
		public string bits
		{
			get { return _bits; }
			set { _bits = value; }
		}

		[global::System.ComponentModel.DefaultValue(false)]
		[ProtoMember(3, IsRequired = false, Name=@"answer_mode", DataFormat = DataFormat.Default)]
		public bool answer_mode
		{
			get { return _answer_mode; }
			set { _answer_mode = value; }
		}

		[global::System.ComponentModel.DefaultValue(false)]
		[ProtoMember(4, IsRequired = false, Name=@"double_call", DataFormat = DataFormat.Default)]
		public bool double_call
		{
			get { return _double_call; }
			set { _double_call = value; }
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}

	/// <summary>
	/// want_pong is required, so even false is written. payload is optional, and a null payload
	/// leaves tag 2 off the wire.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"Ping")]
	public class Ping : IExtensible
	{
		private bool _want_pong;
		private byte[] _payload;
		private IExtension extensionObject;

		public Ping() {}

		[ProtoMember(1, IsRequired = true, Name=@"want_pong", DataFormat = DataFormat.Default)]
		public bool want_pong
		{
			get { return _want_pong; }
			set { _want_pong = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(2, IsRequired = false, Name=@"payload", DataFormat = DataFormat.Default)]
		public byte[] payload
		{
			get { return _payload; }
			set { _payload = value; }
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}

	/// <summary>
	/// payload_echo is optional and starts null. The class itself neither copies nor compares it
	/// with any Ping payload.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"Pong")]
	public class Pong : IExtensible
	{
		private byte[] _payload_echo;
		private IExtension extensionObject;

		public Pong() {}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(1, IsRequired = false, Name=@"payload_echo", DataFormat = DataFormat.Default)]
		public byte[] payload_echo
		{
			get { return _payload_echo; }
			set { _payload_echo = value; }
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}

	/// <summary>
	/// Both numbers are required, so version 0.0 still puts two fields on the wire; no comparison
	/// between versions happens here.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"ProtocolVersion")]
	public class ProtocolVersion : IExtensible
	{
		private uint _major;
		private uint _minor;
		private IExtension extensionObject;

		public ProtocolVersion() {}

		[ProtoMember(1, IsRequired = true, Name=@"major", DataFormat = DataFormat.TwosComplement)]
		public uint major
		{
			get { return _major; }
			set { _major = value; }
		}

		[ProtoMember(2, IsRequired = true, Name=@"minor", DataFormat = DataFormat.TwosComplement)]
		public uint minor
		{
			get { return _minor; }
			set { _minor = value; }
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}

	/// <summary>
	/// reason starts empty, and an empty reason is not written. An absent reason reads back as an
	/// empty string, not null, because the constructor's initializer stands.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"Quit")]
	public class Quit : IExtensible
	{
		private string _reason = string.Empty;
		private IExtension extensionObject;

		public Quit() {}

		[global::System.ComponentModel.DefaultValue("")]
		[ProtoMember(1, IsRequired = false, Name=@"reason", DataFormat = DataFormat.Default)]
		public string reason
		{
			get { return _reason; }
			set { _reason = value; }
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}

	/// <summary>
	/// Groups GeneralParams with a connection type and one parameter block per connection kind.
	/// Nothing here requires that only the block for remote_connection_type is set, or that it is
	/// non-null.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"RemoteEquipmentParams")]
	public class RemoteEquipmentParams : IExtensible
	{
		/// <summary>
		/// Initializer MODEM matches DefaultValue, so a message that omits the type reads back as
		/// MODEM.
		/// </summary>
		private RemoteConnectionType _remote_connection_type = RemoteConnectionType.MODEM;
		private GeneralParams _general_params;
		private ModemParams _modem_params;
		private SerialParams _serial_params;
		private IpParams _ip_params;
		private MiBusParams _mi_bus_params;
		private IExtension extensionObject;

		public RemoteEquipmentParams() {}

		[ProtoContract(Name=@"RemoteConnectionType")]
		public enum RemoteConnectionType
		{

			[ProtoEnum(Name=@"MODEM", Value=1)]
			MODEM = 1,

			[ProtoEnum(Name=@"SERIAL", Value=2)]
			SERIAL = 2,

			[ProtoEnum(Name=@"ETHERNET", Value=3)]
			ETHERNET = 3,

			[ProtoEnum(Name=@"MI_BUS", Value=4)]
			MI_BUS = 4,
		}

		/// <summary>
		/// Member numbers, not declaration order, set wire order: general_params is tag 1 although
		/// the connection type field is declared before it.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(1, IsRequired = false, Name=@"general_params", DataFormat = DataFormat.Default)]
		public GeneralParams general_params
		{
			get { return _general_params; }
			set { _general_params = value; }
		}

		[global::System.ComponentModel.DefaultValue(RemoteConnectionType.MODEM)]
		[ProtoMember(2, IsRequired = false, Name=@"remote_connection_type", DataFormat = DataFormat.TwosComplement)]
		public RemoteConnectionType remote_connection_type
		{
			get { return _remote_connection_type; }
			set { _remote_connection_type = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(3, IsRequired = false, Name=@"modem_params", DataFormat = DataFormat.Default)]
		public ModemParams modem_params
		{
			get { return _modem_params; }
			set { _modem_params = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(4, IsRequired = false, Name=@"serial_params", DataFormat = DataFormat.Default)]
		public SerialParams serial_params
		{
			get { return _serial_params; }
			set { _serial_params = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(5, IsRequired = false, Name=@"ip_params", DataFormat = DataFormat.Default)]
		public IpParams ip_params
		{
			get { return _ip_params; }
			set { _ip_params = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(6, IsRequired = false, Name=@"mi_bus_params", DataFormat = DataFormat.Default)]
		public MiBusParams mi_bus_params
		{
			get { return _mi_bus_params; }
			set { _mi_bus_params = value; }
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}

	/// <summary>
	/// Carries a required terminal_id plus an optional preset type string and optional explicit
	/// equipment parameters. The class neither requires nor forbids either optional member.
	/// </summary>
	[global::System.Serializable, ProtoContract(Name=@"RemoteSessionRequest")]
	public class RemoteSessionRequest : IExtensible
	{
		/// <summary>
		/// Starts null, unlike the preset type, so terminal_id is set before a required field is
		/// serialized.
		/// </summary>
		private string _terminal_id;
		private string _remote_equipment_preset_type = string.Empty;
		private RemoteEquipmentParams _remote_equipment_params;
		private IExtension extensionObject;

		public RemoteSessionRequest() {}

		[ProtoMember(1, IsRequired = true, Name=@"terminal_id", DataFormat = DataFormat.Default)]
		public string terminal_id
		{
			get { return _terminal_id; }
			set { _terminal_id = value; }
		}

		/// <summary>
		/// Tags here run 1, 4, 5. A new member needs a number not already used in this class, since
		/// numbers, not names, identify fields on the wire.
		/// </summary>
		[global::System.ComponentModel.DefaultValue("")]
		[ProtoMember(4, IsRequired = false, Name=@"remote_equipment_preset_type", DataFormat = DataFormat.Default)]
		public string remote_equipment_preset_type
		{
			get { return _remote_equipment_preset_type; }
			set { _remote_equipment_preset_type = value; }
		}

		[global::System.ComponentModel.DefaultValue(null)]
		[ProtoMember(5, IsRequired = false, Name=@"remote_equipment_params", DataFormat = DataFormat.Default)]
		public RemoteEquipmentParams remote_equipment_params
		{
			get { return _remote_equipment_params; }
			set { _remote_equipment_params = value; }
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

	}
}

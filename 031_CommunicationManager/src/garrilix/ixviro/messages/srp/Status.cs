/*
 * protobuf-net message holding an optional nested ProtocolVersion as field 1, a required
 * status_code as field 2 and an optional status_text as field 3. status_code is required and has
 * no DefaultValue, so protobuf-net writes it every time. That includes a new Status never given a
 * code, which holds 0, a value that matches none of the listed codes.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace garrilix.ixviro.messages.srp
{

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"Status")]
    public partial class Status : global::ProtoBuf.IExtensible
    {
        private ProtocolVersion _protocol_version;

        /// <summary>
        /// Null, the default, means field 1 is not written, and a reader sees null when the field
        /// is absent.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"protocol_version", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public ProtocolVersion protocol_version
        {
            get => _protocol_version;
            set => _protocol_version = value;
        }

        private Status.StatusCode _status_code;

        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"status_code", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public Status.StatusCode status_code
        {
            get => _status_code;
            set => _status_code = value;
        }

        private string _status_text = string.Empty;

        /// <summary>
        /// An empty status_text equals its DefaultValue and is left out of the encoded message.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"status_text", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string status_text
        {
            get => _status_text;
            set => _status_text = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

        /// <summary>
        /// Codes follow HTTP numbering and grouping: 1xx for progress, 2xx for success, 4xx for
        /// request and terminal errors, and 5xx for server and connection errors. As varints, 102
        /// fits in one byte, and every other code, being 128 or more, takes two.
        /// </summary>
        [global::ProtoBuf.ProtoContract(Name = @"StatusCode")]
        public enum StatusCode
        {
            [global::ProtoBuf.ProtoEnum(Name = @"PROCESSING", Value = 102)]
            PROCESSING = 102,
            [global::ProtoBuf.ProtoEnum(Name = @"CLOSE_NOTIFY", Value = 150)]
            CLOSE_NOTIFY = 150,
            [global::ProtoBuf.ProtoEnum(Name = @"OK", Value = 200)]
            OK = 200,
            [global::ProtoBuf.ProtoEnum(Name = @"BAD_REQUEST", Value = 400)]
            BAD_REQUEST = 400,
            [global::ProtoBuf.ProtoEnum(Name = @"NOT_AUTHENTICATED", Value = 401)]
            NOT_AUTHENTICATED = 401,
            [global::ProtoBuf.ProtoEnum(Name = @"NOT_AUTHORIZED", Value = 403)]
            NOT_AUTHORIZED = 403,
            [global::ProtoBuf.ProtoEnum(Name = @"UNKNOWN_TERMINAL", Value = 404)]
            UNKNOWN_TERMINAL = 404,
            [global::ProtoBuf.ProtoEnum(Name = @"REMOTE_SERVICING_NOT_ENABLED", Value = 450)]
            REMOTE_SERVICING_NOT_ENABLED = 450,
            [global::ProtoBuf.ProtoEnum(Name = @"TERMINAL_BUSY_OTHER_SESSION", Value = 451)]
            TERMINAL_BUSY_OTHER_SESSION = 451,
            [global::ProtoBuf.ProtoEnum(Name = @"TERMINAL_NOT_ACTIVE", Value = 452)]
            TERMINAL_NOT_ACTIVE = 452,
            [global::ProtoBuf.ProtoEnum(Name = @"REQUEST_AT_ILLEGAL_STATE", Value = 453)]
            REQUEST_AT_ILLEGAL_STATE = 453,
            [global::ProtoBuf.ProtoEnum(Name = @"UNKNOWN_REMOTE_EQUIPMENT_PRESET_TYPE", Value = 454)]
            UNKNOWN_REMOTE_EQUIPMENT_PRESET_TYPE = 454,
            [global::ProtoBuf.ProtoEnum(Name = @"TERMINAL_HANDSHAKE_EXCEPTION", Value = 455)]
            TERMINAL_HANDSHAKE_EXCEPTION = 455,
            [global::ProtoBuf.ProtoEnum(Name = @"INTERNAL_SERVER_ERROR", Value = 500)]
            INTERNAL_SERVER_ERROR = 500,
            [global::ProtoBuf.ProtoEnum(Name = @"SERVICE_UNAVAILABLE", Value = 503)]
            SERVICE_UNAVAILABLE = 503,
            [global::ProtoBuf.ProtoEnum(Name = @"PROTOCOL_VERSION_NOT_SUPPORTED", Value = 505)]
            PROTOCOL_VERSION_NOT_SUPPORTED = 505,
            [global::ProtoBuf.ProtoEnum(Name = @"TERMINAL_CONNECTION_CLOSED", Value = 550)]
            TERMINAL_CONNECTION_CLOSED = 550,
        }

    }

}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006

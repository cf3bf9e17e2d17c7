/*
 * protobuf-net message with a username as field 1 and a password as field 2, both marked required,
 * so protobuf-net always writes them. Unlike the string fields of the other messages, neither
 * starts as string.Empty, so both are null until assigned.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace garrilix.ixviro.messages.srp
{

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"UsernamePasswordCredentials")]
    public partial class UsernamePasswordCredentials : global::ProtoBuf.IExtensible
    {
        private string _username;

        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"username", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string username
        {
            get => _username;
            set => _username = value;
        }

        private string _password;

        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"password", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string password
        {
            get => _password;
            set => _password = value;
        }

        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006

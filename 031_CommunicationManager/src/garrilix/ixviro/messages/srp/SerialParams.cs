/*
 * protobuf-net message with an optional string field 1 and an optional uint field 2. Each has a
 * DefaultValue, and protobuf-net skips writing a field still equal to it, so an empty bits or a
 * speed of 0 adds no bytes. speed is encoded as a plain varint, so a value of 9600 takes two
 * bytes.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace garrilix.ixviro.messages.srp
{

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"SerialParams")]
    public partial class SerialParams : global::ProtoBuf.IExtensible
    {
        private string _bits = string.Empty;

        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"bits", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string bits
        {
            get => _bits;
            set => _bits = value;
        }

        private uint _speed;

        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"speed", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(uint))]
        public uint speed
        {
            get => _speed;
            set => _speed = value;
        }

        /// <summary>
        /// Keeps fields this schema doesn't know, so they survive a read and a re-write.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006

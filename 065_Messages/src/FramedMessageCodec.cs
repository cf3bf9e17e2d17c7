/*
 * Implements a read-only codec whose value is a new EncodedPacket. It reads the field's stored
 * bytes, wraps them between a fixed prefix and suffix taken from the codec's layout record, and
 * asks PacketTypeLookup for a type id for the combined bytes. The constructor flag chooses how the
 * field is measured and read: the layout-size and first-bytes paths when true, the byte paths when
 * false. Setting a value always throws.
 */
using System;

using Ace;

internal sealed class FramedMessageCodec : CodecBase {
	private readonly byte[] prefix;
	private readonly byte[] suffix;
	private readonly bool crcDataValid;

	internal FramedMessageCodec(
		MetadataReader protocol, 
		EncodedPacket property, 
		BufferReader buffer, 
		bool isCrcDataValid
	) : base(protocol, property) {
		prefix = buffer.ReadReference().ReadLengthPrefixedBytes();
		suffix = buffer.ReadReference().ReadLengthPrefixedBytes();
		crcDataValid = isCrcDataValid;
	}

	internal override void Describe(AttributeMap attributes, BufferReader property) {
		attributes.WithLabel(StringTable.we(126761219));
		attributes.WithFlag(StringTable.we(126761023));
	}

	internal override Ace.PropertyStatus GetStatus(BufferReader item, int property) {
		// The property is reported available whenever the chosen size reader does not return -1.
		return (crcDataValid ? GetLayoutSize(item) : GetByteSize(item)) != -1 ? Ace.PropertyStatus.Available : Ace.PropertyStatus.Unavailable;
	}

	internal override Object GetValue(BufferReader item, int property, Object params_) {
		// Only null or typeof(IMessage) is accepted as the requested result type.
		if (params_ != null && params_ != (object)typeof(IMessage)) throw new ArgumentException(ErrorMessages2.xr(), StringTable.we(126762700));
		var content = crcDataValid ? ReadFirstBytes(item) : ReadBytes(item, property);
		// E.g. a 2-byte prefix, 5 content bytes and a 1-byte suffix give an 8-byte buffer, with
		// the content starting at offset 2.
		var buffer = new byte[prefix.Length + content.Length + suffix.Length];
		Buffer.BlockCopy(prefix, 0, buffer, 0, prefix.Length);
		Buffer.BlockCopy(content, 0, buffer, prefix.Length, content.Length);
		Buffer.BlockCopy(suffix, 0, buffer, prefix.Length + content.Length, suffix.Length);
		var instance = GetFactory();
		return new EncodedPacket(instance, PacketTypeLookup.GetTypeId(instance.GetDriver(), buffer), buffer);
	}

	internal override void SetPropertyValue(BufferReader item, int property, Object value) {
		throw new InvalidOperationException(ErrorMessages2.xn());
	}
}

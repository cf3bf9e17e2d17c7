/*
 * Reads seven consecutive 24-bit values into fields in a fixed order: format, flags, range,
 * minimum, maximum, stride, padding. The flags stay private, and only bit 0 is exposed, as the
 * signed flag.
 */
using System;

using Ace;

internal sealed class SectionHeader {
	internal readonly int Format;
	internal readonly FieldDescriptor Range;
	internal readonly int Minimum;
	internal readonly int Maximum;
	internal readonly int Stride;
	internal readonly int Padding;

	private readonly int flags;

	internal SectionHeader(BufferReader library) {
		Format = library.ReadUInt24();

		flags = library.ReadUInt24();
		Range = FieldDescriptor.FromValue(library.ReadUInt24());
		Minimum = library.ReadUInt24();
		Maximum = library.ReadUInt24();
		Stride = library.ReadUInt24();
		Padding = library.ReadUInt24();
	}

	internal bool IsSigned() {
		return ((flags & 1) != 0);
	}
}

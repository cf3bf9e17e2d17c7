/*
 * Message driver over a private copy of a binary table image. A directory, whose address is held
 * in bytes 12 and 13 of the image, lists the sections by kind. The helpers here read and search
 * those sections: range lists that map codes to positions, sorted arrays of three-byte entries
 * searched with a comparison supplied by the caller, and a UTF-8 label section that turns names
 * into codes. Regular expressions built from patterns in the image are cached per offset through
 * weak references under one lock. The collections and factory it hands out all read from this
 * image.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

using Ace;

internal sealed partial class TableProtocolDriver: MessageDriverBase {
	private readonly byte[] data;
	private readonly IDictionary<int, WeakReference> regexCache = new Dictionary<int, WeakReference>();

	private TableProtocolDriver(byte[] data) {
		// Cloning keeps later changes to the caller's array from reaching the driver.
		this.data = (byte[])data.Clone();
	}

	internal static IEnumerator<KeyValuePair<ulong, ulong>> EnumerateRanges(ByteCursor section) {
		// A list is a start and an end, then further start and end pairs until a start of zero;
		// only the first start may be zero. A range whose start is above its end throws.
		uint start = (uint)section.ReadBoundedNumber(Decimal.Zero, new Decimal(UInt64.MaxValue));

		for (;;) {
			uint end = (uint)section.ReadBoundedNumber(Decimal.Zero, new Decimal(UInt64.MaxValue));
			if (start > end) throw new InternalErrorException(12723200);

			yield return new KeyValuePair<ulong, ulong>((ulong)start, (ulong)end);

			start = (uint)section.ReadBoundedNumber(Decimal.Zero, new Decimal(UInt64.MaxValue));

			// A zero start ends the list
			if (start == 0) yield break;
		}
	}

	/// <summary>
	/// Returns the code's position counting every code in earlier ranges. E.g. with ranges [10,12]
	/// and [20,25], code 21 skips 3 codes, then adds 1, giving 4. Code 15 gives -1 because it is
	/// below 20. Ranges must ascend, since a code below the current start ends the search.
	/// </summary>
	internal static int FindRangeValue(ByteCursor section, ulong code) {
		// <range> ::= code code
		IEnumerator<KeyValuePair<ulong, ulong>> iterator = EnumerateRanges(section);

		if (!iterator.MoveNext()) throw new InternalErrorException(12723977);

		int position = 0;

		do {
			ulong start = iterator.Current.Key;
			ulong end = iterator.Current.Value;

			if (code < start) return -1;

			// code in [start, end]
			if (code <= end) {
				ulong delta = code - start;

				position += (int)delta;

				return position;
			}

			ulong length = end - start + 1;

			position += (int)length;
		} while (iterator.MoveNext());

		return -1;
	}

	/// <summary>
	/// Null gives 0, an empty label gives 1, a label not found or an empty section gives -1, and
	/// otherwise the result is the code stored in the matching three-byte entry.
	/// </summary>
	internal int FindStringIndex(String label) {
		if (label == null) return 0;
		if (label.Length == 0) return 1;

		ByteCursor section = GetSection(SectionKind.Label);
		int sectionLength = section.ReadInt32();

		if (sectionLength == 0) return -1;

		byte[] code = Encoding.UTF8.GetBytes(label);
		// After the count is read, the cursor position is where the sorted entries begin.
		int n = BinarySearchSection<byte[]>(section.GetPosition(), sectionLength, 3, code, CompareLabel);

		if (n < 0) return -1;

		return section.Offset(3, n).ReadCheckedInt(false);
	}

	internal ByteCursor GetTableView(int offset) {
		return new ByteCursor(data, offset);
	}

	/// <summary>
	/// An offset's slot stays in the dictionary after its regex is collected and is refilled on the
	/// next request. The single lock also covers compilation, so concurrent callers wait for it.
	/// </summary>
	internal Regex GetCachedRegex(int type) {
		lock (regexCache) {
			WeakReference reference = null;

			if (!regexCache.TryGetValue(type, out reference)) {
				reference = new WeakReference(null);

				regexCache.Add(type, reference);
			}

			Regex regex = reference.Target as Regex;

			if (regex == null) {
				regex = CompileRegex(type);
				reference.Target = regex;
			}

			return regex;
		}
	}

	/// <summary>
	/// Returns the value stored in the matching entry rather than its index, and -1 for an empty
	/// range or no match.
	/// </summary>
	internal int SearchSection<T>(int offset, int limit, T value, SearchCallback<T> predicate) {
		if (limit <= 0) return -1;

		int index = BinarySearchSection(offset, limit, 3, value, predicate);

		if (index < 0) return -1;

		return GetTableView(offset).Offset(3, index).ReadCheckedInt(false);
	}

	/// <summary>
	/// Binary search over range entries spaced scale bytes apart. A negative predicate result means
	/// the entry sorts before the value. E.g. with range 5 it probes entry 2 first, then 3 or 0.
	/// Returns the matching index, or -1.
	/// </summary>
	internal int BinarySearchSection<T>(int offset, int range, int scale, T value, SearchCallback<T> predicate) {
		ByteCursor section = GetTableView(offset);

		int left = 0;
		int right = range - 1;

		while (left <= right) {
			int mid = (left + right) >> 1;
			ByteCursor item = section.Offset(scale, mid);
			int delta = predicate(item, value);

			if (delta < 0) left = mid + 1;
			else if (delta > 0) right = mid - 1;
			else return mid;
		}

		return -1;
	}

	/// <summary>
	/// Returns the cursor position GetSection gives for the section, which callers use as an offset
	/// into the image.
	/// </summary>
	internal int GetEntryCount() {
		return GetSection(SectionKind.Index).GetPosition();
	}

	internal int GetSecondaryCount() {
		return GetSection(SectionKind.Factory).GetPosition();
	}

	protected override int GetProtocolType() {
		// Big-endian 32-bit value from bytes 4 to 7, e.g. 00 00 01 02 gives 258.
		return (data[4] << 24) + (data[5] << 16) + (data[6] << 8) + data[7];
	}

	protected override IAttributeCollection CreateAttributes() {
		ByteCursor section = GetSection(SectionKind.Header);
		// Decimal.ToUInt32 throws OverflowException when the identifier does not fit in 32 bits.
		var identifier = Decimal.ToUInt32(section.ReadBoundedNumber(Decimal.Zero, new Decimal(UInt64.MaxValue)));
		var version = section.ReadString();

		return new AttributeMap().WithDetail(version).WithCode(identifier.ToString(StringTable.we(126761914), CultureInfo.InvariantCulture)).WithLabel(1006);
	}

	protected override IMessageInfoCollection CreateMessageInfos() {
		return new TableMessageInfoCollection(this);
	}

	protected override IPropertyInfoCollection CreatePropertyInfos() {
		return new LookupPropertyCollection(this);
	}

	protected override IMessageFactory CreateMessageFactory() {
		return new DataSource(this);
	}

	private static int CompareLabel(ByteCursor item, byte[] code) {
		return item.ReadSlice().ComparePrefix(code);
	}

	private ByteCursor GetSection(SectionKind kind) {
		// The address is big-endian in bytes 12 and 13. The number stored there is the count of
		// sections, at least 1, and a kind above that count throws. The slice for a kind is read 3
		// × kind bytes past the address, e.g. Label at address + 6.
		int address = (data[12] << 8) + data[13];
		int size = Decimal.ToInt32(new ByteCursor(data, address).ReadBoundedNumber(Decimal.One, new Decimal(Int32.MaxValue)));
		int index = (int)kind;

		if (size < index) throw new InternalErrorException(12722703);

		return new ByteCursor(data, address + 3 * index).ReadSlice();
	}

	/// <summary>
	/// A missing pattern and a pattern the Regex parser rejects both become InternalErrorException,
	/// with the parse error kept as the inner exception.
	/// </summary>
	private Regex CompileRegex(int type) {
		String pattern = GetTableView(type).ReadString();
		if (pattern == null) throw new InternalErrorException(12784396);

		try {
			return new Regex(pattern, RegexOptions.Singleline | RegexOptions.CultureInvariant);
		} catch (ArgumentException ex) {
			throw new InternalErrorException(12784397, ex);
		}
	}

	/// <summary>
	/// Each value is the directory slot GetSection reads for that kind.
	/// </summary>
	private enum SectionKind {
		Header = 1,
		Label = 2,
		Index = 3,
		Factory = 4
	}

	/// <summary>
	/// Returns a negative number when the item sorts before the value, a positive one when after,
	/// and zero on a match.
	/// </summary>
	internal delegate int SearchCallback<T0>(ByteCursor item, T0 value);
}

/*
 * Holds a numbered record of memory chunks (address plus bytes) with an ASCII title, and reshapes
 * the chunks against a Layout. ClipToRanges keeps only bytes inside ranges where HasReadAccess is
 * true. AlignToRanges keeps the non-0xFF bytes of ranges where HasExecuteAccess is true, rounds
 * them to an alignment and cuts them into step-sized chunks. Both rebuild the list through
 * GetContent, which fills gaps with 0xFF, and ClearEmpty, which sorts and joins touching chunks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZENBEZA.Utilities;

internal sealed class MemoryRecord
{
	private readonly byte blockOffset;
	private readonly List<Chunk> blocks = new List<Chunk>();
	private string title = String.Empty;

	internal MemoryRecord(byte offset, Chunk[] blocks)
	{
		this.blockOffset = offset;
		this.blocks.AddRange(blocks);
	}

	/// <summary>
	/// Each layout range yields one chunk at its start, sized by its step and filled with 0xFF, the
	/// value the other methods treat as empty.
	/// </summary>
	internal MemoryRecord(byte number, Layout memoryLayout)
	{
		this.blockOffset = number;
		this.title = memoryLayout.GetName();
		for (var i = 0; i < memoryLayout.GetTotalCount(); i++) {
			var layout = memoryLayout[i];
			var content = new byte[layout.GetStep()];
			for (var j = 0; j < layout.GetStep(); j++) {
				content[j] = 0xFF;
			}
			this.blocks.Add(new Chunk(layout.GetStart(), content));
		}
	}

	/// <summary>
	/// Builds a new list holding the same chunk entries. The title is not copied and stays empty.
	/// </summary>
	internal MemoryRecord(MemoryRecord block)
	{
		this.blockOffset = block.blockOffset;
		this.blocks.AddRange(block.blocks);
	}

	internal byte GetKind() => blockOffset;

	internal string GetName()
	{
		return title ?? String.Empty;
	}

	/// <summary>
	/// Null throws. An empty string is stored as is. An embedded '\0' and an encoder fallback
	/// failure both become ArgumentException.
	/// </summary>
	internal void SetName(string value)
	{
		if (value == null) {
			throw new ArgumentNullException(nameof(value));
		}
		if (value.Length == 0) {
			title = String.Empty;
		}
		else {
			if (value.IndexOf('\0') >= 0) {
				throw new ArgumentException(Devs.IR_PanelDataStructureBlock_TitleContainsNull, nameof(value));
			}
			byte[] titleBytes = null;
			try {
				titleBytes = Encoding.ASCII.GetBytes(value);
			}
			catch (EncoderFallbackException ex) {
				throw new ArgumentException(Devs.IR_PanelDataStructureBlock_TitleContainsNonAscii, nameof(value), ex);
			}
			title = new string(Encoding.ASCII.GetChars(titleBytes));
		}
	}

	internal int GetBlockCount() => blocks.Count;

	/// <summary>
	/// Returns uint.MaxValue when there are no chunks.
	/// </summary>
	internal uint GetMinAddress()
	{
		var minimum = uint.MaxValue;
		foreach (var block in blocks) {
			if (block.Offset < minimum) {
				minimum = block.Offset;
			}
		}
		return minimum;
	}

	internal uint GetMaxAddress()
	{
		// Last occupied address, or 0 when the record is empty. A chunk at 0x100 of size 0x10
		// gives 0x10F.
		var maximum = 0u;
		foreach (var block in blocks) {
			var last = block.Offset + block.Size - 1;
			if (last > maximum) {
				maximum = last;
			}
		}
		return maximum;
	}

	internal Chunk this[int index]
	{
		get { return blocks[index]; }
		set { blocks[index] = value; }
	}

	internal void InsertBlock(int index, Chunk value)
	{
		blocks.Insert(index, value);
	}

	internal void ClipToRanges(Layout memoryLayout)
	{
		var modifiedBlocks = new List<Chunk>();

		foreach (var originalBlock in blocks) {
			// The range's step serves as its length. A chunk at 0x100 of size 0x100 against a
			// range at 0x180 with step 0x100 gives min 0x180 and max 0x200, a 0x80-byte piece.
			for (var i = memoryLayout.GetTotalCount() - 1; i >= 0; i--) {
				var layout = memoryLayout[i];

				if (layout.HasReadAccess()) {
					var min = Math.Max(layout.GetStart(), originalBlock.Offset);
					var max = Math.Min(layout.GetStart() + layout.GetStep(), originalBlock.Offset + originalBlock.Size);
					if (min < max) {
						modifiedBlocks.Add(new Chunk(min, GetContent(min, max - min)));
					}
				}
			}
		}

		// ClearEmpty joins only pieces that touch end to start.
		var cleared = ClearEmpty(modifiedBlocks.ToArray());
		blocks.Clear();
		blocks.AddRange(cleared);
	}

	internal void AlignToRanges(Layout memoryLayout, ushort step, uint addressAlignment)
	{
		var modifiedBlocks = new List<Chunk>();

		foreach (var originalBlock in ClearEmpty(blocks.ToArray())) {
			for (var i = 0; i < memoryLayout.GetTotalCount(); i++) {
				var layout = memoryLayout[i];

				if (layout.HasExecuteAccess()) {
					var min = Math.Max(layout.GetStart(), originalBlock.Offset);
					var max = Math.Min(layout.GetStart() + layout.GetStep(), originalBlock.Offset + originalBlock.Size);

					// Trims 0xFF bytes from both ends of the overlap, so a range holding only 0xFF
					// adds nothing.
					while (min < max && originalBlock[min] == 0xFF) {
						min++;
					}

					while (min < max && originalBlock[max - 1] == 0xFF) {
						max--;
					}

					if (min < max) {
						// Rounds min down and max up using the mask, which assumes a power of two.
						// With alignment 0x10, min 0x105 and max 0x11A become 0x100 and 0x120.
						min &= ~(addressAlignment - 1);
						max += addressAlignment - 1;
						max &= ~(addressAlignment - 1);
						modifiedBlocks.Add(new Chunk(min, GetContent(min, max - min)));
					}
				}
			}
		}

		if (modifiedBlocks.Count <= 0) {
			blocks.Clear();
			return;
		}

		var modifiedBlocksSet = new List<Chunk>();

		foreach (var originalBlock in ClearEmpty(modifiedBlocks.ToArray())) {
			var end = originalBlock.Offset + originalBlock.Size;
			// Cuts each merged span into step-sized pieces and drops any piece that is all 0xFF. A
			// span of 0x30 bytes with step 0x20 gives pieces of 0x20 and 0x10.
			for (var i = originalBlock.Offset; i < end; i += step) {
				var portion = Math.Min(end - i, (uint)step);

				var content = GetContent(i, portion);
				if (!Array.TrueForAll(content, b => b == 0xFF)) {
					modifiedBlocksSet.Add(new Chunk(i, content));
				}
			}
		}

		var cleared = ClearEmpty(modifiedBlocksSet.ToArray());
		blocks.Clear();
		blocks.AddRange(cleared);
	}

	/// <summary>
	/// Sorts the array in place and groups chunks whose end equals the next start. Groups are
	/// written back to the front of the same array, which is then trimmed. Chunks at 0x0 and 0x10
	/// (size 0x10 each) plus one at 0x40 become two chunks.
	/// </summary>
	private static Chunk[] ClearEmpty(Chunk[] blocks)
	{
		if (blocks.Length == 0) {
			return blocks;
		}

		Array.Sort(blocks, (x, y) => x.Offset.CompareTo(y.Offset));
		var tempBlocks = new List<Chunk>();

		var previous = blocks[0];
		tempBlocks.Add(previous);
		var j = 0;

		for (var i = 1; i < blocks.Length;) {
			var current = blocks[i++];

			if (previous.Offset + previous.Size == current.Offset) {
				tempBlocks.Add(current);
			}
			else {
				blocks[j++] = new Chunk(tempBlocks);
				tempBlocks.Clear();
				tempBlocks.Add(current);
			}
			previous = current;
		}

		blocks[j++] = new Chunk(tempBlocks);
		Array.Resize(ref blocks, j);
		return blocks;
	}

	/// <summary>
	/// Copies the bytes of every chunk that overlaps [offset, offset+size) into a 0xFF-filled
	/// buffer. Where chunks overlap, later ones overwrite earlier ones.
	/// </summary>
	private byte[] GetContent(uint offset, uint size)
	{
		var content = new byte[size];

		for (var i = 0; i < size; i++) {
			content[i] = 0xFF;
		}

		foreach (var block in blocks) {
			for (var i = Math.Max(offset, block.Offset); i < Math.Min(offset + size, block.Offset + block.Size); i++) {
				content[i - offset] = block[i];
			}
		}

		return content;
	}
}

/// <summary>
/// Value holding a start address, a length and a step, plus BlockKind flags. The setters are
/// private and called only from the constructor, so the values are fixed at creation. Each access
/// check tests one flag bit. IsReadOnly needs IsBlock set with IsEmpty and IsSingle both clear.
/// </summary>
internal struct MemoryRange
{
	private readonly BlockKind flags;

	private uint start;
	private uint length;
	private uint step;

	internal MemoryRange(uint start, uint length, uint step, BlockKind flags) : this()
	{
		SetStart(start);
		SetLength(length);
		SetStep(step);
		this.flags = flags;
	}

	internal uint GetStart()
	{
		return start;
	}

	private void SetStart(uint value)
	{
		start = value;
	}

	internal uint GetLength()
	{
		return length;
	}

	private void SetLength(uint value)
	{
		length = value;
	}

	internal uint GetStep()
	{
		return step;
	}

	private void SetStep(uint value)
	{
		step = value;
	}

	internal bool HasReadAccess() => (flags & BlockKind.IsBlock) == BlockKind.IsBlock;
	internal bool HasWriteAccess() => (flags & BlockKind.IsEmpty) == BlockKind.IsEmpty;
	internal bool HasExecuteAccess() => (flags & BlockKind.IsSingle) == BlockKind.IsSingle;
	internal bool IsReadOnly() => HasReadAccess() && !HasWriteAccess() && !HasExecuteAccess();
}

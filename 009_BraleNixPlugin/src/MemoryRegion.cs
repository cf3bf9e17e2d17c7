/// <summary>
/// Provides values describing a region of memory and its flags.
/// </summary>
internal struct MemoryRegion
{
    /// <summary>
    /// Flags are combined bitwise, so a region may be allocated, reserved and locked at the same
    /// time.
    /// </summary>
    private readonly RegionFlags _flags;

    private uint _start;

    private uint _alignment;

    private uint _length;

    /// <summary>
    /// Initializes a new <b><see cref="MemoryRegion"/></b> value.
    /// </summary>
    /// <param name="start">The start address of the region.</param>
    /// <param name="alignment">The alignment of the region.</param>
    /// <param name="length">The number of bytes within the region.</param>
    /// <param name="flags">A value describing the region.</param>
    internal MemoryRegion(uint start, uint alignment, uint length, RegionFlags flags) :
        this()
    {
        // The private setters have the same names as the getters and differ only by their
        // parameter, so the constructor calls them as methods rather than assigning to the fields.
        this.Start(start);
        this.Alignment(alignment);
        this.Length(length);
        this._flags = flags;
    }

    /// <summary>
    /// Returns the start address of the region.
    /// </summary>
    /// <returns>The start address of the region.</returns>
    internal uint Start()
    {
        return this._start;
    }

    private void Start(uint value)
    {
        this._start = value;
    }

    /// <summary>
    /// Returns the alignment of the region.
    /// </summary>
    /// <returns>The alignment of the region.</returns>
    internal uint Alignment()
    {
        return this._alignment;
    }

    private void Alignment(uint value)
    {
        this._alignment = value;
    }

    /// <summary>
    /// Returns the number of bytes within the region.
    /// </summary>
    /// <returns>The number of bytes within the region.</returns>
    internal uint Length()
    {
        return this._length;
    }

    private void Length(uint value)
    {
        this._length = value;
    }

    /// <summary>
    /// Returns a value indicating whether the region is allocated.
    /// </summary>
    /// <returns><c>true</c> if the region is allocated; otherwise, <c>false</c>.</returns>
    internal bool IsAllocated()
    {
        // Each test requires every bit of its flag, so a flag made of several bits only matches
        // when all of them are set.
        return (this._flags & RegionFlags.Allocated) == RegionFlags.Allocated;
    }

    /// <summary>
    /// Returns a value indicating whether the region is reserved.
    /// </summary>
    /// <returns><c>true</c> if the region is reserved; otherwise, <c>false</c>.</returns>
    internal bool IsReserved()
    {
        return (this._flags & RegionFlags.Reserved) == RegionFlags.Reserved;
    }

    /// <summary>
    /// Returns a value indicating whether the region is locked.
    /// </summary>
    /// <returns><c>true</c> if the region is locked; otherwise, <c>false</c>.</returns>
    internal bool IsLocked()
    {
        return (this._flags & RegionFlags.Locked) == RegionFlags.Locked;
    }

    /// <summary>
    /// Returns a value indicating whether the region is allocated but neither reserved nor locked.
    /// </summary>
    /// <returns><c>true</c> if the region is only allocated; otherwise, <c>false</c>.</returns>
    internal bool IsAllocatedOnly()
    {
        // Used to select regions that are writable in plain form; a region with the Reserved or
        // Locked bit is excluded even when Allocated is set.
        return this.IsAllocated() && !this.IsReserved() && !this.IsLocked();
    }
}

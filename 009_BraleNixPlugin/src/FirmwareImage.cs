using System;
using System.Collections.Generic;

/// <summary>
/// Provides storage for a memory image composed of segments.
/// </summary>
internal sealed class FirmwareImage
{
    private readonly byte _fillValue;

    private readonly List<Segment> _segments = new List<Segment>();

    private string _name = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="FirmwareImage"/> class.
    /// </summary>
    /// <param name="fillValue">The fill value of the image.</param>
    /// <param name="segments">The segments of the image.</param>
    internal FirmwareImage(byte fillValue, Segment[] segments)
    {
        this._fillValue = fillValue;
        this._segments.AddRange(segments);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FirmwareImage"/> class with empty segments for each region of a memory map.
    /// </summary>
    /// <param name="fillValue">The fill value of the image.</param>
    /// <param name="map">The memory map to initialize from.</param>
    internal FirmwareImage(byte fillValue, MemoryMap map)
    {
        this._fillValue = fillValue;
        // Only this constructor takes the name from the map; the other constructors leave the name
        // empty.
        this._name = map.adn();

        for (int index = 0; index < map.adq(); index++)
        {
            MemoryRegion region = map[index];
            byte[] data = new byte[(int)region.Length()];

            for (int offset = 0; offset < region.Length(); offset++)
            {
                // New segments are filled with 255, the same value ReadBytes and
                // ClearAlignedFilledRuns treat as unused, not with the fill value passed in.
                data[offset] = byte.MaxValue;
            }

            this._segments.Add(new Segment(region.Start(), data));
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FirmwareImage"/> class.
    /// </summary>
    /// <param name="other">An object to initialize from.</param>
    internal FirmwareImage(FirmwareImage other)
    {
        this._fillValue = other._fillValue;
        // Segments are copied into a new list, so inserting or replacing segments here leaves the
        // other image unchanged; the name is not copied.
        this._segments.AddRange(other._segments);
    }

    /// <summary>
    /// Returns the fill value of the image.
    /// </summary>
    /// <returns>The fill value of the image.</returns>
    internal byte GetFillValue()
    {
        return this._fillValue;
    }

    /// <summary>
    /// Returns the name of the image.
    /// </summary>
    /// <returns>The name of the image.</returns>
    internal string GetName()
    {
        return this._name ?? string.Empty;
    }

    /// <summary>
    /// Assigns a new name to the image.
    /// </summary>
    /// <param name="value">The new name of the image.</param>
    /// <remarks>
    /// The new <paramref name="value"/> is encoded using the ASCII encoding.
    /// </remarks>
    internal void SetName(string value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(StringDecoder.Decode(-721618088));
        }

        // An empty name is accepted and stored as is; only non-empty names are checked for NUL and
        // ASCII.
        if (value.Length == 0)
        {
            this._name = string.Empty;
            return;
        }
        else if (value.IndexOf('\0') >= 0)
        {
            throw new ArgumentException(StringDecoder.Decode(-721618099), StringDecoder.Decode(-721618068));
        }

        byte[] bytes = null;

        try
        {
            bytes = System.Text.Encoding.ASCII.GetBytes(value);
        }
        catch (System.Text.EncoderFallbackException ex)
        {
            throw new ArgumentException(StringDecoder.Decode(-721618099), StringDecoder.Decode(-721618079), ex);
        }

        // The bytes are turned back into text so the stored name is exactly what the ASCII
        // encoding yields.
        this._name = new string(System.Text.Encoding.ASCII.GetChars(bytes));
    }

    /// <summary>
    /// Returns the number of segments of the image.
    /// </summary>
    /// <returns>The number of segments of the image.</returns>
    internal int GetSegmentCount()
    {
        return this._segments.Count;
    }

    /// <summary>
    /// Returns the lowest start address of all segments.
    /// </summary>
    /// <returns>The lowest start address of all segments.</returns>
    internal uint GetLowestStart()
    {
        // With no segments the result stays uint.MaxValue, above any real start.
        uint lowest = uint.MaxValue;

        foreach (Segment segment in this._segments)
        {
            if (segment.agf() < lowest)
            {
                lowest = segment.agf();
            }
        }

        return lowest;
    }

    /// <summary>
    /// Returns the highest end address of all segments.
    /// </summary>
    /// <returns>The highest end address of all segments.</returns>
    internal uint GetHighestEnd()
    {
        // With no segments the result is 0; a zero-length segment starting at 0 would wrap its end
        // to uint.MaxValue.
        uint highest = 0;

        foreach (Segment segment in this._segments)
        {
            // The end is inclusive: a segment at 0x100 of 16 bytes ends at 0x10F.
            uint end = segment.agf() + segment.agg() - 1;
            if (end > highest)
            {
                highest = end;
            }
        }

        return highest;
    }

    /// <summary>
    /// Gets or sets the segment specified by a zero-based index.
    /// </summary>
    /// <param name="index">The zero-based index specifying the segment.</param>
    /// <returns>The segment specified by <paramref name="index"/>.</returns>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or is greater than <see cref="GetSegmentCount"/> - <c>1</c>.</exception>
    internal Segment this[int index]
    {
        get
        {
            return this._segments[index];
        }

        set
        {
            this._segments[index] = value;
        }
    }

    /// <summary>
    /// Inserts a segment at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which to insert.</param>
    /// <param name="value">The new segment.</param>
    internal void InsertSegment(int index, Segment value)
    {
        this._segments.Insert(index, value);
    }

    /// <summary>
    /// Reduces the segments to the parts that lie within the allocated regions of a memory map.
    /// </summary>
    /// <param name="map">The memory map.</param>
    internal void ApplyMemoryMap(MemoryMap map)
    {
        var intersections = new List<Segment>();

        foreach (Segment segment in this._segments)
        {
            // Every allocated region is intersected with every segment, so a segment that spans
            // two regions yields two pieces that are merged again afterwards.
            for (int index = map.adq() - 1; index >= 0; index--)
            {
                MemoryRegion region = map[index];

                if (region.IsAllocated())
                {
                    uint from = Math.Max(region.Start(), segment.agf());
                    // Both bounds are exclusive ends; start plus length near uint.MaxValue would
                    // wrap around.
                    uint to = Math.Min(region.Start() + region.Length(), segment.agf() + segment.agg());

                    if (from < to)
                    {
                        // ReadBytes reads across all current segments, so the bytes are read
                        // before the list is replaced below.
                        intersections.Add(new Segment(from, this.ReadBytes(from, to - from)));
                    }
                }
            }
        }

        Segment[] merged = MergeAdjacentSegments(intersections.ToArray());
        this._segments.Clear();
        this._segments.AddRange(merged);
    }

    /// <summary>
    /// Reduces the segments to the aligned parts of the locked regions of a memory map that hold other bytes than the fill value,
    /// split into blocks of at most <paramref name="blockSize"/> bytes.
    /// </summary>
    /// <param name="map">The memory map.</param>
    /// <param name="blockSize">The maximum number of bytes per block.</param>
    /// <param name="alignment">The alignment of the start and end addresses.</param>
    internal void ClearAlignedFilledRuns(MemoryMap map, ushort blockSize, uint alignment)
    {
        var trimmed = new List<Segment>();

        foreach (Segment segment in MergeAdjacentSegments(this._segments.ToArray()))
        {
            for (int index = 0; index < map.adq(); index++)
            {
                MemoryRegion region = map[index];

                if (region.IsLocked())
                {
                    uint from = Math.Max(region.Start(), segment.agf());
                    uint to = Math.Min(region.Start() + region.Length(), segment.agf() + segment.agg());

                    // Leading and trailing 255 bytes of the locked part are trimmed first, so only
                    // the span that holds data is kept.
                    while (from < to && segment[from] == 255)
                    {
                        from++;
                    }

                    while (from < to && segment[to - 1u] == 255)
                    {
                        to--;
                    }

                    if (from < to)
                    {
                        // Alignment must be a power of two for these masks. With alignment 16,
                        // from 0x105 becomes 0x100 and to 0x10A becomes 0x110.
                        from &= ~(alignment - 1u);
                        to += alignment - 1u;
                        to &= ~(alignment - 1u);
                        trimmed.Add(new Segment(from, this.ReadBytes(from, to - from)));
                    }
                }
            }
        }

        // When no locked region holds any data the image ends up with no segments.
        if (trimmed.Count <= 0)
        {
            this._segments.Clear();
            return;
        }

        var blocks = new List<Segment>();

        foreach (Segment segment in MergeAdjacentSegments(trimmed.ToArray()))
        {
            uint address = segment.agf();

            // Splits each run into blocks of at most blockSize bytes; a run of 300 bytes with
            // blockSize 128 gives blocks of 128, 128 and 44.
            for (uint end = address + segment.agg(); address < end; address += blockSize)
            {
                // A blockSize of zero would never advance the address, so callers must pass at
                // least one.
                uint length = Math.Min(end - address, (uint)blockSize);
                byte[] data = this.ReadBytes(address, length);

                // Blocks made only of 255 are dropped, which leaves gaps that the final merge
                // keeps apart.
                if (!Array.TrueForAll(data, value => value == 255))
                {
                    blocks.Add(new Segment(address, data));
                }
            }
        }

        Segment[] merged = MergeAdjacentSegments(blocks.ToArray());
        this._segments.Clear();
        this._segments.AddRange(merged);
    }

    /// <summary>
    /// Sorts segments by their start address and merges those that follow each other without a gap.
    /// </summary>
    /// <param name="segments">The segments to merge.</param>
    /// <returns>The merged segments.</returns>
    private static Segment[] MergeAdjacentSegments(Segment[] segments)
    {
        if (segments.Length == 0)
        {
            return segments;
        }

        // Sorting by start address is needed because only neighbours in this order are checked for
        // adjacency; overlapping segments are not merged.
        Array.Sort(segments, (left, right) => left.agf().CompareTo(right.agf()));

        var run = new List<Segment>();
        Segment previous = segments[0];
        run.Add(previous);

        int count = 0;
        int index = count + 1;

        while (index < segments.Length)
        {
            Segment next = segments[index++];

            if (previous.agf() + previous.agg() == next.agf())
            {
                run.Add(next);
            }
            else
            {
                // The input array is reused as output; count never passes the read index, so
                // unread entries are not overwritten.
                segments[count++] = new Segment(run);
                run.Clear();
                run.Add(next);
            }

            previous = next;
        }

        segments[count++] = new Segment(run);
        Array.Resize(ref segments, count);
        return segments;
    }

    /// <summary>
    /// Reads a range of bytes from the segments; bytes outside any segment read as 255.
    /// </summary>
    /// <param name="start">The start address.</param>
    /// <param name="length">The number of bytes to read.</param>
    /// <returns>The bytes read.</returns>
    private byte[] ReadBytes(uint start, uint length)
    {
        // Bytes that no segment covers keep the value 255; where segments overlap, the later
        // segment in the list wins.
        byte[] data = new byte[(int)length];

        for (int index = 0; index < length; index++)
        {
            data[index] = 255;
        }

        foreach (Segment segment in this._segments)
        {
            // The loop is empty when the segment lies outside the requested range, because end is
            // then not above address.
            for (uint address = Math.Max(start, segment.agf()), end = Math.Min(start + length, segment.agf() + segment.agg()); address < end; address++)
            {
                data[(int)(address - start)] = segment[address];
            }
        }

        return data;
    }
}

/*
 * Expands and compacts fixed-size fields inside an encoded message byte array, and also declares a
 * small async operation that holds a result. ByteFixups reads a type's fixup list from metadata at
 * construction, keeps only entries whose type is nullable, and sorts them by start offset.
 * HasFixups must be checked first because both apply methods dereference the list. ApplyFixups
 * walks forward and pads each field to its full measured size. ApplyFixupsReverse walks backward
 * and removes that padding, so the two undo each other over the same list.
 */
#pragma warning disable C1801
#pragma warning disable S1104
#pragma warning disable S1168
#pragma warning disable S2365
#pragma warning disable S3241
#pragma warning disable T1901
#pragma warning disable VSTHRD003

internal struct ByteFixups
{
    private readonly MetadataReader metadata;
    /// <summary>
    /// Null means no fixups; otherwise this is a read-only list of start offset and fixup pairs in
    /// ascending offset order.
    /// </summary>
    private readonly global::System.Collections.Generic.IList<
        global::System.Collections.Generic.KeyValuePair<int, FixupReference>
    > fixups;

    internal ByteFixups(MetadataReader db, int typeIndex)
    {
        metadata = db;
        fixups = null;
        if (typeIndex == 0)
            return;
        SectionHeader header = db.GetTypeInfo(typeIndex);
        if (header.Maximum == 0)
            return;
        global::System.Collections.Generic.List<global::System.Collections.Generic.KeyValuePair<int, FixupReference>> list =
            new global::System.Collections.Generic.List<global::System.Collections.Generic.KeyValuePair<int, FixupReference>>(EnumerateFixups(header.Maximum));
        if (list.Count == 0)
            return;
        // Both apply methods rely on ascending order to detect overlaps and to keep offsets valid
        // while bytes are inserted or removed.
        list.Sort(CompareByOffset);
        fixups = list.AsReadOnly();
    }

    internal bool HasFixups()
    {
        return fixups != null;
    }

    internal byte[] ApplyFixups(byte[] data)
    {
        int end = 0;
        for (int index = 0; index < fixups.Count; index++)
        {
            global::System.Collections.Generic.KeyValuePair<int, FixupReference> entry = fixups[index];
            int offset = entry.Key;
            FixupReference fixup = entry.Value;
            // A field that starts inside the previous field's full span means the entries overlap.
            if (offset < end)
                throw new global::Ace.InternalErrorException(2305798);
            // Fixups that start at or past the end of the data are not applied, and because the
            // list is sorted, no later one would be either.
            if (offset >= data.Length)
                break;
            int size = EncodedPacket.MeasureSize(metadata.GetRecordView(fixup.RecordIndex).Clone(), null);
            end = offset + size;
            int used = metadata.CreateValueType(fixup.TypeIndex, null)
                .GetEncodedLength(data, offset, global::System.Math.Min(size, data.Length - offset));
            if (used <= 0 || used > size)
                throw new global::Ace.InternalErrorException(2305799);
            int missing = size - used;
            if (missing > 0)
            {
                // The zero-filled bytes go right after the used bytes. Example: length 10, offset
                // 2, size 4 and used 1 give end 6, missing 3 and copyLength 3. Bytes 0..2 stay,
                // bytes 3..9 move to 6..12, and bytes 3..5 are zero in the 13-byte result.
                int copyLength = end - missing;
                byte[] expanded = new byte[data.Length + missing];
                if (copyLength > 0)
                    global::System.Buffer.BlockCopy(data, 0, expanded, 0, copyLength);
                if (copyLength < data.Length)
                    global::System.Buffer.BlockCopy(data, copyLength, expanded, end, data.Length - copyLength);
                data = expanded;
            }
        }
        return data;
    }

    internal byte[] ApplyFixupsReverse(byte[] data)
    {
        int limit = data.Length;
        // Walking from the last field backwards means removing bytes never shifts a field still
        // waiting to be processed.
        for (int index = fixups.Count - 1; index >= 0; index--)
        {
            global::System.Collections.Generic.KeyValuePair<int, FixupReference> entry = fixups[index];
            int offset = entry.Key;
            FixupReference fixup = entry.Value;
            int size = EncodedPacket.MeasureSize(metadata.GetRecordView(fixup.RecordIndex).Clone(), null);
            // limit is the start of the field handled just before, so this catches a field that
            // runs into the next one.
            if (offset + size > limit)
                throw new global::Ace.InternalErrorException(2305800);
            limit = offset + size;
            int used = metadata.CreateValueType(fixup.TypeIndex, null)
                .GetEncodedLength(data, offset, global::System.Math.Min(size, data.Length - offset));
            if (used <= 0 || used > size)
                throw new global::Ace.InternalErrorException(2305801);
            int surplus = size - used;
            if (surplus > 0)
            {
                // The surplus bytes right after the used bytes are dropped, which undoes
                // ApplyFixups. With 13 bytes, offset 2, size 4 and used 1, keep is 3 and bytes
                // 6..12 move to 3..9, leaving 10 bytes.
                int keep = limit - surplus;
                byte[] shrunk = new byte[data.Length - surplus];
                if (keep > 0)
                    global::System.Buffer.BlockCopy(data, 0, shrunk, 0, keep);
                if (limit < data.Length)
                    global::System.Buffer.BlockCopy(data, limit, shrunk, keep, data.Length - limit);
                data = shrunk;
            }
            limit = offset;
        }
        return data;
    }

    private static int CompareByOffset(
        global::System.Collections.Generic.KeyValuePair<int, FixupReference> left,
        global::System.Collections.Generic.KeyValuePair<int, FixupReference> right)
    {
        // Offsets are checked to be non-negative when read, so this subtraction cannot overflow.
        return left.Key - right.Key;
    }

    private global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<int, FixupReference>> EnumerateFixups(int recordIndex)
    {
        BufferReader reader = metadata.GetRecordView(recordIndex);
        int count = reader.ReadInt32();
        while (count-- > 0)
        {
            // The first int of each entry is skipped; the second names the fixup's method info.
            reader.ReadInt32();
            FixupReference fixup = metadata.GetMethodInfo(reader.ReadInt32());
            if (!metadata.IsNullableType(fixup.TypeIndex))
                continue;
            BufferReader records = metadata.GetRecordView(fixup.RecordIndex);
            int start = 0;
            int length = 0;
            bool found = false;
            // Reads records until a zero terminator. Each record must be valid, with a
            // non-negative offset and a positive length. Every record after the first must start
            // exactly where the merged span so far ends.
            while (true)
            {
                int value = records.ReadInt32();
                if (value == 0)
                    break;
                FixupRecord record = new FixupRecord(value);
                if (!record.IsValid())
                    throw new global::Ace.InternalErrorException(2305794);
                if (record.GetOffset() < 0)
                    throw new global::Ace.InternalErrorException(2305795);
                if (record.GetLength() <= 0)
                    throw new global::Ace.InternalErrorException(2305796);
                if (!found)
                {
                    start = record.GetOffset();
                    length = record.GetLength();
                }
                else
                {
                    if (record.GetOffset() != start + length)
                        throw new global::Ace.InternalErrorException(2305797);
                    length += record.GetLength();
                }
                found = true;
            }
            // An entry with no records is rejected; otherwise only the merged span's start offset
            // is yielded.
            if (!found)
                throw new global::Ace.InternalErrorException(2305793);
            yield return new global::System.Collections.Generic.KeyValuePair<int, FixupReference>(start, fixup);
        }
    }
}

internal abstract class AsyncResult<T0> : AsyncOperation
{
    private T0 result;

    protected AsyncResult(
        global::System.AsyncCallback callback,
        object state
    )
        : base(callback, state)
    {
    }

    public virtual T0 GetResult()
    {
        return result;
    }

    public void SetResult(T0 val)
    {
        // The result is stored before Complete runs, so it is already set when completion is
        // signalled.
        result = val;
        Complete(null);
    }
}

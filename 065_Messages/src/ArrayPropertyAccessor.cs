/*
 * Holds a fixed-capacity array of element accessors behind one property and routes element reads,
 * writes, validation, aggregation and persistence to those slots. The constructor sizes the array
 * once, and Initialize or Load must then fill the slots before other members read them. Save
 * writes the live length followed by that many slots. Load reads that length back, loads those
 * slots from the stream and creates fresh accessors for the rest. Per-element calls treat each
 * slot as a single value, so they pass inner index 0 to the slot.
 */
#pragma warning disable C1801
#pragma warning disable S1104
#pragma warning disable S112
#pragma warning disable S1168
#pragma warning disable S1751
#pragma warning disable S2225
#pragma warning disable S3142
#pragma warning disable S3260
#pragma warning disable T1901
#pragma warning disable V3130
#pragma warning disable V3234

internal sealed class ArrayPropertyAccessor : ElementAccessor
{
    private readonly ElementAccessor[] elements;

    internal ArrayPropertyAccessor(DataSource container, int val)
        : base(container, val)
    {
        ByteCursor buf = container.GetDriver().GetTableView(val);
        ScalarElement element = new ScalarElement(buf);
        // The count resolved here against the driver becomes the permanent capacity; the slots
        // stay null until Initialize or Load runs.
        elements = new ElementAccessor[element.ResolveIndex(container.GetDriver())];
    }

    internal override void Initialize()
    {
        ScalarElement element = new ScalarElement(GetCursor());
        DataSource container = GetSource();
        int first = element.GetFirstIndex();
        // A separate accessor is created for each slot, all from the same first index.
        for (int index = 0; index < elements.Length; ++index)
            elements[index] = ElementAccessor.Create(container, first);
    }

    internal override void Load(System.IO.Stream strm)
    {
        ScalarElement element = new ScalarElement(GetCursor());
        long num = global::System.Decimal.ToInt64(ElementAccessor.ReadNumber(
            strm, 0M, new global::System.Decimal(long.MaxValue)));
        // A stored count above capacity cannot fit and is rejected, while a smaller one is
        // allowed. Example: capacity 4 and stored count 2 load slots 0 and 1 from the stream and
        // create slots 2 and 3 fresh.
        if (num > elements.Length)
            throw new global::Ace.InternalErrorException(12780034);
        for (int index = 0; index < num; ++index)
            elements[index] = ElementAccessor.Create(GetSource(), element.GetFirstIndex(), strm);
        for (long index = num; index < elements.Length; ++index)
            elements[index] = ElementAccessor.Create(GetSource(), element.GetFirstIndex());
    }

    internal override void Save(System.IO.Stream strm)
    {
        int count = GetLength();
        // The count written is the live length from GetLength, not the capacity; Load reads it
        // back as its bound.
        ElementAccessor.WriteNumber(strm, count);
        for (int index = 0; index < count; ++index)
            elements[index].Save(strm);
    }

    internal override bool IsFirst(int offset)
    {
        return offset == 0;
    }

    internal override bool IsIndexInRange(int offset, int idx)
    {
        // Checks against capacity, not against the live length from GetLength.
        return idx >= 0 && idx < elements.Length;
    }

    internal override bool MatchElement(int offset, object val)
    {
        // Slot 0 stands for the element type. An empty array builds a temporary accessor from the
        // first index so the query still has something to ask. TryGetElement and
        // TryGetElementValue use the same fallback.
        return (elements.Length != 0
            ? elements[0]
            : ElementAccessor.Create(GetSource(), new ScalarElement(GetCursor()).GetFirstIndex()))
            .MatchElement(offset, val);
    }

    internal override object GetElement(int offset, int idx)
    {
        return elements[idx].GetElement(offset, 0);
    }

    internal override void SetElement(int offset, int idx, object val)
    {
        elements[idx].SetElement(offset, 0, val);
    }

    internal override bool TryGetElement(int offset, object val, ref object waits)
    {
        return (elements.Length != 0
            ? elements[0]
            : ElementAccessor.Create(GetSource(), new ScalarElement(GetCursor()).GetFirstIndex()))
            .TryGetElement(offset, val, ref waits);
    }

    internal override bool TryGetElementValue(int offset, ref object waits)
    {
        return (elements.Length != 0
            ? elements[0]
            : ElementAccessor.Create(GetSource(), new ScalarElement(GetCursor()).GetFirstIndex()))
            .TryGetElementValue(offset, ref waits);
    }

    internal override int ResolveOffset(int offset)
    {
        // Array properties have no single offset to resolve, so this always throws.
        throw new global::Ace.InternalErrorException(12780804);
    }

    internal override bool ValidateAll()
    {
        int count = GetLength();
        // An empty array counts as invalid rather than vacuously valid.
        if (count == 0)
            return false;
        for (int idx = 0; idx < count; ++idx)
            if (!IsElementValid(0, idx))
                return false;
        return true;
    }

    internal override bool IsElementValid(int offset, int idx)
    {
        return elements[idx].ValidateAll();
    }

    internal override global::System.Decimal Aggregate(
        AggregateKind agg,
        ByteCursor buf)
    {
        switch (agg) {
        case AggregateKind.Scalar:
            return elements[0].Aggregate(AggregateKind.Scalar, buf);
        case AggregateKind.Indexed:
            // The index is read from the cursor and bounded to 0..Length-1, for example 0..2 for
            // three slots. The chosen slot then aggregates as Scalar using the same cursor, which
            // has already moved past the index.
            int index = global::System.Decimal.ToInt32(buf.ReadBoundedNumber(0M, (global::System.Decimal)(elements.Length - 1)));
            return elements[index].Aggregate(AggregateKind.Scalar, buf);
        case AggregateKind.IndexedValue:
            int position = global::System.Decimal.ToInt32(buf.ReadBoundedNumber(0M, (global::System.Decimal)(elements.Length - 1)));
            // After the position, a further checked int is read and passed to that slot's
            // GetValue.
            return (global::System.Decimal)elements[position].GetValue(buf.ReadCheckedInt(false));
        case AggregateKind.All:
        case AggregateKind.Any:
        case AggregateKind.Count:
        case AggregateKind.Min:
        case AggregateKind.Max:
            return AggregateElements(agg, buf);
        default:
            throw new global::Ace.InternalErrorException(12784384);
        }
    }

    private int GetLength()
    {
        // The live count is resolved again from the source on every call, so it is not tied to the
        // capacity fixed in the constructor.
        return new ScalarElement(GetCursor()).ResolveIndex(GetSource());
    }

    private global::System.Decimal AggregateElements(AggregateKind agg, ByteCursor buf)
    {
        // This argument is read before the empty check, so the cursor moves past it even when the
        // array is empty.
        int min = buf.ReadCheckedInt(false);
        int count = GetLength();
        if (count == 0)
            return global::System.Decimal.Zero;
        switch (agg) {
        // Worked example over values 3, 0, 5: All gives 0, Any gives 1, Count gives 2, Min gives 0
        // and Max gives 5.
        case AggregateKind.All:
            for (int index = 0; index < count; ++index)
                if ((global::System.Decimal)elements[index].GetValue(min) ==
                    global::System.Decimal.Zero)
                    return global::System.Decimal.Zero;
            return global::System.Decimal.One;
        case AggregateKind.Any:
            for (int index = 0; index < count; ++index)
                if ((global::System.Decimal)elements[index].GetValue(min) !=
                    global::System.Decimal.Zero)
                    return global::System.Decimal.One;
            return global::System.Decimal.Zero;
        case AggregateKind.Count:
            int matches = 0;
            for (int index = 0; index < count; ++index)
                if ((global::System.Decimal)elements[index].GetValue(min) !=
                    global::System.Decimal.Zero)
                    ++matches;
            return (global::System.Decimal)matches;
        case AggregateKind.Min:
            long lowest = elements[0].GetValue(min);
            for (int index = 1; index < count; ++index)
            {
                long element = elements[index].GetValue(min);
                if (element < lowest)
                    lowest = element;
            }
            return (global::System.Decimal)lowest;
        case AggregateKind.Max:
            long highest = elements[0].GetValue(min);
            for (int index = 1; index < count; ++index)
            {
                long element = elements[index].GetValue(min);
                if (element > highest)
                    highest = element;
            }
            return (global::System.Decimal)highest;
        default:
            throw new global::Ace.InternalErrorException(12784643);
        }
    }
}

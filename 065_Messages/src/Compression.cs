/// <summary>
/// Two readers of fixed-order fields from a ByteCursor. ValueLimits reads a number and two checked
/// ints once and exposes them through getters. ChainWalker reads two ints per slice of a driver's
/// table view and turns its second field into a count, taking either the largest count or the first
/// count whose first field matches.
/// </summary>
internal struct ValueLimits
{
    private readonly ulong nBits;
    private readonly int posBits;
    private readonly int bitWidth;

    internal ValueLimits(ByteCursor cursor)
    {
        // Read within 0 to ulong.MaxValue, but ToUInt32 throws OverflowException for any value
        // above uint.MaxValue.
        nBits = decimal.ToUInt32(cursor.ReadBoundedNumber(decimal.Zero, new decimal(ulong.MaxValue)));
        posBits = cursor.ReadCheckedInt(false);
        bitWidth = cursor.ReadCheckedInt(true);
    }

    internal ulong GetMaxValue()
    {
        return nBits;
    }

    internal int GetFirstFlag()
    {
        return posBits;
    }

    internal int GetSecondFlag()
    {
        return bitWidth;
    }
}

internal struct ChainWalker
{
    private readonly int headerBits;
    private readonly int lengthBits;

    private ChainWalker(ByteCursor cursor)
    {
        headerBits = cursor.ReadCheckedInt(true);
        lengthBits = cursor.ReadCheckedInt(false);
    }

    /// <summary>
    /// Returns 0 when the table view has no slices.
    /// </summary>
    internal static int MaxChainValue(TableProtocolDriver driver, int index)
    {
        ByteCursor cursor = driver.GetTableView(index);
        int maxValue = 0;
        while (!cursor.IsNull())
        {
            ChainWalker walker = new ChainWalker(cursor.ReadSlice());
            int count = ElementHeader.ComputeCount(driver, walker.lengthBits);
            if (maxValue < count)
            {
                maxValue = count;
            }
        }
        return maxValue;
    }

    internal static int FindMatchingValue(DataSource source, int index)
    {
        ByteCursor cursor = source.GetDriver().GetTableView(index);
        while (!cursor.IsNull())
        {
            ChainWalker walker = new ChainWalker(cursor.ReadSlice());
            int header = walker.headerBits;
            // Slice order matters: the first match wins even if later slices also match.
            if (source.Matches(header))
            {
                return ElementHeader.ComputeCount(source, walker.lengthBits);
            }
        }
        // No slice matched, so 0 stands for "none found".
        return 0;
    }
}

/// <summary>
/// Compares two int arrays by value: the same reference or two nulls are equal, a single null is
/// not, and otherwise the lengths and then each element must match.
/// </summary>
internal static class IntArrayEquality
{
    public static bool AreEqual(int[] first, int[] second)
    {
        if (first == second)
        {
            return true;
        }
        if (first == null || second == null)
        {
            return false;
        }
        if (first.Length != second.Length)
        {
            return false;
        }
        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[i])
            {
                return false;
            }
        }
        return true;
    }
}

/*
 * Each CopyVolatile overload replaces the caller's variable with a volatile read of one shared
 * static int, then volatile-writes the result to a second static. Narrowing overloads truncate the
 * value, so a source of 300 becomes 44 as a byte (300 - 256).
 */
using System.Threading;

internal static class VolatileValueCopier
{
    private static int _sourceValue;
    private static int _sinkValue;

    public static void CopyVolatile(ref byte variable)
    {
        variable = (byte) Volatile.Read(ref _sourceValue);
        Volatile.Write(ref _sinkValue, variable);
    }

    public static void CopyVolatile(ref int variable)
    {
        variable = Volatile.Read(ref _sourceValue);
        Volatile.Write(ref _sinkValue, variable);
    }

    /// <summary>
    /// The long receives a widened int, so casting back to int for the write loses nothing.
    /// </summary>
    public static void CopyVolatile(ref long variable)
    {
        variable = Volatile.Read(ref _sourceValue);
        Volatile.Write(ref _sinkValue, (int) variable);
    }

    public static void CopyVolatile(ref char variable)
    {
        variable = (char) Volatile.Read(ref _sourceValue);
        Volatile.Write(ref _sinkValue, variable);
    }

    /// <summary>
    /// The third argument is passed as Array.Clear's length, so it counts elements from start: with
    /// start 2 and end 3, indices 2, 3 and 4 are cleared.
    /// </summary>
    public static void ClearArray(System.Array variable, int start, int end)
    {
        System.Array.Clear(variable, start, end);
    }

    /// <summary>
    /// The count is the length of dimension 0, starting from index 0.
    /// </summary>
    public static void ClearArray(System.Array variable)
    {
        ClearArray(variable, 0, variable.GetLength(0));
    }
}

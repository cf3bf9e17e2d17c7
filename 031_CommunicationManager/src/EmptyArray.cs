/// <summary>
/// One shared zero-length array per element type, reused across callers.
/// </summary>
internal static class EmptyArray<T>
{
    public static readonly T[] Empty = new T[0];
}

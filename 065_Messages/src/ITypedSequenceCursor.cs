/// <summary>
/// Typed cursor whose Current hides the object-returning one; also adds Dispose.
/// </summary>
internal interface ITypedSequenceCursor<T0> : ISequenceCursor, IReleasable
{
    new T0 Current();
}

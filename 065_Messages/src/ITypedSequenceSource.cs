/// <summary>
/// Typed source adding a GetEnumerator that returns the disposable typed cursor.
/// </summary>
internal interface ITypedSequenceSource<T0> : ISequenceSource
{
    ITypedSequenceCursor<T0> GetEnumerator();
}

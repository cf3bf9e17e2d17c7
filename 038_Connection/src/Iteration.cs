/// <summary>
/// Iteration contracts: sources hand out untyped iterators, and typed iterables hand out typed
/// iterators that also expose Release.
/// </summary>
internal interface IIterableSource
{
    IIterator GetIterator();
}

internal interface IIterable<T> : IIterableSource
{
    ITypedIterator<T> GetEnumerator();
}

internal interface IReleasable
{
    void Release();
}

internal interface IIterator
{
    bool MoveNext();
    object Current();
    void Reset();
}

internal interface ITypedIterator<T> : IIterator, IReleasable
{
    new T Current();
}

/// <summary>
/// A non-generic enumeration core, a typed enumerator that can also clear its state, and sources
/// that hand out each kind.
/// </summary>
internal interface IIterable
{
    IEnumeratorCore GetInnerIterator();
}

internal interface ITypedEnumerable<T> : IIterable
{
    IGenericEnumerator<T> GetEnumerator();
}

internal interface IResettable
{
    void ClearState();
}

internal interface IEnumeratorCore
{
    bool MoveNext();
    object ReadCurrent();
    void Restart();
}

internal interface IGenericEnumerator<T> : IEnumeratorCore, IResettable
{
    /// <summary>
    /// The new modifier hides the object-returning ReadCurrent; calls made through IEnumeratorCore
    /// still get object.
    /// </summary>
    new T ReadCurrent();
}

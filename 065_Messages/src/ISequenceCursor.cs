/// <summary>
/// Non-generic cursor: MoveNext advances, Current reads the element, Reset rewinds.
/// </summary>
internal interface ISequenceCursor
{
    bool MoveNext();
    object Current();
    void Reset();
}

/// <summary>
/// Produces a non-generic cursor through GetEnumerator2, leaving the GetEnumerator name free.
/// </summary>
internal interface ISequenceSource
{
    ISequenceCursor GetEnumerator2();
}

/// <summary>
/// Contract for a cursor over report items: Advance, GetCurrent as an object, and Restart.
/// </summary>
internal interface IReportCursor
{
    bool Advance();

    object GetCurrent();

    void Restart();
}

/// <summary>
/// Declares a single parameterless Refresh method for refreshable types.
/// </summary>
internal interface IRefreshable
{
    void Refresh();
}

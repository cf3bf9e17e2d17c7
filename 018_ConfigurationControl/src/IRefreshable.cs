/// <summary>
/// Item that can be refreshed.
/// </summary>
internal interface IRefreshable
{
    /// <summary>
    /// Reloads the item's displayed state.
    /// </summary>
    void Refresh();
}

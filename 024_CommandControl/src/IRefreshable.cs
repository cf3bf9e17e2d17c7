/// <summary>
/// Object that can be refreshed
/// </summary>
internal interface IRefreshable
{
  /// <summary>
  /// Reloads the object's shown or cached state.
  /// </summary>
  void Refresh();
}

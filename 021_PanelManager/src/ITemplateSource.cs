/// <summary>
/// Contract for a source that reports load status, exposes untyped state, and can be refreshed.
/// </summary>
internal interface ITemplateSource {
    bool IsLoaded();
    object GetState();
    void Refresh();
}

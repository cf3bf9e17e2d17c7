/// <summary>
/// Contract for a state that reports readiness, exposes an untyped value and can be applied.
/// </summary>
internal interface IStateMachine
{
    bool IsReady();
    object GetValue();
    void Apply();
}

/// <summary>
/// Pairs a boolean readiness check with retrieval of state as an untyped object and a reset.
/// </summary>
internal interface IWizardStepHandler
{
    bool IsReady();

    object GetState();

    void Reset();
}

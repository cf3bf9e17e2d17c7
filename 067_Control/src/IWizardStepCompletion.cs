/// <summary>
/// Declares one parameterless Complete action that an implementer runs without returning any
/// result.
/// </summary>
internal interface IWizardStepCompletion
{
    void Complete();
}

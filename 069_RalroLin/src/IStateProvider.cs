/// <summary>
/// Contract for anything that hands out its current state machine object.
/// </summary>
internal interface IStateProvider
{
    IStateMachine GetState();
}

/// <summary>
/// Session contract: an activity check, an opaque state object and a reset.
/// </summary>
internal interface ISession
{

    bool IsActive();

    object GetState();

    void ResetSession();

}

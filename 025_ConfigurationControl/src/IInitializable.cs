/// <summary>
/// Requires implementers to provide Refresh, the contract's only member.
/// </summary>
internal interface IInitializable
{
    void Refresh();
}

/*
 * A user's name, with an Index and a Language that may each be null.
 */
namespace IXRIREL.Utilities
{
    public interface IUserInfo : IPanelControl
    {
        int? Index { get; }
        string Name { get; }
        int? Language { get; }
    }
}

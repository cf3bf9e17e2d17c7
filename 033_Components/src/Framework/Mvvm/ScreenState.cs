/*
 * Lists the lifecycle states of a screen.
 */
namespace Components.Framework.Mvvm
{
    public enum ScreenState
    {
        New,
        Activated,
        Deactivated,
        Closing,
        Closed,
    }
}

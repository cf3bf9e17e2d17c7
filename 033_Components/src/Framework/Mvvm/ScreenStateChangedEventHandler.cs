/*
 * Signature for handlers of screen state changes.
 */
namespace Components.Framework.Mvvm
{
    public delegate void ScreenStateChangedEventHandler(object sender, ScreenStateChangedEventArgs e);
}

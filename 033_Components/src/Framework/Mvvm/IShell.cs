namespace Components.Framework.Mvvm
{
    /// <summary>
    /// Top of the module: builds its screens.
    /// </summary>
    public interface IShell
    {
        ScreenController BuildScreen<TScreen>() where TScreen : IScreen;
    }
}

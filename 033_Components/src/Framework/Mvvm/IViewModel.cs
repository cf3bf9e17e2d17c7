namespace Components.Framework.Mvvm
{
    /// <summary>
    /// Marks a view model.
    /// </summary>
    public interface IViewModel
    {
    }
}

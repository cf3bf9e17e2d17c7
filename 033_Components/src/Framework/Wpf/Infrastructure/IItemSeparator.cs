namespace Components.Framework.Wpf.Infrastructure
{
    /// <summary>
    /// Marks a list item that only separates groups and cannot be chosen.
    /// </summary>
    public interface IItemSeparator
    {
    }
}

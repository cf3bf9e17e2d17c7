namespace ConfigurationConfig.Customers
{
    /// <summary>
    /// The list control a selection dialog shows its items in.
    /// </summary>
    public enum DisplayMode
    {
        ListBox,
        CheckListBox,
        ListView
    }
}

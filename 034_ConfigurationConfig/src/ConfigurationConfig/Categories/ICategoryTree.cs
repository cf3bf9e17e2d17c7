namespace ConfigurationConfig.Categories
{
    /// <summary>
    /// The category tree as lookups from category to position.
    /// </summary>
    internal interface ICategoryTree : ITree<int, string>
    {
        CategoryLinks GetAllNodes();

        CategoryLinks LoadBreadcrumbs();
    }
}

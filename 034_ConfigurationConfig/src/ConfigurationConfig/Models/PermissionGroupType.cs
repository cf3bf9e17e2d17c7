using System;

namespace ConfigurationConfig.Models
{
    /// <summary>
    /// What a permission applies to.
    /// </summary>
    public enum PermissionGroupType
    {
        None,
        Global,
        Admin,
        Panel
    }

    /// <summary>
    /// How a dependent permission is shown.
    /// </summary>
    [Flags]
    public enum DependencyFlags
    {
        None = 0,
        Readonly = 1,
        Grayed = 2
    }
}

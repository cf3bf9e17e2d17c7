namespace RalroLin.Api
{
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// The assemblies of the loaded plugins.
    /// </summary>
    public interface IPluginComponents : IEnumerable<Assembly>
    {
    }
}

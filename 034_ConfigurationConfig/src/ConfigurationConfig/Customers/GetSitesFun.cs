using System.Collections.Generic;
using ConfigurationConfig.Api;

namespace ConfigurationConfig.Customers
{
    /// <summary>
    /// Reloads the sites a selector lists, with the one to select.
    /// </summary>
    public delegate void GetSitesFun(out List<NameIdPair> items, out int? selected);
}

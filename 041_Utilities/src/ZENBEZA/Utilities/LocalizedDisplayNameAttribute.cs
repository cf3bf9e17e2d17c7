/*
 * Display-name attribute that stores a resource key. It looks up the text through CultureResources
 * each time DisplayName is read, rather than fixing the text at construction.
 */
using System.ComponentModel;

using ZENBEZA.Config;

namespace ZENBEZA.Utilities
{
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string resourceName;

        public LocalizedDisplayNameAttribute(string resourceName)
        {
            this.resourceName = resourceName;
        }

        public override string DisplayName
        {
            get { return CultureResources.GetString(resourceName); }
        }
    }
}

using System.ComponentModel;
using System.Text;
using BraleNix.Config;

namespace BraleNix.Utilities
{
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string m_resourceName;

        public LocalizedDisplayNameAttribute(string resourceName)
        {
            m_resourceName = resourceName;
        }

        public override string DisplayName
        {
            // The resource is looked up on every read, so the text follows the current culture
            // rather than the culture at construction.
            get { return CultureResources.GetString(m_resourceName); }
        }
    }
}

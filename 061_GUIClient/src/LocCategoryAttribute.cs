using System;
using System.ComponentModel;

namespace GUIClient
{
    /// <summary>
    /// A property grid category read from the client's resources; the resource name itself when
    /// there is no such resource.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class LocCategoryAttribute : CategoryAttribute
    {
        internal LocCategoryAttribute(string resourceName)
            : base(resourceName)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return Properties.Resources.ResourceManager.GetString(value) ?? value;
        }
    }
}

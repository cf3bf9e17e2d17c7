using System;
using System.ComponentModel;

namespace GUIClient
{
    /// <summary>
    /// A property grid display name read from the client's resources; the resource name itself when
    /// there is no such resource.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class LocDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string resourceName;

        internal LocDisplayNameAttribute(string resourceName)
        {
            this.resourceName = resourceName;
        }

        public override string DisplayName => Properties.Resources.ResourceManager.GetString(this.resourceName) ?? this.resourceName;
    }
}

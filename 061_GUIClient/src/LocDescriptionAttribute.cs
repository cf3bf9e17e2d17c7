using System;
using System.ComponentModel;

namespace GUIClient
{
    /// <summary>
    /// A property grid description read from the client's resources; the resource name itself when
    /// there is no such resource.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class LocDescriptionAttribute : DescriptionAttribute
    {
        private readonly string resourceName;

        internal LocDescriptionAttribute(string resourceName)
        {
            this.resourceName = resourceName;
        }

        public override string Description => Properties.Resources.ResourceManager.GetString(this.resourceName) ?? this.resourceName;
    }
}

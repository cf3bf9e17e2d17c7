using System.ComponentModel;
using IXRIREL.Config;

namespace IXRIREL.Utilities
{
	/// <summary>
	/// Extended DisplayName which supports the use of IXRIREL resource manager.
	/// </summary>
	public class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		private readonly string resourceName;

		public LocalizedDisplayNameAttribute(string resourceName)
		{
			this.resourceName = resourceName;
		}

		public override string DisplayName
		{
			get
			{
				// Looked up on every read, so the name follows the current culture instead of
				// being fixed when the attribute is created.
				return CultureResources.GetString(this.resourceName);
			}
		}
	}
}

using System;

namespace ZENBEZA.Utilities
{
	/// <summary>
	/// Configuring the panel's key and card data (038's control factory gives it the secure-data
	/// control, as IControlSecureData). No file of the tree declares it; written from its users.
	/// </summary>
	public interface IControlConfigureSecureData : IControlSecureData, IControlGeneric, IPanelControl, IDisposable
	{
	}
}

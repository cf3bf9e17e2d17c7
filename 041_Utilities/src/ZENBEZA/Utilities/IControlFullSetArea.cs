using System;

namespace ZENBEZA.Utilities
{
	/// <summary>
	/// The full set of areas (038's control factory, 035's area controllers): the
	/// set-area control under the kind it is asked for. No file of the tree declares it; written from
	/// its users, which call only IControlSetArea's members.
	/// </summary>
	public interface IControlFullSetArea : IControlSetArea, IControlGeneric, IPanelControl, IDisposable
	{
	}
}

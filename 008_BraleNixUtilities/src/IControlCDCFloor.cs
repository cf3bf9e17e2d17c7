using System;
using UdPluginApi.Controls;

namespace BraleNix.Utilities
{
	/// <summary>
	/// Floor access control, addressed by lift id and floor id.
	/// </summary>
	public interface IControlCDCFloor : IControlGeneric, IPanelControl, IDisposable
	{
		bool Access(short liftId,  short floorId);
		bool Secure(short liftId,  short floorId);
	}
}

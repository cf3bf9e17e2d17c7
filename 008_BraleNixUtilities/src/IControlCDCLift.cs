using System;
using UdPluginApi.Controls;

namespace BraleNix.Utilities
{
	/// <summary>
	/// Enables or disables a whole lift by its id.
	/// </summary>
	public interface IControlCDCLift : IControlGeneric, IPanelControl, IDisposable
	{
		bool Disable(short liftId);
		bool Enable(short liftId);
	}
}

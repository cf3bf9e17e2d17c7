// Joined from ZENBEZA's Utilities (041 IControlCDCDoor.cs): a control kind BraleNix's session (006 PanelStatusSync) names.
using System;
using UdPluginApi.Controls;

namespace BraleNix.Utilities
{
	/// <summary>
	/// Door-only subset of the CDC door commands; the members mirror IControlDoor one for one.
	/// </summary>
	public interface IControlCDCDoor : IControlGeneric, IPanelControl, IDisposable
	{
		bool Open( short doorId);
		bool TimeOpen(short doorId, byte timeOpen);
		bool Lock( short doorId);
		bool Unlock( short doorId);
		bool Disable( short doorId);
		bool Enable( short doorId);
	}
}

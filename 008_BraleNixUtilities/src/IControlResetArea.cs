// Joined from ZENBEZA's Utilities (041 IControlResetArea.cs): a control kind BraleNix's session (006 PanelStatusSync) names.
using System;
using UdPluginApi.Controls;

namespace BraleNix.Utilities
{
	/// <summary>
	/// Walks area events with GetEvent, where true fetches the first and false the next, and
	/// confirms each by id.
	/// </summary>
	public interface IControlResetArea : IControlGeneric, IPanelControl, IDisposable
	{
		ControlAreaAlarm GetEvent(bool getFirst);
		bool ConfirmEvent(short eventId);
	}
}

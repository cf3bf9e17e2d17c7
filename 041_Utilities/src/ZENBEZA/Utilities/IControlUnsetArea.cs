/*
 * Area unsetting, with events walked by getFirst and confirmed by short id.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlUnsetArea : IControlGeneric, IPanelControl, IDisposable
	{
		bool UnsetAreas();
		ControlAreaAlarm GetEvent(bool getFirst);
		bool ConfirmEvent(short eventId);
	}

}

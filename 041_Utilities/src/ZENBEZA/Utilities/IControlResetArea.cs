/*
 * Area reset events are walked by getFirst and confirmed by short id.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlResetArea : IControlGeneric, IPanelControl, IDisposable
	{
		ControlAreaAlarm GetEvent(bool getFirst);
		bool ConfirmEvent(short eventId);
	}
}

/*
 * Pending events are walked with GetEvent's getFirst flag and confirmed by short event id.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlConfirmPendingEvents : IControlGeneric, IPanelControl, IDisposable
	{
		bool StartConfirm();
		ControlAreaAlarm GetEvent(bool getFirst);
		bool ConfirmEvent(short eventId);
	}
}

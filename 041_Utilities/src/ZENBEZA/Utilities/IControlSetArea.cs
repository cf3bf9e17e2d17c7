/*
 * Area setting, plain or forced; faults, active and inhibited events are walked by getFirst and
 * inhibited by Int16 event id.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlSetArea : IControlGeneric, IPanelControl, IDisposable
	{
		bool SetAreas();
		ControlAreaAlarm GetFault(bool getFirst);
		ControlAreaAlarm GetActive( bool getFirst);
		ControlAreaAlarm GetInhibited(bool getFirst);
		bool InhibitFault(Int16 eventId);
		bool InhibitActive(Int16 eventId);
		bool ForcedSetAreas();
	}
}

/*
 * Walk lists, events and results are each walked by getFirst; StartWalk takes a reporting flag and
 * AddZone an int zone index.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlWalkTest : IControlGeneric, IPanelControl, IDisposable
	{
		ControlAreaAlarm GetWalkList( bool getFirst);
		ControlAreaAlarm GetWalkEvent( bool getFirst);
		ControlAreaAlarm GetWalkResult(bool getFirst);

		bool StartWalk(bool reporting);
		int GetWalkWarnTime();
		bool AddZone(int zoneIndex);
		
	}
}

/*
 * Door commands by short door id, each reporting bool; the members are the same as
 * IControlCDCDoor's.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlDoor : IControlGeneric, IPanelControl, IDisposable
	{
		bool Open( short doorId);
		bool TimeOpen(short doorId, byte timeOpen);
		bool Lock( short doorId);
		bool Unlock( short doorId);
		bool Disable( short doorId);
		bool Enable( short doorId);
	}
}

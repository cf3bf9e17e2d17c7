/*
 * Zone isolate, inhibit and shunt commands and their reversals, by short zone id, each reporting
 * bool.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlZone : IControlGeneric, IPanelControl, IDisposable
	{
		bool Isolate(short zoneId);
		bool UnIsolate(short zoneId);
		bool Inhibit(short zoneId);
		bool UnInhibit(short zoneId);
		bool Shunt(short zoneId);
		bool UnShunt(short zoneId);
	}
}

using System;
using UdPluginApi.Controls;
using System.Collections.Generic;


namespace BraleNix.Utilities.common
{
	/// <summary>
	/// Control surface for a CDC panel. Plain methods address a door or lift by its id alone; the
	/// Extended variants also take the DGPID that owns it.
	/// </summary>
	public interface IControlCDC : IPanelControl, IDisposable
	{
		bool Open(short doorId);
		bool TimeOpen(short doorId, byte timeOpen);
		bool Lock(short doorId);
		bool Unlock(short doorId);
		/// <summary>
		/// Extended forms carry the owning DGPID as a separate argument; keep the argument order
		/// doorId first, DGPID last.
		/// </summary>
		bool DoorDisableExtended(short doorId, short DGPID);
		bool DoorEnableExtended(short doorId, short DGPID);
		bool OpenExtended(short doorId, short DGPID);
		bool TimeOpenExtended(short doorId, byte timeOpen, short DGPID);
		bool LockExtended(short doorId, short DGPID);
		bool UnlockExtended(short doorId, short DGPID);
		bool DoorDisable(short doorId);
		bool DoorEnable(short doorId);
		/// <summary>
		/// RAS and sub-DGP operations take the device index first and the owning DGP index second.
		/// </summary>
		bool IsolateRas(short RasId, short DgpId);
		bool UnisolateRas(short RasId, short DgpId);
		bool ResetScKeyRas(short RasId, short DgpId);
		bool UnisolateSubDGP(short SubDgpId, short DgpId);
		bool IsolateSubDGP(short SubDgpId, short DgpId);
		bool ResetScKeyDGP(short SubDgpId, short DgpId);
		
		/// <summary>
		/// State readers return named flags keyed by string, so callers must look flags up by name
		/// rather than by position.
		/// </summary>
		Dictionary<string,bool> ReadDoorState (int dgpIndex, int doorIndex);
		/// <summary>
		/// liftIndex is a byte here while dgpIndex and floorIndex are int.
		/// </summary>
		Dictionary<string,bool> ReadFloorState (int dgpIndex, byte liftIndex, int floorIndex);
		string ReadDoorVersion(int dgpIndex);
		Dictionary<string,bool> ReadRASState (int dgpIndex, int rasIndex);
		string ReadRASVersion(int dgpIndex);
		Dictionary<string,bool> ReadDGPState (int dgpIndex, int subDGPState);
		string ReadDGPVersion(int dgpIndex);
		Dictionary<string,bool> ReadCDCState (int dgpIndex, int DGPState);
		Dictionary<string,bool> ReadLiftState (int dgpIndex, int doorIndex);
		string ReadCDCVersion(int dgpIndex);
		
		bool LiftDisableExtended(short liftId, short DGPID);
		bool LiftEnableExtended(short liftId, short DGPID);
		bool LiftDisable(short liftId);
		bool LiftEnable(short liftId);
		
		/// <summary>
		/// Floor commands put DGPID first and identify the lift by its local id within that DGP,
		/// unlike the lift commands, which take liftId first.
		/// </summary>
		bool FloorAccess(short DGPID, byte floorId, byte localLiftID);
		bool FloorAccessExtended(short DGPID, byte floorId, byte localLiftID);
		bool FloorSecure(short DGPID, byte floorId, byte localLiftID);
		bool FloorSecureExtended(short DGPID, byte floorId, byte localLiftID);
		
	}
}

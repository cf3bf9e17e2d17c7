/*
 * Contract for direct control of CDC hardware, extending IPanelControl and IDisposable. It pairs
 * door, lift and floor commands with Extended forms that also take a DGP id. It offers isolate,
 * unisolate and key reset for RAS and sub-DGP units. It reads per-device state as flag-name to
 * value dictionaries, the shape IStatusControl.UpdateStatuses takes, and reads versions as
 * strings. Commands take short ids and return a bool.
 */
namespace SYTELOR.Utilities.common
{
    using System;
    using System.Collections.Generic;

    public interface IControlCDC : IPanelControl, IDisposable
    {
        bool Open(short doorId);
        /// <summary>
        /// timeOpen is a byte, so the open time is limited to 0 through 255.
        /// </summary>
        bool TimeOpen(short doorId, byte timeOpen);
        bool Lock(short doorId);
        bool Unlock(short doorId);
        bool DoorDisableExtended(short doorId, short DGPID);
        bool DoorEnableExtended(short doorId, short DGPID);
        bool OpenExtended(short doorId, short DGPID);
        bool TimeOpenExtended(short doorId, byte timeOpen, short DGPID);
        bool LockExtended(short doorId, short DGPID);
        bool UnlockExtended(short doorId, short DGPID);
        bool DoorDisable(short doorId);
        bool DoorEnable(short doorId);
        bool IsolateRas(short RasId, short DgpId);
        bool UnisolateRas(short RasId, short DgpId);
        bool ResetScKeyRas(short RasId, short DgpId);
        bool UnisolateSubDGP(short SubDgpId, short DgpId);
        bool IsolateSubDGP(short SubDgpId, short DgpId);
        bool ResetScKeyDGP(short SubDgpId, short DgpId);
        /// <summary>
        /// State reads take int indices while commands take short ids, so callers convert between
        /// the two.
        /// </summary>
        Dictionary<string, bool> ReadDoorState(int dgpIndex, int doorIndex);
        /// <summary>
        /// liftIndex is a byte, unlike the int DGP and floor indices beside it.
        /// </summary>
        Dictionary<string, bool> ReadFloorState(int dgpIndex, byte liftIndex, int floorIndex);
        string ReadDoorVersion(int dgpIndex);
        Dictionary<string, bool> ReadRASState(int dgpIndex, int rasIndex);
        string ReadRASVersion(int dgpIndex);
        Dictionary<string, bool> ReadDGPState(int dgpIndex, int subDGPState);
        string ReadDGPVersion(int dgpIndex);
        Dictionary<string, bool> ReadCDCState(int dgpIndex, int DGPState);
        Dictionary<string, bool> ReadLiftState(int dgpIndex, int doorIndex);
        string ReadCDCVersion(int dgpIndex);
        bool LiftDisableExtended(short liftId, short DGPID);
        bool LiftEnableExtended(short liftId, short DGPID);
        bool LiftDisable(short liftId);
        bool LiftEnable(short liftId);
        /// <summary>
        /// Floor commands take the DGP id first, then byte floor and local lift ids, each limited
        /// to 0 through 255.
        /// </summary>
        bool FloorAccess(short DGPID, byte floorId, byte localLiftID);
        bool FloorAccessExtended(short DGPID, byte floorId, byte localLiftID);
        bool FloorSecure(short DGPID, byte floorId, byte localLiftID);
        bool FloorSecureExtended(short DGPID, byte floorId, byte localLiftID);
    }
}

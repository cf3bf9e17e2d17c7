/*
 * Isolation, battery test, forced state and SC key commands, each addressed by a short device
 * class id and device id, with bool results.
 */
using System;


namespace ZENBEZA.Utilities
{
	public interface IControlDevice : IControlGeneric, IPanelControl, IDisposable
	{
		bool Isolate(short deviceClassId, short deviceId);
		bool UnIsolate(short deviceClassId, short deviceId);
		bool StartBatteryTest(short deviceClassId, short deviceId, short testTime);
		bool CancelBatteryTest(short deviceClassId, short deviceId);
		bool ForceActivate(short deviceClassId, short deviceId);
		bool ForceInactivate(short deviceClassId, short deviceId);
		bool ForceCancel(short deviceClassId, short deviceId);
		/// <summary>
		/// The only member without a device class id.
		/// </summary>
		bool GetDoorCDCData(short deviceId);
		bool ResetSCKey(short deviceClassId, short deviceId);
	}
}

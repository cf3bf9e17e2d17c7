/*
 * Firmware upgrade session: status queries, bool steps to begin, execute, cancel or auto-update,
 * device names by type, and CloseSession.
 */
using System;
using System.Collections.Generic;

namespace ZENBEZA.Utilities
{

	public interface IControlFirmwareUpgrade : IControlGeneric, IPanelControl, IDisposable
	{
		FirmwareUpgradeStatusData GetUpgradeStatus();
		string[] GetVersionStatus();
		void CloseSession();
		bool BeginUpdate();
		bool CancelUpdate();
		bool ExecuteUpdate();
		bool BeginAutoUpdate();
		List<DeviceData> GetDeviceNames(int deviceType);
	}
}

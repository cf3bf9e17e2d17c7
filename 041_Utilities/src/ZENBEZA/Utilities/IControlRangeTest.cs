/*
 * Cameras are listed, added by index and started, and each result arrives through OnTested; Rssi
 * and HdrQI are nullable, so a result can lack them.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlRangeTestStatus {
		int Camera {get;}
		bool Status { get; }
		int? Rssi { get; }
		int? HdrQI { get; }
	}

	public interface IControlRangeTest : IControlGeneric, IPanelControl, IDisposable
	{
		event Action<IControlRangeTestStatus> OnTested;

		int[] GetCameras();
		bool AddCamera(int cameraIndex);
		bool Start();
	}
}

using System.Collections.Generic;
using System.Linq;
using RalroLin.Api;

/// <summary>
/// Keeps the device locks of the sessions of this application.
/// </summary>
internal sealed class DeviceLocker : IDeviceLocker
{
	private readonly Dictionary<int, int> locks = new Dictionary<int, int>();

	private readonly Dictionary<int, string> operators = new Dictionary<int, string>();

	private readonly HashSet<int> toBeReleased = new HashSet<int>();

	private DeviceLocker()
	{
	}

	bool IDeviceLocker.IsDeviceAvailable(int deviceIdentifier, int sessionIdentifier)
	{
		lock (locks) return !locks.TryGetValue(deviceIdentifier, out int owner) || owner == sessionIdentifier;
	}

	bool IDeviceLocker.LockDevice(IApplicationSession appSession, EditLevel level, int deviceId, string operatorName, string PcID)
	{
		lock (locks)
		{
			if (locks.TryGetValue(deviceId, out int owner) && owner != appSession.SessionIdentifier)
			{
				return false;
			}
			locks[deviceId] = appSession.SessionIdentifier;
			operators[deviceId] = operatorName;
			return true;
		}
	}

	bool IDeviceLocker.ReleaseDevice(int deviceId)
	{
		lock (locks)
		{
			operators.Remove(deviceId);
			toBeReleased.Remove(deviceId);
			return locks.Remove(deviceId);
		}
	}

	/// <summary>
	/// Devices are released by the service when they are locked by no session, or when they
	/// were marked to be released (the monitor's Release).
	/// </summary>
	IEnumerable<int> IDeviceLocker.SelectDevicesToBeReleased(IEnumerable<int> deviceIdentifiers)
	{
		lock (locks) return deviceIdentifiers.Where(deviceIdentifier => !locks.ContainsKey(deviceIdentifier) || toBeReleased.Contains(deviceIdentifier)).ToList();
	}

	void IDeviceLocker.MarkDeviceToBeReleased(int deviceIdentifier)
	{
		lock (locks) toBeReleased.Add(deviceIdentifier);
	}

	string IDeviceLocker.GetOperatorName(int deviceIdentifier)
	{
		lock (locks) return operators.TryGetValue(deviceIdentifier, out string name) ? name ?? string.Empty : string.Empty;
	}

	bool IDeviceLocker.IsDeviceLocked(int deviceIdentifier)
	{
		lock (locks) return locks.ContainsKey(deviceIdentifier);
	}
}

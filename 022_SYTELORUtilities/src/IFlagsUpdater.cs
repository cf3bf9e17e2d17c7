/*
 * Contract for reading a device's named status flags, with progress sent through info and failures
 * through warn, and for clearing that device type's errors.
 */
namespace SYTELOR.Utilities
{
    using System;
    using System.Collections.Generic;

    public interface IFlagsUpdater
    {
        IDictionary<string, bool> GetStatusFlags(CDC4Devices dev, int deviceId, int auxIndex, Action<int, string> info, Action<Exception> warn);

		void ResetErrors(CDC4Devices dev);
	}
}

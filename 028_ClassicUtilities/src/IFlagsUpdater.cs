/*
 * Contract that reads named boolean status flags for a device, reporting progress and exceptions
 * through callbacks, and resets errors.
 */
using System;
using System.Collections.Generic;

namespace Classic.Utilities
{
    public interface IFlagsUpdater
    {
        IDictionary<string, bool> GetStatusFlags(ATSDevices dev, int deviceId, Action<int, string> info, Action<Exception> warn);
        void ResetErrors(ATSDevices dev);
    }
}

/*
 * Starts and stops a command-and-control session that reports to an IPanelStatusObserver. It opens
 * typed panel controls chosen by areas or privileges, and reads device status and panel time.
 */
using System;
using System.Collections.Generic;

namespace IXRIREL.Utilities
{
    public interface IActiveSystemControl
    {
        bool IsActive { get; }
        void StartCommandAndControl(IPanelStatusObserver observer);
        void StopCommandAndControl();
        T BeginControl<T>(params int[] areas) where T : IPanelControl;
        T BeginControl<T>(params string[] privileges) where T : IPanelControl;
        void RequestStatus(int deviceType, int[] indexes);
        IDictionary<string, bool> UpdateDeviceStatus(int deviceType, int index);
        DateTime GetPanelDateTime();
    }
}

/*
 * A range test over cameras added by index. OnTested passes an IControlRangeTestStatus whose Rssi
 * and HdrQI may be null.
 */
using System;
namespace IXRIREL.Utilities
{
    public interface IControlRangeTest : IControlGeneric
    {
        event Action<IControlRangeTestStatus> OnTested;
        int[] GetCameras();
        bool AddCamera(int cameraIndex);
        bool Start();
    }

    public interface IControlRangeTestStatus
    {
        int Camera { get; }
        bool Status { get; }
        int? Rssi { get; }
        int? HdrQI { get; }
    }
}

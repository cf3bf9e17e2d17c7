/*
 * Isolates or unisolates a device, and starts or cancels its battery test, naming the device by a
 * short class id and a short device id.
 */
namespace IXRIREL.Utilities
{
    public interface IControlDevice : IControlGeneric
    {
        bool Isolate(short deviceClassId, short deviceId);
        bool UnIsolate(short deviceClassId, short deviceId);
        bool StartBatteryTest(short deviceClassId, short deviceId);
        bool CancelBatteryTest(short deviceClassId, short deviceId);
    }
}

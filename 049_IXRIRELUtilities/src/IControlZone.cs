/*
 * Isolates, unisolates, inhibits or uninhibits a zone by a short id.
 */
namespace IXRIREL.Utilities
{
    public interface IControlZone : IControlGeneric
    {
        bool Isolate(short zoneId);
        bool UnIsolate(short zoneId);
        bool Inhibit(short zoneId);
        bool UnInhibit(short zoneId);
    }


}

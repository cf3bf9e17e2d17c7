/*
 * Starts or stops a remote PC connection by a short id and returns a bool.
 */
namespace IXRIREL.Utilities
{
    public interface IControlRemotePCConnection : IControlGeneric
    {
        bool StartPCConnection(short connectionId);
        bool StopPCConnection(short connectionId);
    }


}

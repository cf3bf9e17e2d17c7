using System.ServiceModel;

namespace ServicesManager.CommunicationService
{
    /// <summary>
    /// The binding the clients use to reach a communication service: the same default NetTcpBinding
    /// the service's configuration names for its endpoint ("netTcpBinding", no binding
    /// configuration).
    /// </summary>
    public static class CommunicationServiceObject
    {
        public static NetTcpBinding CreateNetTcpBinding()
        {
            return new NetTcpBinding();
        }
    }

    /// <summary>
    /// The address scheme of the timed streamed security variant of the net.tcp binding.
    /// </summary>
    public static class TimedStreamedSecurityNetTcpBinding
    {
        public const string SchemaName = "net.tcp.tss://";
    }
}

/*
 * Settings a probe draws on: a message factory, the retry count and timeout for each send, a node
 * address, two candidate passwords and an encryption key.
 */
using Ace;

namespace SYTELOR.Panel.Connection.Probe
{
    public interface IProbeSettings
    {
        IMessageFactory Factory { get; }

        int Retries { get; }

        int Timeout { get; }

        int Address { get; }

        string BestPassword { get; }

        string AltPassword { get; }

        byte[] EncryptionKey { get; }
    }
}

using System;

namespace Ace.Communication
{
    public partial class DallatraCommunicationChannel
    {
        private sealed partial class ReceiveState
        {
            /// <summary>
            /// Starts the next read of the relay stream; ReadCallback receives the stream as state.
            /// </summary>
            internal void Run(object state)
            {
                try
                {
                    channel.pendingRead = stream.BeginRead(channel.readBuffer, 0, channel.readBuffer.Length, channel.ReadCallback, stream);
                }
                catch (Exception exception)
                {
                    channel.ForwardException(exception);
                }
            }
        }
    }
}

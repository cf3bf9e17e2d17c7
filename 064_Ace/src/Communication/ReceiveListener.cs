using System;

namespace Ace.Communication
{
    /// <summary>
    /// Adapts a data handler and an error handler to ICommunicationChannelListener.
    /// </summary>
    internal sealed class ReceiveListener : ICommunicationChannelListener
    {
        public ReceiveListener(EventHandler<CommunicationChannelDataReceivedEventArgs> dataHandler, UnhandledExceptionEventHandler errorHandler)
        {
            m_dataHandler = dataHandler;
            m_errorHandler = errorHandler;
        }

        public void OnData(object sender, CommunicationChannelDataReceivedEventArgs eventArgs)
        {
            m_dataHandler(sender, eventArgs);
        }

        public void OnError(object sender, UnhandledExceptionEventArgs eventArgs)
        {
            m_errorHandler(sender, eventArgs);
        }

        private readonly EventHandler<CommunicationChannelDataReceivedEventArgs> m_dataHandler;
        private readonly UnhandledExceptionEventHandler m_errorHandler;
    }
}

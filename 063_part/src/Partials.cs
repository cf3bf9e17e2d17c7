using System;

internal abstract partial class CommunicationChannelBase
{
    /// <summary>
    /// Ends the request that was pending when the channel was detached.
    /// </summary>
    private static void ReleaseDetachedTimer(object timer)
    {
        ((RetryTimer)timer).Fail(new System.IO.IOException(ExceptionMessages.ChannelClosed()));
    }

    private sealed partial class PingState
    {
        /// <summary>
        /// Writes the poll frame and reports it sent, which arms the timeout.
        /// </summary>
        internal void Send(object state, Action<object> sent, object sentState)
        {
            owner.Write(payload, 0, payload.Length);
            sent(sentState);
        }

        /// <summary>
        /// A reply other than a bare acknowledgement carries data and is dispatched; no reply means
        /// the link is lost.
        /// </summary>
        internal void OnCompleted(object state, byte[] response, Exception error)
        {
            owner.ClearPendingTimer(pingSession);
            if (error != null)
            {
                owner.GetDispatcher().ReportError(error);
            }
            else if (response == null)
            {
                owner.GetDispatcher().ReportConnectionState(false);
            }
            else if (response.Length > 1)
            {
                owner.DispatchMessage(response);
            }

            owner.ReleaseResources(response, response != null);
        }
    }
}

internal sealed partial class ChannelWriter
{
    private sealed partial class WriteClosure
    {
        internal void Run(IDisposable subscription)
        {
            owner._subscription = subscription;
            completion(null);
        }
    }
}

internal sealed partial class SerialExecutor
{
    /// <summary>
    /// Runs the first queued action with the releaser won in Enqueue.
    /// </summary>
    private void RunQueued(object releaser)
    {
        Action<IDisposable> action;
        lock (_queue)
        {
            action = _queue.Dequeue();
        }

        action((IDisposable)releaser);
    }
}

internal sealed partial class ReceiveSink
{
    private sealed partial class ReceiveOperation
    {
        private bool m_disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sends the request and waits timeout milliseconds for the answer, resending it up to
        /// retries times; the answer or the error goes to the callback.
        /// </summary>
        internal void Start(int timeout, int retries)
        {
            m_retryTimer = new RetryTimer(timeout, retries, Send, Completed, null);
            m_connection.SetPendingTimer(m_retryTimer);
            m_retryTimer.Start();
        }

        private void Dispose(bool disposing)
        {
            if (disposing && !m_disposed)
            {
                m_disposed = true;
                var timer = m_retryTimer;
                if (timer != null)
                {
                    m_connection.ClearPendingTimer(timer);
                    timer.Dispose();
                }
            }
        }

        private void Send(object state, Action<object> sent, object sentState)
        {
            var frame = m_connection.Encrypt(m_connection.CreateResponse(m_request));
            m_connection.Write(frame, 0, frame.Length);
            sent(sentState);
        }

        private void Completed(object state, byte[] response, Exception error)
        {
            m_connection.ClearPendingTimer(m_retryTimer);
            m_callback(response, error ?? (response == null ? new TimeoutException() : null));
        }
    }
}

/*
 * Connects to a named pipe on the local machine and exposes it as an ICommunicationChannel with at
 * most one listener. Connect opens the pipe and starts a read loop: each completed read copies its
 * bytes to the current listener and then starts the next read into the shared buffer. Write blocks
 * until its asynchronous write finishes. Errors in writes, reads and listener callbacks are logged
 * and swallowed, and a zero-byte read ends the loop.
 */
using System;
using System.IO.Pipes;
using System.Threading;

using Ace;


namespace BraleNixPlugin
{
	internal sealed class NamedPipeChannel : ICommunicationChannel, IDisposable
	{
		/// <summary>
		/// Every read reuses this buffer; OnRead copies the data out before starting the next read,
		/// which would overwrite it.
		/// </summary>
		private readonly byte[] readBuffer;
		private NamedPipeClientStream pipe;
		private ICommunicationChannelListener listener;




		internal NamedPipeChannel()
		{
			this.readBuffer = new byte[1024];
		}

		internal void Connect(string pipeName)
		{
			Diagnostics2.abf().WriteLine("Creating named pipe: {0}", pipeName);


			this.pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
			Diagnostics2.abf().WriteLine("Named pipe client is created: {0}", pipeName);


			// Waits up to 5000 ms; on a timeout it throws out of Connect before any read starts.
			this.pipe.Connect(5000);
			Diagnostics2.abf().WriteLine("Named pipe client is connected to the Luna server: {0}", pipeName);


			this.pipe.BeginRead(this.readBuffer, 0, this.readBuffer.Length, new AsyncCallback(this.OnRead), null);
		}

		internal void Disconnect()
		{
			Diagnostics2.abh().WriteLine("Closing named pipe");

			this.pipe.Close();
		}

		bool ICommunicationChannel.AddListener(ICommunicationChannelListener newListener)
		{
			// Sets the listener only when none is set, so a second AddListener returns false
			// instead of replacing the first.
			return Interlocked.CompareExchange(ref this.listener, newListener, null) == null;
		}

		bool ICommunicationChannel.RemoveListener(ICommunicationChannelListener oldListener)
		{
			// Clears the listener only if oldListener is the current one; otherwise it returns
			// false and leaves the field unchanged.
			return Interlocked.CompareExchange(ref this.listener, null, oldListener) == oldListener;
		}

		void ICommunicationChannel.Write(byte[] buffer, int offset, int count)
		{
			try
			{
				IAsyncResult result = this.pipe.BeginWrite(buffer, offset, count, null, null);
				// Waiting on the handle makes the write synchronous for the caller; EndWrite then
				// raises any write error into the catch.
				result.AsyncWaitHandle.WaitOne();
				this.pipe.EndWrite(result);
			}
			catch (Exception exception)
			{
				Diagnostics2.abg().WriteLine("Given exception by Write(byte[], int, int), exception : {0}", exception);
			}
			finally
			{
			}
		}

		private void OnRead(IAsyncResult result)
		{
			try
			{
				int count = this.pipe.EndRead(result);
				// Zero bytes means end of stream, so no further read is started.
				if (count == 0)
				{
					return;
				}
				// Read once into a local so that a concurrent RemoveListener cannot null it
				// between the check and the call.
				ICommunicationChannelListener currentListener = this.listener;
				if (currentListener != null)
				{
					byte[] data = new byte[count];
					Buffer.BlockCopy(this.readBuffer, 0, data, 0, count);
					try
					{
						currentListener.OnData(this, new CommunicationChannelDataReceivedEventArgs(data, 0, count));
					}
					catch (Exception exception)
					{
						Diagnostics2.abg().WriteLine("Given exception by OnData method, exception : {0}", exception);
					}
				}
				// Reached only after a successful read; any exception in EndRead or BeginRead ends
				// the loop after logging.
				this.pipe.BeginRead(this.readBuffer, 0, this.readBuffer.Length, new AsyncCallback(this.OnRead), null);
			}
			catch (Exception exception)
			{
				Diagnostics2.abg().WriteLine("Given exception by Connection_OnRead method. Exception : {0}", exception);
			}
		}

		void IDisposable.Dispose()
		{
			if (this.pipe != null)
			{
				this.pipe.Dispose();
			}
			GC.SuppressFinalize(this);
		}
	}
}

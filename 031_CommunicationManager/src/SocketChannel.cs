/*
 * Adapts a connected socket to a communication channel. One 4096-byte buffer is refilled by
 * ReceiveAsync, each chunk goes to DataReceived and the next read starts, with the first read
 * begun in the constructor. Writes claim one shared SocketAsyncEventArgs when it is free and fresh
 * args otherwise. A socket error or a zero-byte read forwards the error when there is one and runs
 * Disconnect, which queues the Closed handlers on the thread pool and then disconnects and
 * disposes the socket.
 */
using System;
using System.Net.Sockets;
using System.Threading;

using Ace.Communication;

internal sealed class SocketChannel : AbstractCommunicationChannel
{
	private readonly byte[] _packetBufferFromClient = new byte[4096];

	private readonly Socket _socketToClient;
	private readonly SocketAsyncEventArgs _readEvent = new SocketAsyncEventArgs();
	private readonly SocketAsyncEventArgs _writeEvent = new SocketAsyncEventArgs();
	/// <summary>
	/// Null while the shared write args are free; set to _writeEvent while a write holds them.
	/// </summary>
	private SocketAsyncEventArgs _ioRequest;
	private EventHandler _eventHandler;

	internal SocketChannel(Socket socket)
	{
		_socketToClient = socket;

		_readEvent.Completed += OnAsyncReadCompleted;
		_readEvent.SetBuffer(_packetBufferFromClient, 0, _packetBufferFromClient.Length);

		_writeEvent.Completed += OnAsyncWriteCompleted;
		
		StartRead();
	}

	internal void AddClosed(EventHandler value)
	{
		EventHandler exchange = _eventHandler;

		// Lock-free add: the combined list is published only if no other thread changed it
		// meanwhile; otherwise the loop retries with the list just read.
		while (true)
		{
			EventHandler original = exchange;
			EventHandler merged = (EventHandler)Delegate.Combine(original, value);
			exchange = Interlocked.CompareExchange(ref _eventHandler, merged, original);

			if (exchange != original) continue;
			break;
		}
	}

	internal void RemoveClosed(EventHandler value)
	{
		EventHandler exchange = _eventHandler;

		while (true)
		{
			EventHandler original = exchange;
			EventHandler updated = (EventHandler)Delegate.Remove(original, value);
			exchange = Interlocked.CompareExchange(ref _eventHandler, updated, original);

			if (exchange != original) continue;
			break;
		}
	}

	public override void Write(byte[] array, int offset, int count)
	{
		// A write that finds the shared args taken gets new args, so it doesn't change the buffer
		// of a send already in progress.
		SocketAsyncEventArgs exchange = Interlocked.CompareExchange(ref _ioRequest, _writeEvent, null);

		if (exchange != null)
		{
			exchange = new SocketAsyncEventArgs();
			exchange.Completed += OnAsyncWriteCompleted;
		}
		else
		{
			exchange = _ioRequest;
		}

		exchange.SetBuffer(array, offset, count);

		// False means the send finished synchronously and Completed won't fire, so the result is
		// handled here.
		if (!_socketToClient.SendAsync(exchange))
			HandleWriteCompleted(exchange);
	}

	internal void RaiseClosed()
	{
		Disconnect();
	}

	protected override void Dispose(bool disposing)
	{
		try
		{
			if (disposing)
				Disconnect();
		}
		finally
		{
			base.Dispose(disposing);
		}
	}

	private static void DisconnectWork(object source, SocketAsyncEventArgs arguments)
	{
		((IDisposable)arguments.UserToken).Dispose();
		arguments.Dispose();
	}

	private void Disconnect()
	{
		_ioRequest = null;

		// The handler list is snapshotted and invoked on the thread pool, not on the I/O callback
		// thread.
		EventHandler invokeList = _eventHandler;

		if (invokeList != null)
			ThreadPool.QueueUserWorkItem((threadContext) =>
			{
				EventHandler eventHandler = invokeList;

				eventHandler(this, EventArgs.Empty);
			});

		if (_socketToClient.Connected)
		{
			SocketAsyncEventArgs eventArgs = new SocketAsyncEventArgs();
			eventArgs.DisconnectReuseSocket = false;
			eventArgs.UserToken = _socketToClient;
			eventArgs.Completed += (sender, args) => DisconnectWork(sender, args);

			// Synchronous completion skips Completed, so cleanup runs directly; either way the
			// socket, held as UserToken, and the args are disposed.
			if (!_socketToClient.DisconnectAsync(eventArgs))
				DisconnectWork(_socketToClient, eventArgs);
		}
	}

	private void HandleReadCompleted()
	{
		if (_readEvent.SocketError != SocketError.Success)
		{
			ForwardException(new SocketException((int)_readEvent.SocketError));
			RaiseClosed();

			return;
		}

		// A successful zero-byte read means the peer closed its side, so the channel closes
		// instead of reading again.
		if (_readEvent.BytesTransferred == 0)
		{
			RaiseClosed();
			return;
		}

		DataReceived(_packetBufferFromClient, _readEvent.Offset, _readEvent.BytesTransferred);

		StartRead();
	}

	private void HandleWriteCompleted(SocketAsyncEventArgs arguments)
	{
		if (arguments.SocketError != SocketError.Success)
		{
			ForwardException(new SocketException((int)arguments.SocketError));
			RaiseClosed();

			return;
		}

		// If we are using the default instance, reset it now.
		if (ReferenceEquals(arguments, _writeEvent))
			_ioRequest = null;
	}

	private void OnAsyncReadCompleted(object sender, SocketAsyncEventArgs e) => HandleReadCompleted();
	private void OnAsyncWriteCompleted(object sender, SocketAsyncEventArgs e) => HandleWriteCompleted(e);

	private void StartRead()
	{
		bool execute;

		// Socket can throw ObjectDisposedException if it is closed while this code
		// executes.
		try
		{
			execute = _socketToClient.ReceiveAsync(_readEvent);
		}
		catch (ObjectDisposedException)
		{
			return;
		}

		// Keep reading if we did not have a pending IO request.
		if (!execute)
			HandleReadCompleted();
	}
}

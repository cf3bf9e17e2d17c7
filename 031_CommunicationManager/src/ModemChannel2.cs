/*
 * Drives a modem over an attached ICommunicationChannel in two modes. In command mode, incoming
 * bytes are split into response lines by lineDecoder. In online mode they are passed on through
 * DataReceived until noCarrierDetector finds its pattern. A CONNECT reply switches to online mode,
 * while SendCommand and EnterCommandMode write and then wait on responseLock until
 * ProcessCommandData hands over a reply and pulses. Line changes and echoed replies are raised
 * asynchronously, and handler failures go to ForwardException.
 */
using System;
using System.Text;
using System.Threading;
using Ace;
using Ace.Communication;
using System.Diagnostics.CodeAnalysis;

sealed class ModemChannel2 : AbstractCommunicationChannel
{
	#region Callback Class

	/// <summary>
	/// Pairs one handler with its channel, so the completion callback can call EndInvoke and
	/// forward any handler exception.
	/// </summary>
	private sealed class AsyncEventInvoker<T> where T : EventArgs
	{
		public EventHandler<T> handler;
		public ModemChannel2 owner;

		internal void EndInvokeCallback(IAsyncResult result)
		{
			try
			{
				handler.EndInvoke(result);
			}
			catch (Exception error)
			{
				owner.ForwardException(error);
			}
		}
	}
	#endregion
	#region Private Fields

	private readonly object channelLock = new object();
	/// <summary>
	/// The milliseconds that must pass after the last write before "+++" is sent.
	/// </summary>
	private readonly int guardDelay;
	private readonly Ace.ICommunicationChannelListener listener;
	/// <summary>
	/// Set while a writer waits. Only then do non-echo lines go into responseLine and pulse the
	/// waiter.
	/// </summary>
	private bool awaitingResponse;
	/// <summary>
	/// A hand-off slot for the line that woke a waiter.
	/// </summary>
	private byte[] responseLine;
	private bool isOnline;
	/// <summary>
	/// The Environment.TickCount of the last write or of going online, used by WaitGuardTime.
	/// </summary>
	private int lastWriteTick;
	private Ace.ICommunicationChannel channel;
	private bool disposed;
	private EventHandler<ModemLineEventArgs> lineChanged;
	private EventHandler<ModemEchoEventArgs> echoReceived;
	private readonly NoCarrierDetector noCarrierDetector = new NoCarrierDetector();
	private readonly Base64LineDecoder lineDecoder = new Base64LineDecoder();
	private readonly object responseLock = new object();
	private readonly object writeLock = new object();

	#endregion
	#region Constructors

	internal ModemChannel2(int delayMs)
	{
		listener = new ChannelListenerAdapter(OnDataReceived, OnUnhandledException);
		guardDelay = delayMs;
	}
	#endregion
	#region Public Events

	public void AddEchoHandler(EventHandler<ModemLineEventArgs> value)
	{
		EventHandler<ModemLineEventArgs> org;
		// A lock-free add that retries CompareExchange until no other thread changed the field
		// between the read and the swap. The other three handler methods work the same way.
		EventHandler<ModemLineEventArgs> cmp = lineChanged;
		do
		{
			org = cmp;
			EventHandler<ModemLineEventArgs> newvalue = (EventHandler<ModemLineEventArgs>)Delegate.Combine(org, value);
			cmp = Interlocked.CompareExchange(ref lineChanged, newvalue, org);
		} while (cmp != org);
	}

	public void RemoveEchoHandler(EventHandler<ModemLineEventArgs> value)
	{
		EventHandler<ModemLineEventArgs> org;
		EventHandler<ModemLineEventArgs> cmp = lineChanged;
		do
		{
			org = cmp;
			EventHandler<ModemLineEventArgs> newvalue = (EventHandler<ModemLineEventArgs>)Delegate.Remove(org, value);
			cmp = Interlocked.CompareExchange(ref lineChanged, newvalue, org);
		} while (cmp != org);
	}

	public void AddEchoHandler(EventHandler<ModemEchoEventArgs> value)
	{
		EventHandler<ModemEchoEventArgs> org;
		EventHandler<ModemEchoEventArgs> cmp = echoReceived;
		do
		{
			org = cmp;
			EventHandler<ModemEchoEventArgs> newvalue = (EventHandler<ModemEchoEventArgs>)Delegate.Combine(org, value);
			cmp = Interlocked.CompareExchange(ref echoReceived, newvalue, org);
		} while (cmp != org);
	}

	public void RemoveEchoHandler(EventHandler<ModemEchoEventArgs> value)
	{
		EventHandler<ModemEchoEventArgs> org;
		EventHandler<ModemEchoEventArgs> cmp = echoReceived;
		do
		{
			org = cmp;
			EventHandler<ModemEchoEventArgs> newvalue = (EventHandler<ModemEchoEventArgs>)Delegate.Remove(org, value);
			cmp = Interlocked.CompareExchange(ref echoReceived, newvalue, org);
		} while (cmp != org);
	}
	#endregion
	#region Internal Methods

	internal static Encoding GetLatin1Encoding()
	{
		// Code page 28591 is ISO-8859-1. The exception fallback makes encoding a char outside
		// Latin-1, such as '€', throw instead of becoming '?'.
		return Encoding.GetEncoding(28591, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
	}
	#endregion
	#region Protected Methods

	public override void Write(byte[] buffer, int offset, int count)
	{
		lock (writeLock)
		{
			// Data writes are only allowed online. In command mode, bytes go out through
			// SendCommand.
			if (!isOnline)
			{
				throw new InvalidOperationException(StringLookup.GetString(282938389));
			}
			channel.Write(buffer, offset, count);
			// Stamped after each write, so EnterCommandMode can keep the line quiet for guardDelay
			// first.
			lastWriteTick = Environment.TickCount;
		}
	}
	#endregion
	#region Internal Methods

	// WRN: This method could block indefinetly.
	internal bool SendCommand(string command, int timeout)
	{
		byte[] encoded = GetLatin1Encoding().GetBytes(command);
		if (!IsValidCommand(encoded))
		{
			throw new ArgumentException(StringLookup.GetString(282938369));
		}
		lock (responseLock)
		{
			lock (writeLock)
			{
				if (isOnline)
				{
					// While online, only a five-byte command with "H0" at positions 2 and 3, such
					// as "ATH0\r", is accepted, and the modem is first switched to command mode.
					if (encoded.Length != 5 || encoded[2] != 'H' || encoded[3] != '0')
					{
						throw new InvalidOperationException();
					}
					EnterCommandMode();
				}
				channel.Write(encoded, 0, encoded.Length);
				awaitingResponse = true;
				// Monitor.Wait releases only responseLock, so ProcessCommandData can pulse it.
				// writeLock stays held until the wait ends. The result is true only if a reply
				// pulsed before the timeout.
				return Monitor.Wait(responseLock, timeout);
			}
		}
	}

	internal void AttachChannel(ICommunicationChannel value)
	{
		lock (channelLock)
		{
			// Only one channel is attached at a time, so DetachChannel must run before a new one
			// is attached.
			if (channel != null)
			{
				throw new InvalidOperationException(StringLookup.GetString(282938423));
			}
			channel = value;
			channel.AddListener(listener);
			// A new channel always starts in command mode with an empty line decoder.
			isOnline = false;
			lineDecoder.Reset();
		}
	}

	internal void DetachChannel(bool dispose)
	{
		if (isOnline)
		{
			// When online, the modem is taken back to command mode and "ATH0\r" is written before
			// the channel is released.
			EnterCommandMode();
			byte[] cancelBuffer = new byte[] { (byte)'A', (byte)'T', (byte)'H', (byte)'0', (byte)'\r' };
			channel.Write(cancelBuffer, 0, cancelBuffer.Length);
		}
		// The Exchange lets only one caller obtain the channel to release and dispose.
		var swap = Interlocked.Exchange(ref channel, null);
		if (swap != null)
		{
			if (dispose)
			{
				// The listener is removed only on the disposing path.
				swap.RemoveListener(listener);
			}
			var disposable = swap as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
	}

	protected override void Dispose(bool disposing)
	{
		try
		{
			// Not a tipical candidate for finalization thread - just in case.
			if (disposing && !disposed)
			{
				disposed = true;
				Thread.MemoryBarrier();
			}
		}
		finally
		{
			if (disposing)
			{
				lock (channelLock)
				{
					DetachChannel(disposing);
				}
			}
			else
			{
				// On the finalizer path, channelLock is not taken.
				DetachChannel(disposing);
			}
			base.Dispose(disposing);
		}
	}

	private void OnDataReceived(object sender, CommunicationChannelDataReceivedEventArgs e)
	{
		byte[] buffer = e.Buffer;
		int offset = e.Offset;
		int count = e.Count;
		while (count > 0)
		{
			// Each mode handler returns the bytes it consumed. A chunk that switches mode part-way
			// is finished by the other handler on the next pass.
			int processed = isOnline ? ProcessOnlineData(buffer, offset, count) : ProcessCommandData(buffer, offset, count);
			offset += processed;
			count -= processed;
		}
	}

	private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
		ForwardException(e.ExceptionObject as Exception);
	}
	#endregion
	#region Private Methods

	// accepts AT or at commands of printable characters terminated by a carriage return
	private static bool IsValidCommand(byte[] ba)
	{
		// The shortest accepted command is "AT\r". "ATZ\r" passes, but "AT Z\r" fails because the
		// space is not above ' ', and "At" fails because the case is mixed.
		if (ba.Length < 3)
		{
			return false;
		}
		if (((ba[0] != 'A' || ba[1] != 'T') && (ba[0] != 'a' || ba[1] != 't')) || ba[ba.Length - 1] != '\r')
		{
			return false;
		}
		for (int i = 2; i < ba.Length - 1; i++)
		{
			if (ba[i] <= ' ' || ba[i] >= 127)
			{
				return false;
			}
		}
		return true;
	}

	private int ProcessOnlineData(byte[] buffer, int offset, int count)
	{
		// Pass data through until the line drops
		int stop = noCarrierDetector.Search(buffer, offset, count);
		if (stop < 0)
		{
			DataReceived(buffer, offset, count);
			return count;
		}
		// Bytes before stop - 11 are delivered as data. The rest, up to stop - 1, are consumed
		// without delivery, and the remaining input is parsed in command mode.
		int mark = stop - 11;
		if (mark > offset)
		{
			DataReceived(buffer, offset, mark - offset);
		}
		isOnline = false;
		Thread.MemoryBarrier();
		lineDecoder.Reset();
		// The freshly reset decoder is fed NoCarrierPattern, so command-mode parsing goes on as if
		// that text had arrived as a line.
		lineDecoder.Decode(NoCarrierDetector.NoCarrierPattern, 0, NoCarrierDetector.NoCarrierPattern.Length);
		RaiseAsync(lineChanged, ModemLineEventArgs.Offline);
		return stop - 1 - offset;
	}

	private int ProcessCommandData(byte[] buffer, int offset, int count)
	{
		// Read modem response lines
		int stop = lineDecoder.Decode(buffer, offset, count);
		if (stop < 0)
		{
			// There is no complete line yet. The decoder keeps the bytes, so all of them count as
			// consumed.
			return count;
		}
		byte[] line = lineDecoder.ToArray();
		if (line.Length == 0)
		{
			return stop - offset;
		}
		// Lines starting with AT or at count as echoes of sent commands and never wake a waiter.
		bool at = line.Length >= 2 &&
		(line[0] == 'A' && line[1] == 'T' ||
		(line[0] == 'a' && line[1] == 't'));
		lock (responseLock)
		{
			if (awaitingResponse && !at)
			{
				responseLine = line;
				Monitor.Pulse(responseLock);
				// echoReceived fires only for lines that answered a waiting writer.
				RaiseAsync(echoReceived, new ModemEchoEventArgs(GetLatin1Encoding().GetString(line)));
			}
		}
		// "CONNECT" alone or followed by a space, as in "CONNECT 9600", goes online. "CONNECTED"
		// does not, and neither does any line of 255 bytes or more.
		if (line.Length >= 7 && line.Length < 255 &&
			line[0] == 'C' && line[1] == 'O' && line[2] == 'N' && line[3] == 'N' && line[4] == 'E' && line[5] == 'C' && line[6] == 'T')
		{
			if (line.Length == 7 || line[7] == ' ')
			{
				isOnline = true;
				// Counts as a write, so the guard time runs from the moment the line came up.
				lastWriteTick = Environment.TickCount;
				Thread.MemoryBarrier();
				noCarrierDetector.Reset();
				RaiseAsync(lineChanged, ModemLineEventArgs.Online);
			}
		}
		return stop - offset;
	}

	[SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Class for free-threaded cleanup code")]
	private void RaiseAsync<T>(EventHandler<T> handler, T e) where T : EventArgs
	{
		EventHandler<T> handler2 = handler;
		if (handler2 == null)
		{
			return;
		}

		AsyncEventInvoker<T> wrapper = new AsyncEventInvoker<T> { handler = handler2, owner = this };
		AsyncCallback cb = new AsyncCallback(wrapper.EndInvokeCallback);
		try
		{
			// BeginInvoke runs the handler on a pool thread so the receive path is not blocked. A
			// failure to start the call is forwarded as well.
			handler2.BeginInvoke(this, e, cb, null);
		}
		catch (Exception error)
		{
			ForwardException(error);
		}
	}

	private void WaitGuardTime(int delay)
	{
		if (delay > 0)
		{
			// Sleeps only for the remainder. With a delay of 1000 and the last write 300 ms ago,
			// it sleeps 700 ms. A diff of zero or less, as after a tick wrap, skips the wait.
			int diff = Environment.TickCount - lastWriteTick;
			if (diff > 0 && diff < delay)
			{
				Thread.Sleep(delay - diff);
			}
		}
	}

	[SuppressMessage("Performance", "CA1849:Call async methods when in an async method", Justification = "Missing async methods")]
	private void EnterCommandMode()
	{
		lock (responseLock)
		{
			// Cleared first so that Write rejects data and incoming bytes are parsed as response
			// lines.
			isOnline = false;
			WaitGuardTime(guardDelay);
			byte[] offlineBytes = new[] { (byte)'+', (byte)'+', (byte)'+' };
			channel.Write(offlineBytes, 0, offlineBytes.Length);
			try
			{
				int stamp1 = Environment.TickCount;
				int stamp2 = stamp1 + 3000;
				awaitingResponse = true;
				// Waits 3000 ms in total. After each non-OK line, stamp1 moves forward and shrinks
				// the next wait. On timeout the method returns without an error.
				while (Monitor.Wait(responseLock, stamp2 - stamp1))
				{
					byte[] line = responseLine;
					responseLine = null;
					// Only the exact reply "OK" ends the wait early.
					if (line.Length == 2 && line[0] == 'O' && line[1] == 'K')
					{
						return;
					}
					stamp1 = Environment.TickCount;
				}
			}
			finally
			{
				awaitingResponse = false;
			}
		}
	}
	#endregion
}

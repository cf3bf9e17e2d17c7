/*
 * Adapts a message-based transport into a byte-stream channel. BeginConnect and EndConnect open
 * the transport asynchronously through OpenOperation. Write wraps each byte range in an
 * application-data container and sends it. Incoming application data and transport errors are
 * passed to the base class. Disposing closes the transport, sends a quit message and raises the
 * Closed handlers that AddClosed and RemoveClosed maintain.
 */
using System;
using System.Threading;
using Ace.Communication;
using CommunicationManager.Properties;
using garrilix.ixviro.messages.srp;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

/// <summary>
/// Wraps <see cref="MessageChannel"/> so it can be used as a regular transmit channel.
/// </summary>
internal sealed class SafetelDialer : AbstractCommunicationChannel, IUdDefaultParameters {
	/// <summary>
	/// Values of mState: BeginConnect moves Initialized to Opening, EndConnect sets Opened, and
	/// CloseTransport returns it to Initialized.
	/// </summary>
	private const int Initialized = 0;
	private const int Opening = 1;
	private const int Opened = 2;

	private readonly IUdFailureLog mFailureLog;
	private readonly ConnectionSettings mAppContext;
	private int mState;
	private MessageChannel mTransport;
	private EventHandler mTransportClosed;

	internal SafetelDialer(IUdFailureLog failureLog, ConnectionSettings appContext) {
		if (!appContext.IsValid()) {
			throw new NotSupportedException(Resources.SafetelNotSupported);
		}

		mFailureLog = failureLog;
		mAppContext = appContext;
		mState = Initialized;
		mTransport = null;
	}

	#region AbstractCommunicationChannel implementation

	public override void Write(byte[] data, int offset, int length) {
		if (Thread.VolatileRead(ref mState) != Opened) {
			throw new InvalidOperationException(Resources.ErrorWritingOverClosedChannel);
		}

		mTransport.Send(CreateDataMessageContainer(data, offset, length));
	}
	#endregion

	/// <summary>
	/// Lock-free add: it combines the handler with a snapshot and publishes the result with
	/// CompareExchange, retrying with the fresh value whenever another thread changed the field in
	/// between.
	/// </summary>
	internal void AddClosed(EventHandler eventHandler) {
		EventHandler lastEventHandler = mTransportClosed;
		for( ; ; ) {
			EventHandler orig = lastEventHandler;
			EventHandler newEventHandler = ( EventHandler )Delegate.Combine( orig, eventHandler );
			lastEventHandler = Interlocked.CompareExchange( ref mTransportClosed, newEventHandler, orig );
			if( lastEventHandler == orig ) break;
		}
	}

	/// <summary>
	/// Same retry loop as AddClosed; removing a handler that is not registered leaves the list
	/// unchanged.
	/// </summary>
	internal void RemoveClosed(EventHandler eventHandler) {
		EventHandler lastEventHandler = mTransportClosed;
		for( ; ; ) {
			EventHandler orig = lastEventHandler;
			EventHandler newEventHandler = ( EventHandler )Delegate.Remove( orig, eventHandler );
			lastEventHandler = Interlocked.CompareExchange( ref mTransportClosed, newEventHandler, orig );
			if( lastEventHandler == orig ) break;
		}
	}

	internal IAsyncResult BeginConnect(string pcPort, string remotePcPort, AsyncCallback callback, object state) {
		// Only one connect may start from Initialized; a call while Opening or Opened throws.
		if( Interlocked.CompareExchange( ref mState, Opening, Initialized ) != Initialized ) {
			throw new InvalidOperationException( Resources.ErrorOpeningCommunicationChannel );
		}

		OpenOperation result = new OpenOperation( mFailureLog, mAppContext, pcPort, remotePcPort, callback, state );
		result.BeginAsyncOperation();
		return result;
	}

	internal void EndConnect(IAsyncResult openResult) {
		OpenOperation result = openResult as OpenOperation;

		// A failure from the asynchronous open is rethrown here on the caller's thread, keeping
		// its original stack trace.
		Exception exception = result.GetException();
		if (exception != null) {
			exception.PreserveStackTrace();
			throw exception;
		}

		MessageChannel transport = result.GetOpenedChannel();
		transport.onApplicationData += OnMessageReceived;
		transport.onError += OnException;
		// mTransport is assigned before mState becomes Opened, so a Write that sees Opened finds a
		// transport.
		mTransport = transport;
		mState = Opened;
	}

	#region Dispose

	protected override void Dispose(bool disposed) {
		try {
			if (disposed) {
				CloseTransport();
			}
		} finally {
			base.Dispose(disposed);
		}
	}
	#endregion

	/// <summary>
	/// Copies the range into a fresh array so the caller can reuse its buffer; for example, offset
	/// 4 and length 3 copy data[4..6] into a 3-byte array.
	/// </summary>
	private static MessageContainer CreateDataMessageContainer(byte[] data, int offset, int length) {
		MessageContainer container = new MessageContainer();
		container.type = MessageContainer.MsgType.APPLICATION_DATA;
		container.application_data = new ApplicationData();
		container.application_data.data = new byte[length];
		Buffer.BlockCopy(data, offset, container.application_data.data, 0, length);

		return container;
	}

	private void OnException(Exception exception) {
		ForwardException(exception);
	}

	/// <summary>
	/// The base class receives its own copy, independent of the message object's array.
	/// </summary>
	private void OnMessageReceived(ApplicationData applicationData) {
		byte[] copy = new byte[applicationData.data.Length];
		Array.Copy(applicationData.data, copy, copy.Length);
		DataReceived(copy, 0, copy.Length);
	}

	/// <summary>
	/// Closes mTransport.
	/// </summary>
	private void CloseTransport() {
		// one-way assignments from this point until the end of function
		MessageChannel transport  = Interlocked.Exchange( ref mTransport, null );
		// Exchange hands the transport out once, so a repeated close gets null and skips the quit
		// message and the Closed event.
		mState = Initialized;

		if( transport != null ) {
			// Handlers are detached before the quit message, so errors or data arriving during
			// shutdown are not forwarded.
			transport.onError -= OnException;
			transport.onApplicationData -= OnMessageReceived;

			new ShutdownNotifier( mFailureLog, mAppContext, transport, true ).SendQuitMessage();

			// Reads a snapshot so a concurrent RemoveClosed cannot clear the field between the
			// null check and the call.
			EventHandler transportClosed = mTransportClosed;
			if (transportClosed != null) {
				transportClosed(this, EventArgs.Empty);
			}
		}
	}

	string IUdDefaultParameters.this[string key] {
		get {
			// Answers a single key; any other key yields null.
			if (key == StringLookup.GetString(282940618)) {
				return StringLookup.GetString(282937971);
			}
			return null;
		}
	}
}

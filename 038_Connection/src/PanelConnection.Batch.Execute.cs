/*
 * Runs a list of panel requests as one asynchronous operation exposed through IAsyncResult.
 * Callers add requests while the object is idle, then BeginProcessing marks it running and queues
 * Execute on the thread pool. Execute packs as many pending requests as the builder accepts into
 * one batch message and sends it. The send callback stores the replies in request order, raises
 * the progress handlers for each, and then either calls Execute again for the rest or calls
 * Complete. Complete records any error, marks the operation finished, releases waiters and runs
 * the caller's callback, and EndProcessing rethrows the recorded error.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Ace;
using Ace.Ats;
using ZENBEZA.Config;
using ZENBEZA.Panel.Connection;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

internal sealed class MessageBatchResult : IAsyncResult
{
	private readonly IList<IMessage> _requests;
	private readonly IList<IMessage> _replies;
	private readonly PanelConnection _connection;
	/// <summary>
	/// Fault codes that do not fail the batch: a reply carrying one of these codes is stored as a
	/// fault message in the reply's place.
	/// </summary>
	private readonly HashSet<int> _allowedFaults;
	private readonly IMessageStatusReader _statusReader;
	/// <summary>
	/// 0 while requests are being added, 1 while running, 2 once finished; after construction only
	/// BeginProcessing and Complete write it.
	/// </summary>
	private int _status;
	private Action _onPrological;
	private AsyncCallback _callback;
	private Object _state;
	private ManualResetEvent _wait;
	/// <summary>
	/// Index of the first request that has no reply yet; BuildBatch starts from it and each stored
	/// reply advances it by one.
	/// </summary>
	private int _current;
	private Exception _exception;
	private Action<int, IMessage, IMessage> _onEpilogical;

	internal MessageBatchResult(
		PanelConnection connection, int capacity, Int32[] exceptions)
	{
		_connection = connection;
		_status = 0;
		_requests = new List<IMessage>(capacity);
		_replies = new List<IMessage>(capacity);
		_allowedFaults = exceptions != null
			? new HashSet<int>(exceptions)
			: new HashSet<int>();
		_statusReader = connection.Resolve<IMessageStatusReader>();
	}

	/// <summary>
	/// Lock-free add: the combine is retried until no other thread has replaced the handler list in
	/// between.
	/// </summary>
	internal void AddProgressHandler(Action<int, IMessage, IMessage> value)
	{
		Action<int, IMessage, IMessage> delegates = _onEpilogical;

		Action<int, IMessage, IMessage> comparand;

		do
		{
			comparand = delegates;

			Action<int, IMessage, IMessage> desired =
				(Action<int, IMessage, IMessage>)
				Delegate.Combine(comparand, value);

			delegates = Interlocked.CompareExchange(
				ref _onEpilogical, desired, comparand);
		}
		while (!ReferenceEquals(delegates, comparand));
	}

	/// <summary>
	/// Same retry loop as AddProgressHandler, using Delegate.Remove instead of Delegate.Combine.
	/// </summary>
	internal void RemoveProgressHandler(Action<int, IMessage, IMessage> value)
	{
		Action<int, IMessage, IMessage> delegates = _onEpilogical;

		Action<int, IMessage, IMessage> comparand;

		do
		{
			comparand = delegates;

			Action<int, IMessage, IMessage> desired =
				(Action<int, IMessage, IMessage>)
				Delegate.Remove(comparand, value);

			delegates = Interlocked.CompareExchange(
				ref _onEpilogical, desired, comparand);
		}
		while (!ReferenceEquals(delegates, comparand));
	}

	internal int RequestCount()
	{
		return _requests.Count;
	}

	/// <summary>
	/// Pairs a request with its reply, or with null when that reply has not arrived yet; index must
	/// be below RequestCount.
	/// </summary>
	internal KeyValuePair<IMessage, IMessage> this[int index]
	{
		get
		{
			lock (_replies)
			{
				IMessage request = _requests[index];

				IMessage reply = index < _replies.Count
					? _replies[index]
					: null;

				return new KeyValuePair<IMessage, IMessage>(
					request, reply);
			}
		}
	}

	/// <summary>
	/// Requests can only be added before BeginProcessing; any later call throws.
	/// </summary>
	internal void AddRequest(IMessage request)
	{
		if (_status != 0)
		{
			throw new InvalidOperationException();
		}

		_requests.Add(request);
	}

	internal IAsyncResult BeginProcessing(
		Action onPrological, AsyncCallback callback, Object state)
	{
		// The 0-to-1 swap lets only one caller start the batch; a second start, or a start after
		// completion, throws.
		if (Interlocked.CompareExchange(ref _status, 1, 0) != 0)
		{
			throw new InvalidOperationException();
		}

		_onPrological = onPrological;

		_callback = callback;

		_state = state;

		_current = 0;

		// With no requests the operation finishes here without queuing any work, and the callback
		// is not called.
		if (_requests.Count == 0)
		{
			_status = 2;
		}
		else
		{
			// Publishes the fields set above before the worker thread reads them.
			Thread.MemoryBarrier();

			ThreadPool.QueueUserWorkItem(Execute);
		}

		return this;
	}

	internal void EndProcessing(IAsyncResult result)
	{
		if (!ReferenceEquals(result, this))
		{
			throw new ArgumentException();
		}

		int status = _status;

		switch (status)
		{
			case 0:
			{
				throw new InvalidOperationException();
			}

			case 1:
			case 2:
			{
				// Only a running batch needs to wait; a finished one goes straight to its recorded
				// error.
				if (status == 1)
				{
					result.AsyncWaitHandle.WaitOne();
				}

				// The error is taken and cleared, so only the first EndProcessing call rethrows
				// it.
				Exception exception = Interlocked.Exchange(
					ref _exception, null);

				if (exception != null)
				{
					exception.PreserveStackTrace();

					throw exception;
				}

				break;
			}

			default:
			{
				throw new InvalidOperationException();
			}
		}
	}

	Object IAsyncResult.AsyncState
	{
		get
		{
			return _state;
		}
	}

	WaitHandle IAsyncResult.AsyncWaitHandle
	{
		get
		{
			// Created on first use; if two threads race, the loser closes its own event and
			// returns the winner's. An event created after Complete already ran is set here,
			// because Complete signals only an event it could see.
			ManualResetEvent wait = _wait;

			if (wait == null)
			{
				wait = new ManualResetEvent(_status == 2);

				ManualResetEvent temp = Interlocked.CompareExchange(
					ref _wait, wait, null);

				if (temp != null)
				{
					wait.Close();

					wait = temp;
				}
				else if (_status == 2)
				{
					wait.Set();
				}
			}

			return wait;
		}
	}

	bool IAsyncResult.CompletedSynchronously
	{
		get
		{
			// True only for an empty batch, the one case that finishes inside BeginProcessing.
			return _status == 2 && _requests.Count == 0;
		}
	}

	bool IAsyncResult.IsCompleted
	{
		get
		{
			return _status == 2;
		}
	}

	private void Complete(Exception exception)
	{
		// Error and status are written before the barrier, so a thread woken by the event or by
		// the callback reads both.
		_exception = exception;

		_status = 2;

		Thread.MemoryBarrier();

		ManualResetEvent wait = _wait;

		if (wait != null)
		{
			wait.Set();
		}

		AsyncCallback callback = _callback;

		if (callback != null)
		{
			try
			{
				callback(this);
			}
			catch (Exception exception2)
			{
				if (_connection.GetFailureLog().LogOn)
				{
					_connection.GetFailureLog().Write(string.Format(
						CultureResources.GetString("messages 555"),
						exception, exception2));
				}
			}
		}
	}

	/// <summary>
	/// index is both the request position and the reply position, because replies are appended in
	/// request order.
	/// </summary>
	private void OnEpilogue(int index)
	{
		Action<int, IMessage, IMessage> delegates = _onEpilogical;

		if (delegates != null)
		{
			IMessage request = _requests[index];

			IMessage reply = _replies[index];

			// Each handler is called on its own, so one that throws does not stop the others.
			foreach (Action<int, IMessage, IMessage>
				epilogical in delegates.GetInvocationList())
			{
				try
				{
					epilogical(index, request, reply);
				}
				catch (Exception exception)
				{
					if (_connection.GetFailureLog().LogOn)
					{
						_connection.GetFailureLog().Write(string.Format(
							CultureResources.GetString("messages 556"),
							index, exception));
					}
				}
			}
		}
	}

	private void OnPrologue()
	{
		if (_onPrological != null)
		{
			_onPrological();
		}
	}

	private void Execute(Object state)
	{
		try
		{
			OnPrologue();

			IMessage request = BuildBatch();

			// The callback follows the message the builder produced: a '$.PanelBatch' message
			// takes the reply-splitting path, anything else the single-reply path.
			if (request.Info.Id == "$.PanelBatch")
			{
				_connection.BeginSendMessage(
					request, BeginObtainingAdvancedReplies);
			}
			else
			{
				_connection.BeginSendMessage(request, BeginObtainingReplies);
			}
		}
		catch (Exception exception)
		{
			Complete(exception);
		}
	}

	/// <summary>
	/// Handles the reply to one send. An allowed fault code becomes a '$.PanelFault' message with
	/// the code in property 'c', while a disallowed one ends the batch with a fault exception.
	/// </summary>
	private void BeginObtainingReplies(IAsyncResult result)
	{
		try
		{
			IMessage reply;

			int code;

			try
			{
				reply = _connection.EndReceiveMessage(result);
			}
			catch (AtsFaultException exception)
			{
				code = exception.Code;

				if (!_allowedFaults.Contains(code))
				{
					throw PanelConnection.CreateFaultException(code);
				}

				if (_connection.GetFailureLog().LogOn)
				{
					_connection.GetFailureLog().Write(string.Format(
						CultureResources.GetString("messages 559"),
						result, exception));
				}

				reply = _connection.CreateMessage(
					"$.PanelFault");

				reply.SetProperty("c", 0, code);
			}

			int edge = _replies.Count;

			_replies.Add(reply);

			_current++;

			OnEpilogue(edge);

			// If requests remain, Execute runs again and builds the next batch from _current.
			if (_current < _requests.Count)
			{
				Execute(null);
			}
			else
			{
				Complete(null);
			}
		}
		catch (Exception exception)
		{
			if (_connection.GetFailureLog().LogOn)
			{
				_connection.GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 560"),
					result, exception));
			}

			Complete(exception);
		}
	}

	private void BeginObtainingAdvancedReplies(IAsyncResult result)
	{
		IMessage[] replies;

		try
		{
			// The combined reply is split into one message per request, and the parts are stored
			// in order; a fault reply whose code is missing counts as code 0.
			replies = System.Linq.Enumerable.ToArray(AdvancedControlPanel.Split(
				_connection.EndReceiveMessage(result)));

			lock (_replies)
			{
				foreach (IMessage reply in replies)
				{
					String messageName = reply.Info.Id;

					if (StringComparer.Ordinal.Equals(
						messageName, "$.PanelFault"))
					{
						int fault = (Int32?)reply.GetProperty(
							"c", 0, typeof(Int32)) ??
							default(Int32);

						if (_allowedFaults.Contains(fault) == false)
						{
							throw PanelConnection.CreateFaultException(
								fault);
						}

						int edge = _replies.Count;

						_replies.Add(reply);

						_current++;

						OnEpilogue(edge);
					}
					else
					{
						int edge = _replies.Count;

						_replies.Add(reply);

						_current++;

						OnEpilogue(edge);
					}
				}
			}

			if (_current < _requests.Count)
			{
				Execute(null);
			}
			else
			{
				Complete(null);
			}
		}
		catch (Exception exception)
		{
			// An ArgumentOutOfRangeException from the first pass makes the same result be split
			// again by the classic splitter, under the same rules. Any other error, or a failure
			// of that second pass, is logged and completes the batch with it.
			if (exception is ArgumentOutOfRangeException)
			{
				try
				{
					replies = System.Linq.Enumerable.ToArray(ClassicControlPanel.Split(
						_connection.EndReceiveMessage(result)));

					lock (_replies)
					{
						foreach (IMessage reply in replies)
						{
							String messageName = reply.Info.Id;

							if (StringComparer.Ordinal.Equals(
								messageName, "$.PanelFault"))
							{
								int fault = (Int32?)reply.GetProperty(
									"c", 0, typeof(Int32)) ??
									default(Int32);

								if (_allowedFaults.Contains(fault) ==
									false)
								{
									throw PanelConnection
										.CreateFaultException(
										fault);
								}

								int edge = _replies.Count;

								_replies.Add(reply);

								_current++;

								OnEpilogue(edge);
							}
							else
							{
								int edge = _replies.Count;

								_replies.Add(reply);

								_current++;

								OnEpilogue(edge);
							}
						}
					}

					if (_current < _requests.Count)
					{
						Execute(null);
					}
					else
					{
						Complete(null);
					}
				}
				catch (Exception classicFault)
				{
					if (_connection.GetFailureLog().LogOn)
					{
						_connection.GetFailureLog().Write(string.Format(
							CultureResources.GetString("messages 557"),
							result, classicFault));
					}

					Complete(classicFault);
				}

				return;
			}

			if (_connection.GetFailureLog().LogOn)
			{
				_connection.GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 557"),
					result, exception));
			}

			Complete(exception);
		}
	}

	private IMessage BuildBatch()
	{
		IMessageBuilder builder =
			_connection.CreateMessageBuilderFor("$.PanelBatch");

		// A local copy, so _current moves only as replies arrive and a request the builder refuses
		// is picked up again by the next batch. For example, with 5 requests and room for 3, the
		// first batch holds indexes 0 to 2, and after 3 replies the next batch starts at 3.
		int current = _current;

		while (current < _requests.Count)
		{
			IMessage request = _requests[current++];

			// Each request carries the timeout the status reader gives for it.
			Int32 timeout = _statusReader.GetMessageStatus(request);

			if (builder.Add(request, timeout) == false)
			{
				break;
			}
		}

		return builder.ToMessage();
	}
}

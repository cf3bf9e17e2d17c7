using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using Ace;
using Ace.Ats;
using BraleNix.Panel.Connection;
using UdPluginApi.Utilities;

/// <summary>
/// Represents the device discovery process
/// </summary>
internal abstract partial class DeviceDiscoveryBase : IDisposable
{
	private readonly IMessageFactory _messageFactory;

	private readonly PanelStatusSync _context;

	private readonly XmlWriter _xmlWriter;

	private readonly IList<PendingRequest> _commands = new List<PendingRequest>();

	private readonly IDictionary<int, AtsRasDevice> _rasDeviceCache = new Dictionary<int, AtsRasDevice>();

	private readonly IDictionary<int, AtsDgpDevice> _dgpDeviceCache = new Dictionary<int, AtsDgpDevice>();

	private int _processed;

	private System.Threading.Timer _timer;

	private bool _isDisposed;

	private Action<int> _progressChanged;

	private Action<int> _completed;

	/// <summary>
	/// Initializes the instance of this type
	/// </summary>
	/// <param name="context">The context</param>
	/// <param name="xmlWriter">The XML writer</param>
	/// <param name="root">The name of the root element</param>
	protected DeviceDiscoveryBase(PanelStatusSync context, XmlWriter xmlWriter, string root)
	{
		_context = context;
		_xmlWriter = xmlWriter;

		// The root element is opened here and only closed by WriteEndDocument in Finish, so every
		// element a subclass writes lands inside it.
		xmlWriter.WriteStartElement(root);

		_messageFactory = MessageFactories.Create();
	}

	/// <summary>
	/// Adds a handler that is invoked when the progress changes
	/// </summary>
	/// <param name="value">The handler</param>
	internal void AddProgress(Action<int> value)
	{
		// Lock-free add: Delegate.Combine builds a new list and CompareExchange publishes it only
		// if no other thread changed the field meanwhile; otherwise the loop retries with the
		// newer value.
		Action<int> previousProgressChanged;
		Action<int> currentProgressChanged = _progressChanged;

		do
		{
			previousProgressChanged = currentProgressChanged;
			var newProgressChanged = (Action<int>)Delegate.Combine(previousProgressChanged, value);
			currentProgressChanged = Interlocked.CompareExchange(ref _progressChanged, newProgressChanged, previousProgressChanged);
		}
		while (!ReferenceEquals(currentProgressChanged, previousProgressChanged));
	}

	/// <summary>
	/// Removes a handler that is invoked when the progress changes
	/// </summary>
	/// <param name="value">The handler</param>
	internal void RemoveProgress(Action<int> value)
	{
		// Same compare-and-swap loop as AddProgress; removing a handler that was never added
		// leaves the list unchanged and the loop ends after one pass.
		Action<int> previousProgressChanged;
		Action<int> currentProgressChanged = _progressChanged;

		do
		{
			previousProgressChanged = currentProgressChanged;
			var newProgressChanged = (Action<int>)Delegate.Remove(previousProgressChanged, value);
			currentProgressChanged = Interlocked.CompareExchange(ref _progressChanged, newProgressChanged, previousProgressChanged);
		}
		while (!ReferenceEquals(currentProgressChanged, previousProgressChanged));
	}

	/// <summary>
	/// Adds a handler that is invoked when the discovery process is completed
	/// </summary>
	/// <param name="value">The handler</param>
	internal void AddCompleted(Action<int> value)
	{
		Action<int> previousCompleted;
		Action<int> currentCompleted = _completed;

		do
		{
			previousCompleted = currentCompleted;
			var newCompleted = (Action<int>)Delegate.Combine(previousCompleted, value);
			currentCompleted = Interlocked.CompareExchange(ref _completed, newCompleted, previousCompleted);
		}
		while (!ReferenceEquals(currentCompleted, previousCompleted));
	}

	/// <summary>
	/// Removes a handler that is invoked when the discovery process is completed
	/// </summary>
	/// <param name="value">The handler</param>
	internal void RemoveCompleted(Action<int> value)
	{
		Action<int> previousCompleted;
		Action<int> currentCompleted = _completed;

		do
		{
			previousCompleted = currentCompleted;
			var newCompleted = (Action<int>)Delegate.Remove(previousCompleted, value);
			currentCompleted = Interlocked.CompareExchange(ref _completed, newCompleted, previousCompleted);
		}
		while (!ReferenceEquals(currentCompleted, previousCompleted));
	}

	/// <summary>
	/// Gets the context
	/// </summary>
	/// <returns>The value</returns>
	internal PanelStatusSync GetContext()
	{
		return _context;
	}
	/// <summary>
	/// Gets the XML writer
	/// </summary>
	/// <returns>The value</returns>
	internal XmlWriter GetXmlWriter()
	{
		return _xmlWriter;
	}

	/// <summary>
	/// Gets the failure log
	/// </summary>
	/// <returns>The value</returns>
	IUdFailureLog GetFailureLog()
	{
		return GetContext().GetEnvironment().GetFailureLog();
	}

	/// <summary>
	/// Starts this process
	/// </summary>
	internal void Start()
	{
		// The timer fires at once and then every 200 ms, reporting progress while sends are in
		// flight; Finish and DisposeCore disposes it.
		_timer = new System.Threading.Timer(OnTimer, null, 0, 200);

		WriteXml(GetXmlWriter(), _context.GetEnvironment().Info);

		// The status requests are inserted only when at least one queued command needs them, so an
		// all-global queue sends neither.
		if (_commands.Any(c => c.IsRasRouted()))
		{
			// Index 0 makes the RAS status request run before any RAS-routed command, so its
			// response can drop commands for disconnected devices first.
			_commands.Insert(0, new PendingRequest(false, false, 0, CreateRequest(StringTable.Get(-305015708)), OnProcessCommand));
		}
		if (_commands.Any(c => c.IsDgpRouted()))
		{
			// The index puts the DGP status request right after the RAS one, or first when no RAS
			// request was inserted, still ahead of every routed command.
			_commands.Insert(_commands.Any(c => c.IsRasRouted()) ? 1 : 0, new PendingRequest(false, false, 0, CreateRequest(StringTable.Get(-305015696)), OnProcessCommandWithProgress));
		}

		ProcessCommand();
	}

	/// <summary>
	/// Adds the specified command
	/// </summary>
	/// <param name="command">The command to be added</param>
	protected void Enqueue(PendingRequest command)
	{
		_commands.Add(command);
	}
	/// <summary>
	/// Creates a request message via the environment
	/// </summary>
	/// <param name="messageTypeId">The message type ID</param>
	/// <returns>The created message</returns>
	protected IMessage CreateRequest(string messageTypeId)
	{
		return _context.GetEnvironment().CreateMessage(messageTypeId);
	}
	/// <summary>
	/// Creates a message
	/// </summary>
	/// <param name="messageTypeId">The message type ID</param>
	/// <returns>The created message</returns>
	protected IMessage CreateMessage(string messageTypeId)
	{
		return _messageFactory.CreateMessage(messageTypeId);
	}

	/// <summary>
	/// Removes any RAS routed commands with the specified device address
	/// </summary>
	/// <param name="deviceAddress">The device address</param>
	protected void CancelCommand(int deviceAddress)
	{
		// Only RAS-routed commands are dropped; a DGP command with the same address stays queued.
		RemoveCommands(command => command.IsRasRouted() && command.GetDeviceAddress() == deviceAddress);
	}

	/// <summary>
	/// Removes any DGP routed commands with the specified device address
	/// </summary>
	/// <param name="deviceAddress">The device address</param>
	protected void CancelResponse(int deviceAddress)
	{
		RemoveCommands(command => command.IsDgpRouted() && command.GetDeviceAddress() == deviceAddress);
	}

	/// <summary>
	/// Removes any commands that match the specified predicate
	/// </summary>
	/// <param name="predicate">The predicate</param>
	void RemoveCommands(Predicate<PendingRequest> predicate)
	{
		// Iterating from the end keeps indices of unvisited items valid while RemoveAt shifts the
		// list.
		for (var i1 = _commands.Count - 1; i1 >= 0; i1--)
		{
			var command = _commands[i1];
			if (predicate(command))
			{
				_commands.RemoveAt(i1);
			}
		}
	}

	/// <summary>
	/// Processes the next command.
	/// </summary>
	void ProcessCommand()
	{
		// An empty queue is the normal end: code 0 triggers the final progress report.
		if (_commands.Count == 0)
		{
			Finish(0);

			return;
		}
		// Remove and return the first element from the list
		var command = _commands[0];
		_commands.RemoveAt(0);

		// Global and single-route commands are dispatched; a command flagged both RAS and DGP
		// falls through all three checks, is not sent, and the chain stops without calling Finish.
		if (!command.IsRasRouted() && !command.IsDgpRouted())
		{
			ProcessCommandGlobally(command);

			return;
		}
		if (command.IsRasRouted() && !command.IsDgpRouted())
		{
			ProcessCommandUnicastRas(command);

			return;
		}
		if (command.IsDgpRouted() && !command.IsRasRouted())
		{
			ProcessCommandUnicastDgp(command);
		}
	}

	/// <summary>
	/// Prepares and carries over the message to be processed in a global manner
	/// </summary>
	/// <param name="command">The command</param>
	void ProcessCommandGlobally(PendingRequest command)
	{
		BeginProcessCommand(null, command);
	}

	/// <summary>
	/// Prepares and carries over the message to be processed by the RAS device
	/// </summary>
	/// <param name="command">The command</param>
	void ProcessCommandUnicastRas(PendingRequest command)
	{
		AtsRasDevice device;
		var deviceAddress = command.GetDeviceAddress();

		// Devices are acquired once per address and reused for later commands to the same address.
		if (!_rasDeviceCache.TryGetValue(deviceAddress, out device))
		{
			device = GetContext().GetEnvironment().AcquireRasDevice(deviceAddress);
			_rasDeviceCache.Add(deviceAddress, device);
		}
		BeginProcessCommand(device, command);
	}

	/// <summary>
	/// Prepares and carries over the message to be processed by the DGP device
	/// </summary>
	/// <param name="command">The command</param>
	void ProcessCommandUnicastDgp(PendingRequest command)
	{
		AtsDgpDevice device;
		var deviceAddress = command.GetDeviceAddress();

		if (!_dgpDeviceCache.TryGetValue(deviceAddress, out device))
		{
			device = GetContext().GetEnvironment().AcquireDgpDevice(deviceAddress);
			_dgpDeviceCache.Add(deviceAddress, device);
		}
		BeginProcessCommand(device, command);
	}

	/// <summary>
	/// Prepares and carries over the message to be processed
	/// </summary>
	/// <param name="sender">The sender</param>
	/// <param name="command">The command</param>
	void BeginProcessCommand(ISender sender, PendingRequest command)
	{
		// The closure carries sender and command to the completion, so the same EndSend overload
		// pairs with the BeginSend used.
		AsyncCallback callback = asyncResult => EndProcessCommand(asyncResult, sender, command);
		if (sender == null)
		{
			GetContext().GetEnvironment().BeginSend(command.GetMessage(), callback);

			return;
		}
		GetContext().GetEnvironment().BeginSend(sender, command.GetMessage(), callback, null);
	}

	/// <summary>
	/// Carries over the response
	/// </summary>
	/// <param name="asyncResult">The asynchronous result</param>
	/// <param name="sender">The sender</param>
	/// <param name="command">The command</param>
	void EndProcessCommand(IAsyncResult asyncResult, ISender sender, PendingRequest command)
	{
		// Fault exceptions are passed to the command's action instead of ending discovery; any
		// other failure stops the whole process.
		var faultException = default(AtsFaultException);
		var message = default(IMessage);
		try
		{
			if (sender != null)
			{
				message = GetContext().GetEnvironment().EndSend(sender, asyncResult);
			}
			else
			{
				message = GetContext().GetEnvironment().EndSend(asyncResult);
			}
		}
		catch (AtsFaultException ex)
		{
			faultException = ex;
			message = null;
		}
		catch (TimeoutException)
		{
			// On timeout, merely pass an empty message and no fault exception to the action after
			// this block, which should cause the execution to not break entirely
			faultException = null;
			message = null;
		}
		catch (Exception ex)
		{
			if (GetFailureLog().LogOn)
			{
				GetFailureLog().Write(String.Format(StringTable.Get(-305015602), asyncResult, sender, command, ex));
			}
			// Int32.MaxValue marks an abnormal end; Finish then skips clearing the queue and the
			// final progress report.
			Finish(Int32.MaxValue);

			return;
		}
		// Each completion starts the next send, so the queue runs strictly one command at a time;
		// a throwing action also ends discovery.
		try
		{
			// Then invoke the specified action
			command.GetAction().Invoke(command, message, faultException);
			// And increment the number of commands processed
			_processed++;

			// Finally process the next command in the list
			ProcessCommand();
		}
		catch (Exception ex)
		{
			if (GetFailureLog().LogOn)
			{
				GetFailureLog().Write(String.Format(StringTable.Get(-305015602), asyncResult, sender, command, ex));
			}
			Finish(Int32.MaxValue);
		}
	}

	/// <summary>Disposes this instance</summary>
	void IDisposable.Dispose()
	{
		DisposeCore(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>Disposes this instance</summary>
	/// <param name="disposing">Pass <c>true</c> to dispose managed resources</param>
	protected void DisposeCore(bool disposing)
	{
		// Only the managed path does work; there is no finalizer path to clean up.
		if (!disposing)
		{
			return;
		}

		if (_isDisposed)
		{
			return;
		}
		_isDisposed = true;

		// Exchanging the timer with null makes Dispose and Finish mutually exclusive: whichever
		// takes the timer first raises Completed, the other returns.
		var timer = Interlocked.Exchange(ref _timer, null);
		if (null == timer)
		{
			return;
		}
		timer.Dispose();

		var event_ = _completed;
		// Completion code 30 tells handlers the discovery was disposed before it finished.
		event_?.Invoke(30);
	}

	/// <summary>
	/// Completes the discovery
	/// </summary>
	/// <param name="done">The completion code, 0 when the discovery has finished with no issue</param>
	protected void Finish(int done)
	{
		// Get the timer
		var timer = Interlocked.Exchange(ref _timer, null);
		if (null == timer)
		{
			return;
		}
		// Dispose of the timer
		timer.Dispose();

		// Complete the document to ensure that the writer flushes any pending writes
		GetXmlWriter().WriteEndDocument();

		if (done == 0)
		{
			// Clear the list of remaining commands
			_commands.Clear();

			// Report the final progress
			OnTimer(null);
		}

		var event_ = _completed;
		event_?.Invoke(done);
	}

	/// <summary>
	/// Writes the specified device discovery data in XML data format to the specified XML writer
	/// </summary>
	/// <param name="xmlWriter">The writer</param>
	/// <param name="data">The discovery data</param>
	static void WriteXml(XmlWriter xmlWriter, DeviceDiscoveryData data)
	{
		xmlWriter.WriteStartElement(StringTable.Get(-305015490));
		xmlWriter.WriteElementString(StringTable.Get(-305082075), data.Name);
		xmlWriter.WriteElementString(StringTable.Get(-305015502), data.Model);
		xmlWriter.WriteElementString(StringTable.Get(-305015482), data.Version);
		xmlWriter.WriteElementString(StringTable.Get(-305015464), data.SerialNumber);
		if (data.MacAddress != null)
		{
			xmlWriter.WriteElementString(StringTable.Get(-305015443), data.MacAddress);
		}
		xmlWriter.WriteEndElement();
	}

	/// <summary>
	/// Gets called when the timer signals
	/// </summary>
	/// <param name="state">The state, which is always <c>null</c></param>
	void OnTimer(object state)
	{
		var event_ = _progressChanged;
		if (event_ == null)
		{
			return; 
		}
		var processed = _processed;

		// Progress is processed over processed plus queued; e.g. 3 done with 9 queued gives 3 *
		// 100 / 12 = 25. Queue removals after status checks can make it jump upward.
		var count = processed + _commands.Count;

		var value = default(int);
		// Guards division by zero when nothing was ever queued.
		if (count > 0)
		{
			value = processed * 100 / count;
		}
		// A throwing handler is logged only, so the timer thread and the final report survive it.
		try
		{
			event_(value);
		}
		catch (Exception ex)
		{
			if (GetFailureLog().LogOn)
			{
				GetFailureLog().Write(String.Format(StringTable.Get(-305015453), ex));
			}
		}
	}

	/// <summary>
	/// Gets called when the RAS status request completes its processing
	/// </summary>
	/// <param name="instance">The instance of the command</param>
	/// <param name="response">The response</param>
	/// <param name="faultException">The fault exception</param>
	void OnProcessCommand(PendingRequest instance, IMessage response, AtsFaultException faultException)
	{
		// A null response (timeout or fault) leaves all RAS commands queued rather than dropping
		// them.
		if (response == null)
		{
			return;
		}
		if (!StringComparer.Ordinal.Equals(response.Info.Id, StringTable.Get(-305015652)))
		{
			return;
		}
		// Addresses are collected into an array first because the removal callback edits _commands
		// during the loop.
		var index = (from v in _commands where v.IsRasRouted() select v.GetDeviceAddress()).Distinct().ToArray();

		RemoveDiscoveryCommands(response, index, CancelCommand);
	}

	/// <summary>
	/// Gets called when the DGP status request completes its processing
	/// </summary>
	/// <param name="instance">The instance of the command</param>
	/// <param name="response">The response</param>
	/// <param name="faultException">The fault exception</param>
	void OnProcessCommandWithProgress(PendingRequest instance, IMessage response, AtsFaultException faultException)
	{
		if (response == null)
		{
			return;
		}
		if (!StringComparer.Ordinal.Equals(response.Info.Id, StringTable.Get(-305015641)))
		{
			return;
		}
		var index = (from v in _commands where v.IsDgpRouted() select v.GetDeviceAddress()).Distinct().ToArray();

		RemoveDiscoveryCommands(response, index, CancelResponse);
	}

	/// <summary>
	/// Removes the discovery commands for any device that the response doesn't report as connected
	/// </summary>
	/// <param name="response">The response message</param>
	/// <param name="index">The device addresses to check</param>
	/// <param name="removeDiscoveryCommands">The action that removes the commands for a device address</param>
	static void RemoveDiscoveryCommands(IMessage response, IEnumerable<int> index, Action<int> removeDiscoveryCommands)
	{
		// The response property holds a bitmap where bit n-1 is set when the device at address n
		// is connected; e.g. address 3 checks bit 2.
		var bits = new BitArray((byte[])response.GetProperty(StringTable.Get(-305078319), 0, typeof(byte[])));
		foreach (var current in index)
		{
			var disabled = current - 1;
			// Addresses below 1 or past the end of the bitmap count as not connected and their
			// commands are dropped.
			if ((disabled < 0) || (disabled >= bits.Length) || !bits[disabled])
			{
				removeDiscoveryCommands(current);
			}
		}
	}
}

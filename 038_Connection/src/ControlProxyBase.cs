// Written from its callers (UserControlProxy, and the IControlGeneric half every panel control
// carries): the base of the panel controls the control factory (ControlResolver) builds over the
// command-and-control cache. No family holds it (IXRIREL's ControlBase and BraleNix's
// PanelControlBase, its versions, are in no part either). A control builds its requests with the
// connection's message factory, sends them through the connection, and reads the device lists and
// names from the cache.
using System;
using System.Collections;
using Ace;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Utilities;

internal abstract class ControlProxyBase : IControlGeneric
{
	private readonly PanelDeviceCache cache;
	private readonly int[] indexes;
	private readonly string name;
	private bool disposed;

	protected ControlProxyBase(PanelDeviceCache cache, int[] indexes, string name)
	{
		this.cache = cache;
		this.indexes = indexes;
		this.name = name;
	}

	public event Action ConnectionLost;

	/// <summary>
	/// A new request of the given message id.
	/// </summary>
	protected IMessage GetResponseSynquiry(string messageId)
	{
		return cache.GetConnection().CreateMessage(messageId);
	}

	/// <summary>
	/// Sends the request; with wait, waits for the panel's reply and returns it. Once command and
	/// control has stopped, nothing is sent: the control tells of the lost connection and throws.
	/// </summary>
	protected IMessage GetResponseSynquiry(IMessage request, bool wait)
	{
		if (cache.IsCancelled())
		{
			ConnectionLost?.Invoke();
			throw new OperationCanceledException(name);
		}
		PanelConnection connection = cache.GetConnection();
		IAsyncResult result = connection.BeginSendMessage(request, null);
		return wait ? connection.EndReceiveMessage(result) : null;
	}

	/// <summary>
	/// True when the panel acknowledged the request.
	/// </summary>
	internal static bool CheckAckAccess(IMessage reply)
	{
		return reply != null && StringResolver.Lookup(1061049247).Equals(reply.Info.Id);
	}

	/// <summary>
	/// One flag per object of the device type: set where the panel has that object.
	/// </summary>
	protected bool[] GetSupportBitmap(ZENBEZADevices deviceType)
	{
		BitArray bits = cache.GetDeviceBits(deviceType);
		var result = new bool[bits == null ? 0 : bits.Length];
		bits?.CopyTo(result, 0);
		return result;
	}

	/// <summary>
	/// The panel's name of object number (one-based) of the device type.
	/// </summary>
	protected string GetGraphName(ZENBEZADevices deviceType, int number)
	{
		return cache.ReadDeviceString(deviceType, number);
	}

	/// <summary>
	/// A batch of requests sent together; faults with the given codes don't fail it.
	/// </summary>
	protected MessageBatchResult NewTransaction(int capacity, int[] allowedFaults)
	{
		return new MessageBatchResult(cache.GetConnection(), capacity, allowedFaults);
	}

	ControlState IControlGeneric.Status()
	{
		return disposed ? ControlState.Destroyed : ControlState.Created;
	}

	BitArray IControlGeneric.GetValidObjects(ZENBEZADevices deviceType)
	{
		return cache.GetDeviceBits(deviceType);
	}

	string IControlGeneric.GetObjectName(ZENBEZADevices deviceType, int index)
	{
		return GetGraphName(deviceType, index);
	}

	public void Dispose()
	{
		disposed = true;
	}
}

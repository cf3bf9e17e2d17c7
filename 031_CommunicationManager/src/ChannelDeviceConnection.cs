/*
 * Presents a communication channel as a client device connection whose host, mode, reliability,
 * speed and delay are fixed at construction. Default parameters come first from the host name for
 * one lookup key and otherwise from the channel, if the channel supplies them. OnDisconnected
 * notifies state-change subscribers, and Disconnect or Dispose releases the channel.
 */
using Ace;
using System;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

internal sealed class ChannelDeviceConnection : DeviceConnection, IUdConnection, IUdDefaultParameters, IDisposable
{
	private readonly ICommunicationChannel communicationChannel;

	private readonly string hostName;

	private readonly UdConnectionMode connectionMode;

	private readonly bool isReliable;

	private readonly int connectionSpeed;

	private readonly int connectionDelay;

	private IUdDeviceInfo probeInfo;

	private EventHandler stateChanged;

	object IUdConnection.Channel => communicationChannel;

	IUdDeviceInfo IUdConnection.ProbeInfo => probeInfo;

	UdConnectionType IUdConnection.Type => UdConnectionType.Client;

	string IUdConnection.Parameters => null;

	UdConnectionMode IUdConnection.Mode => connectionMode;

	bool IUdConnection.IsReliable => isReliable;

	int IUdConnection.Speed => connectionSpeed;

	int IUdConnection.Delay => connectionDelay;

	string IUdDefaultParameters.this[string key]
	{
		get
		{
			// The host name answers its key only when a host was given; a null host falls through
			// to the channel's own value.
			if (key == StringLookup.GetString(282940618) && hostName != null)
			{
				return hostName;
			}
			if (communicationChannel is IUdDefaultParameters udDefaultParameters && udDefaultParameters[key] != null)
			{
				return udDefaultParameters[key];
			}
			return null;
		}
	}

	internal ChannelDeviceConnection(ICommunicationChannel channel, string host, UdConnectionMode mode, bool reliable, int speed, int delay)
	{
		communicationChannel = channel;
		hostName = host;
		connectionMode = mode;
		isReliable = reliable;
		connectionSpeed = speed;
		connectionDelay = delay;
	}

	/// <summary>
	/// The finalizer passes false, so the channel is released only by an explicit Dispose or
	/// Disconnect call.
	/// </summary>
	~ChannelDeviceConnection()
	{
		Dispose(isDisposing: false);
	}

	void DeviceConnection.SubscribeStateChanged(EventHandler handler)
	{
		stateChanged += handler;
	}

	void DeviceConnection.UnsubscribeStateChanged(EventHandler handler)
	{
		stateChanged -= handler;
	}

	internal void OnDisconnected(object sender, EventArgs e)
	{
		// Forwards the notification with this connection as sender and empty event data, whatever
		// the original sender and arguments were.
		stateChanged?.Invoke(this, EventArgs.Empty);
	}

	void DeviceConnection.SetProbeInfo(IUdDeviceInfo info)
	{
		probeInfo = info;
	}

	void IUdConnection.Disconnect()
	{
		((IDisposable)this).Dispose();
	}

	void IDisposable.Dispose()
	{
		Dispose(isDisposing: true);
		GC.SuppressFinalize(this);
	}

	private void Dispose(bool isDisposing)
	{
		// Exceptions from disposing the channel are caught and dropped, so a failing channel does
		// not make Dispose or Disconnect throw.
		if (isDisposing)
		{
			try
			{
				(communicationChannel as IDisposable)?.Dispose();
			}
			catch (Exception)
			{
			}
		}
	}
}

/*
 * Presents a byte stream as an IUdConnection. Outgoing writes go to a writer delegate supplied by
 * the creator, and incoming bytes are pushed in through RaiseDataReceived. Disconnect, Shutdown
 * and Dispose all release the channel, which detaches the writer and runs the closed callback at
 * most once.
 */
using System;
using System.IO;
using System.Threading;
using Ace.Communication;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

internal sealed class UdChannel : AbstractCommunicationChannel, IUdConnection, IUdDefaultParameters
{
	private readonly bool _isReliable;

	private readonly int _speed;

	private readonly UdConnectionType _type;

	private Action<UdChannel> _closed;

	private volatile Action<byte[], int, int> _writer;

	private IUdDeviceInfo _probeInfo;

	object IUdConnection.Channel => this;

	int IUdConnection.Delay => 0;

	bool IUdConnection.IsReliable => _isReliable;

	UdConnectionMode IUdConnection.Mode => UdConnectionMode.Stream;

	string IUdConnection.Parameters => null;

	int IUdConnection.Speed => _speed;

	UdConnectionType IUdConnection.Type => _type;

	public IUdDeviceInfo ProbeInfo => _probeInfo;

	string IUdDefaultParameters.this[string arg]
	{
		get
		{
			if (arg == StringLookup.GetString(282940618))
			{
				return StringLookup.GetString(282938485);
			}
			return null;
		}
	}

	internal UdChannel(UdConnectionType type, bool isReliable, int speed, Action<byte[], int, int> writer, Action<UdChannel> closed)
	{
		_isReliable = isReliable;
		_type = type;
		_writer = writer;
		_closed = closed;
		_speed = speed;
	}

	internal void SetProbeInfo(IUdDeviceInfo probeInfo)
	{
		_probeInfo = probeInfo;
	}

	void IUdConnection.Disconnect()
	{
		ReleaseConnection();
	}

	internal void Shutdown()
	{
		ReleaseConnection();
	}

	internal void RaiseDataReceived(byte[] buffer, int offset, int count)
	{
		DataReceived(buffer, offset, count);
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		// The volatile field is read once into a local, so a concurrent release cannot null it
		// between the check and the call. After release, Write throws IOException.
		Action<byte[], int, int> action = _writer;
		if (action == null)
		{
			throw new IOException(StringLookup.GetString(282938400));
		}
		action(buffer, offset, count);
	}

	protected override void Dispose(bool disposing)
	{
		try
		{
			// Dispose(false) skips the release. base.Dispose runs in finally even if the closed
			// callback throws.
			if (disposing)
			{
				ReleaseConnection();
			}
		}
		finally
		{
			base.Dispose(disposing);
		}
	}

	private void ReleaseConnection()
	{
		_writer = null;
		// Interlocked.Exchange hands the callback to only one caller, so repeated or racing
		// releases never invoke it twice.
		Interlocked.Exchange(ref _closed, null)?.Invoke(this);
	}
}

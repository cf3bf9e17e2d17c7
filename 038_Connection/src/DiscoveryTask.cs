/*
 * Sends a queue of panel, RAS and DGP messages one at a time over a panel connection, writes
 * device details to an XML writer, and reports progress and completion through listeners. Requests
 * are queued through AddRequest. Start then adds sync requests for the RAS tree and the DGP info,
 * and their bitmap replies remove queued requests for absent devices. Each reply goes to its
 * request's callback, and only after that callback returns is the next request sent, so the pass
 * is sequential. A 200 ms timer reports percent done until Complete or Dispose stops it and raises
 * the completed listeners once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using Ace;
using Ace.Ats;
using ZENBEZA.Panel.Connection;
using ZalvaRel.IoC;

internal abstract class DiscoveryTask : IDisposable
{
	/// <summary>
	/// A queued message with its device kind and id. When neither flag is set it is a plain panel
	/// message. Its callback receives the reply or the fault once the send completes.
	/// </summary>
	protected sealed class PendingRequest
	{
		private bool isDgp;

		private bool isRas;

		private int deviceId;

		private IMessage message;

		private Action<PendingRequest, IMessage, AtsFaultException> onCompleted;

		public bool IsDgp()
		{
			return isDgp;
		}

		private void SetDgp(bool value)
		{
			isDgp = value;
		}

		public bool IsRas()
		{
			return isRas;
		}

		private void SetRas(bool value)
		{
			isRas = value;
		}

		public int GetDeviceId()
		{
			return deviceId;
		}

		private void SetDeviceId(int value)
		{
			deviceId = value;
		}

		public IMessage GetMessage()
		{
			return message;
		}

		private void SetMessage(IMessage value)
		{
			message = value;
		}

		public Action<PendingRequest, IMessage, AtsFaultException> GetCallback()
		{
			return onCompleted;
		}

		private void SetCallback(Action<PendingRequest, IMessage, AtsFaultException> value)
		{
			onCompleted = value;
		}

		internal PendingRequest(bool isDgp, bool isRas, int deviceId, IMessage message, Action<PendingRequest, IMessage, AtsFaultException> onCompleted)
		{
			SetDgp(isDgp);
			SetRas(isRas);
			SetDeviceId(deviceId);
			SetMessage(message);
			SetCallback(onCompleted);
		}
	}

	private readonly IMessageFactory messageFactory;

	private readonly PanelDeviceCache panelHost;

	private readonly XmlWriter xmlWriter;

	/// <summary>
	/// Requests are sent from index 0. ProcessNext removes each one before sending it, so the
	/// remaining count plus completedCount gives the progress total.
	/// </summary>
	private readonly IList<PendingRequest> requests = new List<PendingRequest>();

	/// <summary>
	/// Device objects are created per id on first use and reused for later requests to the same id.
	/// </summary>
	private readonly IDictionary<int, AtsRasDevice> rasDevices = new Dictionary<int, AtsRasDevice>();

	private readonly IDictionary<int, AtsDgpDevice> dgpDevices = new Dictionary<int, AtsDgpDevice>();

	private int completedCount;

	private Timer timer;

	private bool disposed;

	private Action<int> progressChanged;

	private Action<int> completed;

	protected DiscoveryTask(PanelDeviceCache host, XmlWriter writer, string elementName)
	{
		panelHost = host;
		xmlWriter = writer;
		// The element is left open here. WriteEndDocument in Complete closes it along with any
		// other open elements.
		writer.WriteStartElement(elementName);
		messageFactory = ((IServiceProvider)host.GetPanelConnection()).Resolve<IMessageFactoryProvider>().GetNotifyFactory();
	}

	internal void AddProgressListener(Action<int> listener)
	{
		Action<int> current = progressChanged;
		while (true)
		{
			Action<int> expected = current;
			Action<int> updated = (Action<int>)Delegate.Combine(expected, listener);
			current = Interlocked.CompareExchange(ref progressChanged, updated, expected);
			if (current == expected)
			{
				break;
			}
		}
	}

	internal void RemoveProgressListener(Action<int> listener)
	{
		Action<int> current = progressChanged;
		while (true)
		{
			Action<int> expected = current;
			Action<int> updated = (Action<int>)Delegate.Remove(expected, listener);
			current = Interlocked.CompareExchange(ref progressChanged, updated, expected);
			if (current == expected)
			{
				break;
			}
		}
	}

	internal void AddCompletedListener(Action<int> listener)
	{
		Action<int> current = completed;
		while (true)
		{
			Action<int> expected = current;
			Action<int> updated = (Action<int>)Delegate.Combine(expected, listener);
			current = Interlocked.CompareExchange(ref completed, updated, expected);
			if (current == expected)
			{
				break;
			}
		}
	}

	internal void RemoveCompletedListener(Action<int> listener)
	{
		Action<int> current = completed;
		while (true)
		{
			Action<int> expected = current;
			Action<int> updated = (Action<int>)Delegate.Remove(expected, listener);
			current = Interlocked.CompareExchange(ref completed, updated, expected);
			if (current == expected)
			{
				break;
			}
		}
	}

	internal PanelDeviceCache GetPanelHost()
	{
		return panelHost;
	}

	internal XmlWriter GetXmlWriter()
	{
		return xmlWriter;
	}

	internal void Start()
	{
		// A due time of 0 makes the first progress tick fire at once, then every 200 ms.
		timer = new Timer(OnTimerTick, null, 0, 200);
		WriteDeviceInfo(GetXmlWriter(), panelHost.GetPanelConnection().Info);
		if (requests.Any((PendingRequest request) => request.IsRas()))
		{
			// Inserted at the front so the tree sync reply can prune RAS requests before any of
			// them is sent.
			requests.Insert(0, new PendingRequest(isDgp: false, isRas: false, 0, CreatePanelMessage(StringResolver.Lookup(1061111062)), OnSyncTreeResponse));
		}
		// The index puts the info sync right after the tree sync, or first when no RAS request
		// exists, still ahead of every DGP request.
		if (requests.Any((PendingRequest request) => request.IsDgp()))
		{
			requests.Insert(requests.Any((PendingRequest request) => request.IsRas()) ? 1 : 0, new PendingRequest(isDgp: false, isRas: false, 0, CreatePanelMessage(StringResolver.Lookup(1061111042)), OnSyncInfoResponse));
		}
		ProcessNext();
	}

	protected void AddRequest(PendingRequest request)
	{
		requests.Add(request);
	}

	protected IMessage CreatePanelMessage(string name)
	{
		return panelHost.GetPanelConnection().CreateMessage(name);
	}

	protected IMessage CreateFactoryMessage(string name)
	{
		return messageFactory.CreateMessage(name);
	}

	protected void RemoveRequestsByCode(int code)
	{
		// Removes queued RAS requests for this device id and keeps all panel and DGP requests.
		RemoveRequests((PendingRequest request) => request.IsRas() && request.GetDeviceId() == code);
	}

	protected void RemoveRequestsByIndex(int index)
	{
		RemoveRequests((PendingRequest request) => request.IsDgp() && request.GetDeviceId() == index);
	}

	private void RemoveRequests(Predicate<PendingRequest> match)
	{
		// Walks backwards so RemoveAt doesn't shift entries that are still to be checked.
		for (int num = requests.Count - 1; num >= 0; num--)
		{
			var request = requests[num];
			if (match(request))
			{
				requests.RemoveAt(num);
			}
		}
	}

	private void OnSyncTreeResponse(PendingRequest request, IMessage response, AtsFaultException fault)
	{
		// Only the expected reply id prunes. A fault, a timeout or any other reply leaves every
		// RAS request queued.
		if (response != null && StringComparer.Ordinal.Equals(response.Info.Id, StringResolver.Lookup(1061111166)))
		{
			int[] deviceIds = requests.Where((PendingRequest item) => item.IsRas()).Select((PendingRequest item) => item.GetDeviceId()).Distinct()
				.ToArray();
			NotifyMissingDevices(response, deviceIds, RemoveRequestsByCode);
		}
	}

	private void OnSyncInfoResponse(PendingRequest request, IMessage response, AtsFaultException fault)
	{
		if (response != null && StringComparer.Ordinal.Equals(response.Info.Id, StringResolver.Lookup(1061111127)))
		{
			int[] deviceIds = requests.Where((PendingRequest item) => item.IsDgp()).Select((PendingRequest item) => item.GetDeviceId()).Distinct()
				.ToArray();
			NotifyMissingDevices(response, deviceIds, RemoveRequestsByIndex);
		}
	}

	private static void NotifyMissingDevices(IMessage response, IEnumerable<int> deviceIds, Action<int> onMissing)
	{
		// Bit n of the bitmap marks device id n+1 as present, where bit 0 is the lowest bit of the
		// first byte. For example, the single byte 0x05 keeps ids 1 and 3, while id 9 lies outside
		// the 8 bits and is removed, as is id 0.
		var present = new System.Collections.BitArray((byte[])response.GetProperty(StringResolver.Lookup(1061045236), 0, typeof(byte[])));
		foreach (var deviceId in deviceIds)
		{
			var num = deviceId - 1;
			if (num < 0 || num >= present.Length || !present[num])
			{
				onMissing(deviceId);
			}
		}
	}

	private void ProcessNext()
	{
		// An empty queue ends the pass successfully with code 0.
		if (!requests.Any())
		{
			Complete(0);
			return;
		}
		PendingRequest request = requests[0];
		requests.RemoveAt(0);
		if (!request.IsRas() && !request.IsDgp())
		{
			SendPanelRequest(request);
		}
		else if (request.IsRas() && !request.IsDgp())
		{
			SendRasRequest(request);
		}
		else if (request.IsDgp() && !request.IsRas())
		{
			SendDgpRequest(request);
		}
	}

	private void SendPanelRequest(PendingRequest request)
	{
		SendRequest(null, request);
	}

	private void SendRasRequest(PendingRequest request)
	{
		int num = request.GetDeviceId();
		if (!rasDevices.TryGetValue(num, out var value))
		{
			value = GetPanelHost().GetPanelConnection().CreateRasDevice(num);
			rasDevices.Add(num, value);
		}
		SendRequest(value, request);
	}

	private void SendDgpRequest(PendingRequest request)
	{
		int num = request.GetDeviceId();
		if (!dgpDevices.TryGetValue(num, out var value))
		{
			value = GetPanelHost().GetPanelConnection().CreateDgpDeviceInternal(num);
			dgpDevices.Add(num, value);
		}
		SendRequest(value, request);
	}

	private void SendRequest(ISender sender, PendingRequest request)
	{
		// The sender is captured so the matching End call can be used; null means a panel message.
		AsyncCallback callback = result => OnRequestCompleted(result, sender, request);
		if (sender == null)
		{
			GetPanelHost().GetPanelConnection().BeginSendMessage(request.GetMessage(), callback);
		}
		else
		{
			GetPanelHost().GetPanelConnection().BeginSendDgp(sender, request.GetMessage(), callback, null);
		}
	}

	private void OnRequestCompleted(IAsyncResult result, ISender sender, PendingRequest request)
	{
		AtsFaultException fault = null;
		IMessage response = null;
		try
		{
			response = ((sender == null) ? GetPanelHost().GetPanelConnection().EndReceiveMessage(result) : GetPanelHost().GetPanelConnection().EndSendDgp(sender, result));
		}
		catch (AtsFaultException ex)
		{
			// A device fault goes to the callback with a null response rather than ending the
			// pass.
			fault = ex;
			response = null;
		}
		catch (TimeoutException)
		{
			// On timeout the callback runs once below with nulls before the pass moves on.
			fault = null;
			response = null;
		}
		catch (Exception ex)
		{
			if (panelHost.GetPanelConnection().GetFailureLog().LogOn)
			{
				panelHost.GetPanelConnection().GetFailureLog().Write(string.Format(StringResolver.Lookup(1061111104), result, sender, request, ex));
			}
			// Any other failure is logged when logging is on and ends the whole pass with
			// int.MaxValue, without calling the callback.
			Complete(2147483647);
			return;
		}
		try
		{
			// The next request is sent only after this callback returns, so a callback can prune
			// the queue before it is read again.
			request.GetCallback()(request, response, fault);
			completedCount++;
			ProcessNext();
		}
		catch (Exception ex)
		{
			if (panelHost.GetPanelConnection().GetFailureLog().LogOn)
			{
				panelHost.GetPanelConnection().GetFailureLog().Write(string.Format(StringResolver.Lookup(1061111104), result, sender, request, ex));
			}
			Complete(2147483647);
		}
	}

	/// <summary>
	/// Builds a panel message that carries the fault's code.
	/// </summary>
	private IMessage CreateFaultMessage(AtsFaultException fault)
	{
		IMessage result = GetPanelHost().GetPanelConnection().CreateMessage(StringResolver.Lookup(1061045309));
		result.SetProperty(StringResolver.Lookup(1061048346), 0, fault.Code);
		return result;
	}

	void IDisposable.Dispose()
	{
		DisposeResources(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Raises completed with 30 only if the timer was still running, so disposing after Complete
	/// raises nothing further.
	/// </summary>
	protected void DisposeResources(bool disposing)
	{
		if (disposing && !disposed)
		{
			disposed = true;
			Timer obj = Interlocked.Exchange(ref timer, null);
			if (obj == null)
			{
				return;
			}
			obj.Dispose();
			completed?.Invoke(30);
		}
	}

	protected void Complete(int result)
	{
		// Swapping the timer for null lets only the first caller of Complete or DisposeResources
		// finish; later calls do nothing.
		Timer obj = Interlocked.Exchange(ref timer, null);
		if (obj != null)
		{
			obj.Dispose();
			GetXmlWriter().WriteEndDocument();
			// On success the queue is cleared and one last tick reports progress: 100 when any
			// request completed, otherwise 0.
			if (result == 0)
			{
				requests.Clear();
				OnTimerTick(null);
			}
			completed?.Invoke(result);
		}
	}

	private static void WriteDeviceInfo(XmlWriter writer, DeviceDiscoveryData data)
	{
		writer.WriteStartElement(StringResolver.Lookup(1061111252));
		writer.WriteElementString(StringResolver.Lookup(1061047476), data.Name);
		writer.WriteElementString(StringResolver.Lookup(1061111256), data.Model);
		writer.WriteElementString(StringResolver.Lookup(1061111244), data.Version);
		writer.WriteElementString(StringResolver.Lookup(1061111358), data.SerialNumber);
		// The MAC element is written only when the data has one.
		if (data.MacAddress != null)
		{
			writer.WriteElementString(StringResolver.Lookup(1061111329), data.MacAddress);
		}
		writer.WriteEndElement();
	}

	private void OnTimerTick(object state)
	{
		Action<int> handler = progressChanged;
		if (handler != null)
		{
			int completed = completedCount;
			// The request in flight was already removed from the queue, so it isn't counted in the
			// total.
			int total = completed + requests.Count;
			// For example, 3 completed and 1 queued give 300 / 4 = 75. With nothing done or queued
			// the result is 0.
			int percent = ((total > 0) ? (completed * 100 / total) : 0);
			try
			{
				handler(percent);
			}
			catch (Exception ex)
			{
				if (panelHost.GetPanelConnection().GetFailureLog().LogOn)
				{
					panelHost.GetPanelConnection().GetFailureLog().Write(string.Format(StringResolver.Lookup(1061111319), ex));
				}
			}
		}
	}
}

/*
 * Base for a device request that is sent to a DGP device and whose reply is read back into a map
 * of named boolean results. Execute drives it: it stores the session and connection, gets the
 * device reply from BuildRequest, raises the message-sent handlers, converts the reply through
 * ProcessResponse, then lets result handlers adjust the map. Subclasses supply the request name,
 * the expected reply id, the progress property and PrepareState, which fills ResultProperties
 * before results are read. Error replies are tallied per key in an attempts map until
 * ClearAttempts empties it.
 */
using Ace;
using Ace.Ats;
using ZENBEZA.Panel.Connection;
using System;
using System.Collections.Generic;
using System.Threading;
using ZalvaRel.IoC;

internal abstract class DeviceOperation
{
	private MessageHandler messageSent;

	private LoadCallback resultLoaded;

	private int requestCode;

	private int sessionCode;

	private PanelConnection connection;

	/// <summary>
	/// Maps result names to the reply property names that ReadResults reads. ProcessResponse clears
	/// it before every read, so PrepareState has to refill it.
	/// </summary>
	internal Dictionary<string, string> ResultProperties = new Dictionary<string, string>();

	/// <summary>
	/// Maps a device key to the error codes already recorded for it, joined into one string with a
	/// separator.
	/// </summary>
	private readonly Dictionary<int, string> attempts = new Dictionary<int, string>();

	/// <summary>
	/// Adds a handler without a lock: it builds the combined delegate and swaps it in only if the
	/// field still holds the value it read, retrying when another thread changed it first. The
	/// other add and remove methods work the same way.
	/// </summary>
	internal void AddMessageSentHandler(MessageHandler handler)
	{
		MessageHandler current = messageSent;
		while (true)
		{
			MessageHandler expected = current;
			MessageHandler updated = (MessageHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange(ref messageSent, updated, expected);
			if (current == expected)
			{
				break;
			}
		}
	}

	internal void RemoveMessageSentHandler(MessageHandler handler)
	{
		MessageHandler current = messageSent;
		while (true)
		{
			MessageHandler expected = current;
			MessageHandler updated = (MessageHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref messageSent, updated, expected);
			if (current == expected)
			{
				break;
			}
		}
	}

	internal void AddResultHandler(LoadCallback handler)
	{
		LoadCallback current = resultLoaded;
		while (true)
		{
			LoadCallback expected = current;
			LoadCallback updated = (LoadCallback)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange(ref resultLoaded, updated, expected);
			if (current == expected)
			{
				break;
			}
		}
	}

	internal void RemoveResultHandler(LoadCallback handler)
	{
		LoadCallback current = resultLoaded;
		while (true)
		{
			LoadCallback expected = current;
			LoadCallback updated = (LoadCallback)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref resultLoaded, updated, expected);
			if (current == expected)
			{
				break;
			}
		}
	}

	internal int GetRequestCode()
	{
		return requestCode;
	}

	private void SetRequestCode(int value)
	{
		requestCode = value;
	}

	internal int GetSessionCode()
	{
		return sessionCode;
	}

	private void SetSessionCode(int value)
	{
		sessionCode = value;
	}

	internal PanelConnection GetConnection()
	{
		return connection;
	}

	private void SetConnection(PanelConnection value)
	{
		connection = value;
	}

	/// <summary>
	/// The base returns empty, which makes BuildRequest set the code on two fixed properties
	/// instead of on one named property.
	/// </summary>
	internal virtual string GetPropertyName()
	{
		return string.Empty;
	}

	/// <summary>
	/// Creates the request from the status factory. A code of 0 leaves it without any code
	/// property. What this returns is the device's reply, because ExecuteDgpRequest sends the
	/// message before returning.
	/// </summary>
	internal virtual IMessage BuildRequest(PanelConnection connection, int code, int device)
	{
		IMessage message = ((IServiceProvider)connection).Resolve<IMessageFactoryProvider>().GetStatusFactory().CreateMessage(GetRequestName());
		if (code != 0)
		{
			if (string.IsNullOrEmpty(GetPropertyName()))
			{
				message.SetProperty(StringResolver.Lookup(1061051755), 0, code);
				message.SetProperty(StringResolver.Lookup(1061051882), 0, code);
			}
			else
			{
				message.SetProperty(GetPropertyName(), 0, code);
			}
		}
		return ExecuteDgpRequest(connection, code, message, device);
	}

	internal virtual IMessage ExecuteDgpRequest(PanelConnection connection, int code, IMessage request, int device)
	{
		AtsDgpDevice item = connection.CreateDGPDevice(device);
		return connection.ExecuteDgpMessage(item, request);
	}

	/// <summary>
	/// Reads each mapped property at index 1 as a bool under its result name. A null
	/// ResultProperties gives an empty map.
	/// </summary>
	internal virtual Dictionary<string, bool> ReadResults(IMessage response)
	{
		var results = new Dictionary<string, bool>();
		if (ResultProperties != null)
		{
			foreach (KeyValuePair<string, string> item in ResultProperties)
			{
				results.Add(item.Key, (bool)response.GetProperty(item.Value, 1, typeof(bool)));
			}
		}
		return results;
	}

	internal void ClearAttempts()
	{
		attempts.Clear();
	}

	private Dictionary<string, bool> ProcessResponse(IMessage response, Action<int, string> onError, Action<Exception> onException, int device)
	{
		// A missing reply is treated as a timeout and thrown to the caller of Execute.
		if (response == null)
		{
			throw new TimeoutException(StringResolver.Lookup(1061119175));
		}
		ResultProperties.Clear();
		PrepareState();
		// Any reply other than the expected id goes to HandleError and yields an empty result map.
		if (response != null && response.Info.Id != GetResponseId())
		{
			HandleError(response, onError, onException, device);
			return new Dictionary<string, bool>();
		}
		Dictionary<string, bool> result = ReadResults(response);
		if (!string.IsNullOrEmpty(GetProgressPropertyName()))
		{
			// When a progress property is named, its int value from the reply replaces the code
			// that GetRequestCode returns.
			SetRequestCode((int)response.GetProperty(GetProgressPropertyName(), 0, typeof(int)));
		}
		return result;
	}

	private void HandleError(IMessage response, Action<int, string> onError, Action<Exception> onException, int device)
	{
		// Only the one error reply id is recorded; other unexpected replies are reported as exceptions.
		if (!(response.Info.Id == StringResolver.Lookup(1061056152)))
		{
			if (onException != null)
			{
				onException(new InvalidOperationException(response.Info.Id));
			}
			return;
		}
		int num = (int)response.GetProperty(StringResolver.Lookup(1061072033), 0, typeof(int));
		if (onError != null)
		{
			onError(num, response.Info.Id);
		}
		// Code 1 is only reported; every other code, including 3 and 7, is also added to the
		// attempts for the device.
		switch (num)
		{
		default:
			RecordAttempt(device, num);
			break;
		case 1:
			break;
		case 3:
			RecordAttempt(device, num);
			break;
		case 7:
			RecordAttempt(device, num);
			break;
		}
	}

	/// <summary>
	/// Returns true when the code was newly added and false when it is already in the device's
	/// string. For example, codes 3 then 7 give "3", then "3" followed by the separator and "7".
	/// </summary>
	private bool RecordAttempt(int device, int code)
	{
		if (!attempts.ContainsKey(device))
		{
			attempts.Add(device, code.ToString());
			return true;
		}
		string t = attempts[device];
		if (t.Contains(code.ToString()))
		{
			return false;
		}
		t = t + StringResolver.Lookup(1061119280) + code.ToString();
		attempts[device] = t;
		return true;
	}

	public virtual Dictionary<string, bool> Execute(int session, PanelConnection connection, Action<int, string> onError, Action<Exception> onException, int device)
	{
		SetSessionCode(session);
		SetConnection(connection);
		IMessage message = BuildRequest(connection, session, device);
		// Copying the delegate to a local keeps a concurrent removal from nulling it between the
		// check and the call.
		MessageHandler handler = messageSent;
		if (handler != null)
		{
			handler(message);
		}
		// The session value is passed as the device key, so attempts from this call are recorded
		// under the session.
		Dictionary<string, bool> result = ProcessResponse(message, onError, onException, session);
		LoadCallback callback = resultLoaded;
		if (callback != null)
		{
			// Result handlers get the map by ref and may replace it; the replacement is what
			// Execute returns.
			callback(ref result, onError, onException);
		}
		return result;
	}

	internal abstract IResponseParser CreateResponseParser();

	internal abstract string GetRequestName();

	internal abstract string GetResultPropertyName();

	internal abstract string GetResponseId();

	internal abstract string GetProgressPropertyName();

	internal abstract void PrepareState();
}

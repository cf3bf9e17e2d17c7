/*
 * Sends one request to a panel or sub-panel over a classic connection and turns the reply into a
 * dictionary of named boolean flags. Error replies are reported through a caller-supplied writer,
 * once per sub-panel and status code until ClearErrors. A derived request supplies the message
 * type, reply id, sequence property and flag mapping. Request stores the address and connection,
 * builds and executes the message, raises the sent callback, evaluates the reply, then lets result
 * callbacks adjust the dictionary. A separate buffer reader marks which ring slots need fetching
 * and pulls them in small batches, and an XML-configured section drives two save steps through an
 * execution context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Xml;
using Classic.Panel;
using Classic.Panel.Connection;
using Classic.Utilities;
using Ace;
using ZalvaRel;

internal abstract partial class PanelRequestBase
{
	/// <summary>
	/// Invoked in Request with the message BuildRequest returns, which is the executed reply rather
	/// than the outgoing request.
	/// </summary>
	private MessageHandler messageSent;

	/// <summary>
	/// Receives the flag dictionary by ref, so a handler may replace it before Request returns it.
	/// </summary>
	private ProgressCallback resultReady;

	/// <summary>
	/// Updated only when a reply with the expected id arrives and the subclass names a sequence
	/// property.
	/// </summary>
	private int currentSequence;

	private int requestedAddress;

	private IPanelConnection connection;

	/// <summary>
	/// Maps each result key to the message property read for it. It is cleared and refilled by
	/// RegisterProperties on every evaluated reply, because Dictionary.Add would throw on a
	/// repeated key.
	/// </summary>
	internal Dictionary<string, string> propertyNames = new Dictionary<string, string>();

	/// <summary>
	/// Per sub-panel, the separator-joined status codes already reported. It persists across
	/// requests until ClearErrors.
	/// </summary>
	private readonly Dictionary<int, string> errorCodes = new Dictionary<int, string>();

	internal abstract string GetDisplayName();

	internal abstract string GetReplyId();

	internal abstract string GetSequenceProperty();

	internal abstract void RegisterProperties();

	/// <summary>
	/// Lock-free subscribe: builds a combined delegate from the value last read and publishes it
	/// only if no other thread changed the field meanwhile; otherwise it retries with the newly
	/// observed value.
	/// </summary>
	internal void AddMessageSent(MessageHandler handler)
	{
		MessageHandler current = messageSent;
		MessageHandler previous;
		do
		{
			previous = current;
			MessageHandler combined = (MessageHandler)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange(ref messageSent, combined, previous);
		}
		while ((object)current != previous);
	}

	/// <summary>
	/// Same retry pattern as AddMessageSent; removing a handler that is not present leaves the list
	/// unchanged.
	/// </summary>
	internal void RemoveMessageSent(MessageHandler handler)
	{
		MessageHandler current = messageSent;
		MessageHandler previous;
		do
		{
			previous = current;
			MessageHandler remaining = (MessageHandler)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange(ref messageSent, remaining, previous);
		}
		while ((object)current != previous);
	}

	/// <summary>
	/// Same compare-and-swap subscribe as AddMessageSent, for result callbacks.
	/// </summary>
	internal void AddResultReady(ProgressCallback handler)
	{
		ProgressCallback current = resultReady;
		ProgressCallback previous;
		do
		{
			previous = current;
			ProgressCallback combined = (ProgressCallback)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange(ref resultReady, combined, previous);
		}
		while ((object)current != previous);
	}

	internal void RemoveResultReady(ProgressCallback handler)
	{
		ProgressCallback current = resultReady;
		ProgressCallback previous;
		do
		{
			previous = current;
			ProgressCallback remaining = (ProgressCallback)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange(ref resultReady, remaining, previous);
		}
		while ((object)current != previous);
	}

	internal int GetCurrentSequence()
	{
		return currentSequence;
	}

	private void SetCurrentSequence(int value)
	{
		currentSequence = value;
	}

	internal int GetRequestedAddress()
	{
		return requestedAddress;
	}

	private void SetRequestedAddress(int value)
	{
		requestedAddress = value;
	}

	internal IPanelConnection GetConnection()
	{
		return connection;
	}

	private void SetConnection(IPanelConnection value)
	{
		connection = value;
	}

	/// <summary>
	/// The empty default makes BuildRequest write the sub-panel id into two fixed properties
	/// instead of one named property.
	/// </summary>
	internal virtual string GetAddressProperty()
	{
		return string.Empty;
	}

	/// <summary>
	/// A zero sub-panel id sets no address property. The cast throws InvalidCastException for any
	/// connection that is not a ClassicConnection, and the result is the reply, not the request.
	/// </summary>
	internal virtual IMessage BuildRequest(IPanelConnection newConnection, int nSubProcId)
	{
		IMessage message = ((ClassicConnection)newConnection).CreateMessage(GetMessageType());
		if (nSubProcId != 0)
		{
			if (string.IsNullOrEmpty(GetAddressProperty()))
			{
				// These are the same two properties FetchMissing fills with a range's first and
				// last slot; here both get the single sub-panel id.
				message.SetProperty(StringResolver.ResolveString(-296948008), 0, nSubProcId);
				message.SetProperty(StringResolver.ResolveString(-296948181), 0, nSubProcId);
			}
			else
			{
				message.SetProperty(GetAddressProperty(), 0, nSubProcId);
			}
		}
		return ExecuteRequest(newConnection, nSubProcId, message);
	}

	/// <summary>
	/// Returns whatever ExecuteMessage returns; EvaluateReply treats null as a timeout.
	/// </summary>
	internal virtual IMessage ExecuteRequest(IPanelConnection newConnection, int nSubProcId, IMessage msg)
	{
		return ((ClassicConnection)newConnection).ExecuteMessage(msg);
	}

	/// <summary>
	/// Reads each mapped property at index 1 and unboxes it to bool, so a missing or non-bool value
	/// throws.
	/// </summary>
	internal virtual Dictionary<string, bool> ReadFlags(IMessage msg)
	{
		Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
		if (propertyNames != null)
		{
			foreach (KeyValuePair<string, string> propertyName in propertyNames)
			{
				dictionary.Add(propertyName.Key, (bool)msg.GetProperty(propertyName.Value, 1, typeof(bool)));
			}
		}
		return dictionary;
	}

	/// <summary>
	/// After clearing, the next occurrence of each status is written again.
	/// </summary>
	internal void ClearErrors()
	{
		errorCodes.Clear();
	}

	/// <summary>
	/// A null reply throws TimeoutException, and the error action is not invoked. A reply with
	/// another id goes to ReportError and yields an empty dictionary with the sequence left
	/// unchanged.
	/// </summary>
	private Dictionary<string, bool> EvaluateReply(IMessage msg, Action<int, string> writer, Action<Exception> error, int nSubpanelID)
	{
		if (msg == null)
		{
			throw new TimeoutException(StringResolver.ResolveString(-296945594));
		}
		propertyNames.Clear();
		RegisterProperties();
		if (msg != null && msg.Info.Id != GetReplyId())
		{
			ReportError(msg, writer, error, nSubpanelID);
			return new Dictionary<string, bool>();
		}
		Dictionary<string, bool> dictionary = ReadFlags(msg);
		if (!string.IsNullOrEmpty(GetSequenceProperty()))
		{
			SetCurrentSequence((int)msg.GetProperty(GetSequenceProperty(), 0, typeof(int)));
		}
		return dictionary;
	}

	/// <summary>
	/// Only the one specific error reply id is examined. Status 1 writes nothing, statuses 3 and 7
	/// have their own texts, and any other status is written with its number. The writer always
	/// gets 0 as its first argument.
	/// </summary>
	private void ReportError(IMessage msg, Action<int, string> writer, Action<Exception> error, int nSubpanelID)
	{
		if (!(msg.Info.Id == StringResolver.ResolveString(-296950389)))
		{
			return;
		}
		int status = (int)msg.GetProperty(StringResolver.ResolveString(-296950372), 0, typeof(int));
		switch (status)
		{
		case 1:
			break;
		case 3:
			if (RememberError(nSubpanelID, status))
			{
				writer(0, string.Format(ResourceStrings.GetLocalizedText13(), GetDisplayName(), nSubpanelID));
				break;
			}
			break;
		case 7:
			if (RememberError(nSubpanelID, status))
			{
				writer(0, string.Format(ResourceStrings.GetLocalizedText14(), GetDisplayName(), nSubpanelID));
				break;
			}
			break;
		default:
			if (RememberError(nSubpanelID, status))
			{
				writer(0, string.Format(ResourceStrings.GetLocalizedText15(), GetDisplayName(), status.ToString(), nSubpanelID));
			}
			break;
		}
	}

	/// <summary>
	/// Returns true when the status is new for that sub-panel. Example: sub-panel 4 reports 3, so
	/// "3" is stored and true returned; 3 again gives false; then 5 stores "3", separator, "5" and
	/// returns true. Splitting compares whole codes, so 1 never matches a stored 12.
	/// </summary>
	private bool RememberError(int nSubpanelID, int iConvStatus)
	{
		if (!errorCodes.ContainsKey(nSubpanelID))
		{
			errorCodes.Add(nSubpanelID, iConvStatus.ToString());
			return true;
		}
		string storedCodes = errorCodes[nSubpanelID];
		string separator = StringResolver.ResolveString(-296945583);
		if (Array.IndexOf(storedCodes.Split(new string[] { separator }, StringSplitOptions.None), iConvStatus.ToString()) >= 0)
		{
			return false;
		}
		storedCodes = storedCodes + separator + iConvStatus.ToString();
		errorCodes[nSubpanelID] = storedCodes;
		return true;
	}

	/// <summary>
	/// Address and connection are stored before building, so overrides of BuildRequest or
	/// ExecuteRequest can read them through the getters. Exceptions from building or evaluating
	/// propagate to the caller.
	/// </summary>
	public virtual Dictionary<string, bool> Request(int nSubpanelID, IPanelConnection newConnection, Action<int, string> writer, Action<Exception> error)
	{
		SetRequestedAddress(nSubpanelID);
		SetConnection(newConnection);
		IMessage msg = BuildRequest(newConnection, nSubpanelID);
		if (messageSent != null)
		{
			messageSent(msg);
		}
		Dictionary<string, bool> dictionary = EvaluateReply(msg, writer, error, nSubpanelID);
		if (resultReady != null)
		{
			resultReady(ref dictionary, writer, error);
		}
		return dictionary;
	}
}

/// <summary>
/// Status request that reads five flags and a sequence number from its reply, using the base flow
/// unchanged apart from these names.
/// </summary>
internal sealed class StatusRequest : PanelRequestBase
{
	internal override MessageKind GetMessageKind()
	{
		return MessageKind.Status;
	}

	internal override string GetMessageType()
	{
		return StringResolver.ResolveString(-296945498);
	}

	internal override string GetDisplayName()
	{
		return ResourceStrings.GetLocalizedText45();
	}

	internal override string GetReplyId()
	{
		return StringResolver.ResolveString(-296945530);
	}

	internal override string GetSequenceProperty()
	{
		return StringResolver.ResolveString(-296950423);
	}

	/// <summary>
	/// Called after propertyNames is cleared on each evaluated reply, so adding the five pairs
	/// never collides.
	/// </summary>
	internal override void RegisterProperties()
	{
		propertyNames.Add(StringResolver.ResolveString(-296945433), StringResolver.ResolveString(-296943903));
		propertyNames.Add(StringResolver.ResolveString(-296945421), StringResolver.ResolveString(-296944606));
		propertyNames.Add(StringResolver.ResolveString(-296945444), StringResolver.ResolveString(-296945624));
		propertyNames.Add(StringResolver.ResolveString(-296945608), StringResolver.ResolveString(-296945657));
		propertyNames.Add(StringResolver.ResolveString(-296945639), StringResolver.ResolveString(-296945540));
	}
}

internal abstract partial class MessageBuffer
{
	private readonly ClassicConnection connection;

	/// <summary>
	/// Ring size from the snapshot; zero when the snapshot call threw.
	/// </summary>
	private readonly int slotCount;

	/// <summary>
	/// A set bit means the slot needs no fetch, either because it arrived or because it lies
	/// outside the range still to read.
	/// </summary>
	private readonly BitArray slotsFilled;

	private readonly IMessage[] messages;

	/// <summary>
	/// When true, every bit starts set and FetchMissing returns 0 at once.
	/// </summary>
	private readonly bool failed;

	/// <summary>
	/// One below the reported end, wrapping to the top slot when the end is zero: end 0 with 100
	/// slots gives 99.
	/// </summary>
	private readonly int lastIndex;

	/// <summary>
	/// First slot still to read; equals lastIndex when the snapshot reports failure, and it is
	/// advanced by snapshot parts in FetchMissing.
	/// </summary>
	private int nextIndex;

	protected abstract string GetSnapshotRequest();

	protected abstract string GetSnapshotId();

	protected abstract string GetFetchRequest();

	protected abstract string GetItemId();

	/// <summary>
	/// The abstract getters are called from this base constructor, so derived overrides run before
	/// any derived constructor body.
	/// </summary>
	internal MessageBuffer(ClassicConnection newConnection)
	{
		connection = newConnection;
		try
		{
			IMessage request = connection.CreateMessage(GetSnapshotRequest());
			IMessage reply = connection.ExecuteMessage(request);
			slotCount = (int)reply.GetProperty(StringResolver.ResolveString(-296959609), 0, typeof(int));
			int endIndex = (int)reply.GetProperty(StringResolver.ResolveString(-296959590), 0, typeof(int));
			lastIndex = ((endIndex > 0) ? (endIndex - 1) : (slotCount - 1));
			failed = (bool)reply.GetProperty(StringResolver.ResolveString(-296959511), 0, typeof(bool));
			nextIndex = (failed ? lastIndex : ((int)reply.GetProperty(StringResolver.ResolveString(-296959499), 0, typeof(int))));
		}
		catch (Exception)
		{
			// Any failure leaves an empty, failed buffer with no slots.
			slotCount = 0;
			failed = true;
			lastIndex = 0;
			nextIndex = 0;
		}
		// Every bit starts equal to failed.
		slotsFilled = new BitArray(slotCount, failed);
		// Leaves nextIndex through lastIndex, circularly, clear. With 10 slots, next 3 and last 6
		// marks 0–2 and 7–9; next 8 and last 2 marks 3–7, leaving 8, 9, 0, 1 and 2. Equal values
		// mark nothing.
		if (nextIndex != lastIndex)
		{
			if (nextIndex < lastIndex)
			{
				int slot = 0;
				while (slot < nextIndex)
				{
					slotsFilled[slot] = true;
					slot++;
				}
				for (int i = lastIndex + 1; i < slotCount; i++)
				{
					slotsFilled[i] = true;
				}
			}
			else
			{
				for (int j = lastIndex + 1; j < nextIndex; j++)
				{
					slotsFilled[j] = true;
				}
			}
		}
		messages = new IMessage[slotCount];
	}

	internal int SlotCount()
	{
		return slotCount;
	}

	/// <summary>
	/// Counts the slots still to be fetched.
	/// </summary>
	internal int CountMissing()
	{
		int missing = 0;
		for (int i = 0; i < slotCount; i++)
		{
			if (!slotsFilled[i])
			{
				missing++;
			}
		}
		return missing;
	}

	/// <summary>
	/// Yields only slots holding a message, in index order; slots that were marked without a
	/// message are skipped.
	/// </summary>
	internal IEnumerable<KeyValuePair<int, IMessage>> GetSlots()
	{
		for (int i = 0; i < slotCount; i++)
		{
			if (messages[i] != null)
			{
				yield return new KeyValuePair<int, IMessage>(i, messages[i]);
			}
		}
	}

	/// <summary>
	/// One round trip for one range of up to 7 slots, returning how many messages were newly
	/// stored. Zero also follows an invalid reply, so CountMissing, not this result, shows
	/// completion.
	/// </summary>
	internal int FetchMissing()
	{
		if (failed)
		{
			return 0;
		}
		KeyValuePair<int, int> gap = FindGap();
		if (gap.Key < 0)
		{
			return 0;
		}
		IMessage request = connection.CreateMessage(GetFetchRequest());
		// Both ends are inclusive slot indexes from FindGap.
		request.SetProperty(StringResolver.ResolveString(-296948008), 0, gap.Key);
		request.SetProperty(StringResolver.ResolveString(-296948181), 0, gap.Value);
		IMessage reply = connection.ExecuteMessage(request);
		if (reply == null || !reply.Valid)
		{
			return 0;
		}
		IMessage[] parts = connection.SplitMessage(reply);
		if (parts.Length == 0)
		{
			return 0;
		}
		int first = 0;
		// A leading snapshot part moves nextIndex and marks the slots passed over, wrapping. With
		// 10 slots, moving from 8 to 2 marks 8, 9, 0 and 1.
		if (StringComparer.Ordinal.Equals(GetSnapshotId(), parts[0].Info.Id))
		{
			IMessage snapshot = parts[0];
			first++;
			int previous = nextIndex;
			nextIndex = (int)snapshot.GetProperty(StringResolver.ResolveString(-296959499), 0, typeof(int));
			if (previous < nextIndex)
			{
				for (int i = previous; i < nextIndex; i++)
				{
					slotsFilled[i] = true;
				}
			}
			else if (nextIndex < previous)
			{
				for (int j = previous; j < slotCount; j++)
				{
					slotsFilled[j] = true;
				}
				for (int k = 0; k < nextIndex; k++)
				{
					slotsFilled[k] = true;
				}
			}
		}
		int received = 0;
		for (int n = first; n < parts.Length; n++)
		{
			IMessage part = parts[n];
			if (StringComparer.Ordinal.Equals(GetItemId(), part.Info.Id))
			{
				int index = (int)part.GetProperty(StringResolver.ResolveString(-296959522), 0, typeof(int));
				// Items for slots already set are ignored, so a duplicate is neither stored nor
				// counted twice.
				if (!slotsFilled[index])
				{
					messages[index] = (IMessage)part.GetProperty(StringResolver.ResolveString(-296959533), 0, typeof(IMessage));
					slotsFilled[index] = true;
					received++;
				}
			}
		}
		return received;
	}

	/// <summary>
	/// Searches down from lastIndex to 0, then wraps from the top down to just above lastIndex; a
	/// set bit at the stop point means nothing is missing. It then extends downward over clear
	/// slots up to 7 wide without crossing slot 0: end 20 gives 14–20.
	/// </summary>
	private KeyValuePair<int, int> FindGap()
	{
		int index = lastIndex;
		while (index >= 0 && slotsFilled[index])
		{
			index--;
		}
		if (index < 0)
		{
			index = slotCount - 1;
			while (index > lastIndex && slotsFilled[index])
			{
				index--;
			}
		}
		if (slotsFilled[index])
		{
			return new KeyValuePair<int, int>(-1, -1);
		}
		int end = index;
		while (index > 0 && end - (index - 1) + 1 <= 7 && !slotsFilled[index - 1])
		{
			index--;
		}
		return new KeyValuePair<int, int>(index, end);
	}
}

/// <summary>
/// Pairs a status with a payload and label; IsDone holds only for StatusCode.Done.
/// </summary>
internal sealed class StatusEntry
{
	public StatusCode status;

	public object payload;

	public string label;

	internal StatusEntry(StatusCode newStatus, object newPayload, string newLabel)
	{
		status = newStatus;
		label = newLabel;
		payload = newPayload;
	}

	public bool IsDone()
	{
		return status == StatusCode.Done;
	}
}

internal sealed class XmlSection : ConfigEntry2
{
	protected readonly DevicePollRunner paging;

	protected readonly CommandExecutor sorting;

	protected readonly PrepareData prepareData;

	/// <summary>
	/// Picks up optional children by element name; other names are ignored, and a repeated name
	/// replaces the earlier object.
	/// </summary>
	public XmlSection(XmlNode node) : base(node)
	{
		foreach (XmlNode child in node.ChildNodes)
		{
			string name = child.Name;
			if (name == StringResolver.ResolveString(-296957922))
			{
				paging = new DevicePollRunner(child);
			}
			else if (name == StringResolver.ResolveString(-296957933))
			{
				sorting = new CommandExecutor(child);
			}
			else if (name == StringResolver.ResolveString(-296957854))
			{
				prepareData = new PrepareData(child);
			}
		}
	}

	public void SaveIdentifiers(ExecutionContext context)
	{
		// Cancelled ends up true only when this call had to install the iterator.
		context.SetCancelled(false);
		if (context.GetIterator() == null)
		{
			context.SetCancelled(true);
			context.SetIterator(new IntegerIterator(Index(), Start()));
		}
		if (paging != null)
		{
			// Errors are skipped only when Index equals Start; prepareData is passed on even when
			// null.
			context.SetSkipErrors(Index() == Start());
			context.SetCurrentIndex(Span());
			using (IDbCommand command = context.GetConnection().CreateCommand())
			{
				paging.Run(context.GetClassicConnection().GetPocketCipher(), command, prepareData, context);
			}
		}
		using (IDbCommand command = context.GetConnection().CreateCommand())
		{
			// The same command reads the identifier and then writes it back.
			string identifier = AccCode.GetCustomIdentifier(context.GetPollInterval(), command);
			AccCode.UpdateApplicationCustomIdentifier(context.GetClassicConnection().GetAuthorizationHelper(), context.GetClassicConnection().GetAccountCodeValidatorHelper(), context.GetPollInterval(), identifier, new Guid(StringResolver.ResolveString(-296957836)), command);
		}
	}

	public void SaveRows(ExecutionContext context)
	{
		// Repeating is true only when this call installed the iterator, which is also the
		// condition for pre-collecting messages below.
		context.SetRepeating(false);
		if (context.GetIterator() == null)
		{
			context.SetRepeating(true);
			context.SetIterator(new IntegerIterator(Index(), Start()));
		}
		Dictionary<int, Dictionary<string, IMessage>> cache = null;
		if (Name() == StringResolver.ResolveString(-296957013) && paging != null && context.IsRepeating())
		{
			// The pre-collection settings are applied to the clone with its own iterator, not to
			// context.
			ExecutionContext copy = context.Clone();
			copy.SetCurrentIndex(Span());
			copy.SetCancelled(true);
			copy.SetSkipErrors(false);
			copy.SetIterator(new IntegerIterator(Index(), Start()));
			cache = paging.CollectMessages(copy);
		}
		if (sorting != null)
		{
			// The cache is null unless it was collected above.
			sorting.SetMessageCache(cache);
			context.SetCurrentIndex(Span());
			context.SetSkipErrors(true);
			using (IDbCommand command = context.GetConnection().CreateCommand())
			{
				sorting.ExecuteAndSend(command, prepareData, context);
			}
		}
	}
}

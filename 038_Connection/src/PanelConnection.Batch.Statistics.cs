/*
 * Collects messages tagged with an integer key from any thread, then sends them to the panel in as
 * few batch messages as the builder allows. Enqueue appends through a copy-on-write array swapped
 * in with compare-exchange. SendAndCollect detaches the whole array in one swap, sends it batch by
 * batch, and pairs each reply's 'n' value with the key of the message it answers. Any fault or
 * unexpected reply ends the call with an exception, and the entries that call took are not put
 * back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Ace;
using Ace.Ats;
using ZENBEZA.Config;
using ZENBEZA.Panel.Connection;

internal sealed class PendingMessageQueue
{
	/// <summary>
	/// Null when empty; never changed in place, since each change installs a new array.
	/// </summary>
	private KeyValuePair<Int32, IMessage>[] _allStalled;

	internal Int32 EntryCount()
	{
		KeyValuePair<Int32, IMessage>[] allStalled =
			_allStalled;

		return allStalled != null ? allStalled.Length : 0;
	}

	/// <summary>
	/// Copies the current array into one with an extra slot and retries if another thread swapped
	/// it meanwhile; with two entries, the new array has three and the pair goes to index 2.
	/// Repeated keys are kept.
	/// </summary>
	internal void Enqueue(Int32 index, IMessage message)
	{
		KeyValuePair<Int32, IMessage> pair = new KeyValuePair<Int32, IMessage>(index, message);

		KeyValuePair<Int32, IMessage>[] comparand;

		KeyValuePair<Int32, IMessage>[] desired;

		do
		{
			comparand = _allStalled;

			Int32 length = comparand != null ? comparand.Length : 0;

			desired = new KeyValuePair<Int32, IMessage>[length + 1];

			if (length > 0)
			{
				Array.Copy(comparand, desired, length);
			}

			desired[length] = pair;
		}
		while (Interlocked.CompareExchange(ref _allStalled,
			desired, comparand) != comparand);
	}

	internal ICollection<KeyValuePair<Int32, Int32>>
		SendAndCollect(PanelConnection connection, Action<int> progress)
	{
		// Taking the array and leaving null means messages enqueued from now on wait for the next
		// call.
		KeyValuePair<Int32, IMessage>[] all = Interlocked.Exchange(
			ref _allStalled, null);

		Int32 stalled = all != null ? all.Length : 0;

		if (stalled == 0)
		{
			return Array.AsReadOnly(new KeyValuePair
				<Int32, Int32>[0]);
		}

		List<KeyValuePair<Int32, Int32>> done =
			new List<KeyValuePair<int, int>>(stalled);

		IMessage reply;

		IList<Int32> doneIndexes =
			new List<Int32>(stalled);

		int current = done.Count;

		while (current < stalled)
		{
			IMessageBuilder builder =
				connection.CreateMessageBuilderFor("$.PanelBatch");

			while (current < stalled)
			{
				try
				{
					// A message refused by a non-empty batch starts the next batch. done.Count tells
					// how many messages already have replies.
					if (builder.Add(all[current].Value, 0) == false)
					{
						if (doneIndexes.Count == 0)
						{
							throw new InvalidOperationException(
								"A queued message does not fit in an empty batch.");
						}

						break;
					}

					doneIndexes.Add(all[current].Key);

					current++;
				}
				catch (Exception exception)
				{
					if (connection.GetFailureLog().LogOn)
					{
						connection.GetFailureLog().Write(string.Format(
							CultureResources.GetString("messages 516"), connection.Info,
							progress.Method.Name, exception));
					}

					// A builder error is logged and rethrown, ending the whole call.
					throw;
				}
			}

			IMessage request = builder.ToMessage();

			// Sent without a callback; the reply is read right away through EndReceiveMessage and
			// split into one message per request.
			IAsyncResult result = connection.BeginSendMessage(request,
				(AsyncCallback)null);

			IMessage[] replies = System.Linq.Enumerable.ToArray(AdvancedControlPanel.Split(
				connection.EndReceiveMessage(result)));

			// Reply i answers the i-th message of this batch, so its key comes from
			// doneIndexes[i].
			for (Int32 index = 0; index < replies.Length; index++)
			{
				reply = replies[index];

				String messageName = reply.Info.Id;

				if (StringComparer.Ordinal.Equals(
					messageName, "$.PanelFault"))
				{
					// Unlike the batch result's allowed faults, any fault here fails the whole
					// call.
					int fault = (Int32)reply.GetProperty(
						"c", 0, typeof(Int32));

					throw PanelConnection.CreateFaultException(
						fault);
				}
				else if (StringComparer.Ordinal.Equals(
					messageName, "$.PanelBatchReply") == false)
				{
					InvalidOperationException exception =
						new InvalidOperationException(
						CultureResources.GetString("messages 517"))
						{
							Data =
							{
								{ "actual", reply.Info.Id },
								{ "expected", "$.PanelBatchReply" }
							}
						};

					throw exception;
				}

				int request_all = (Int32)
					reply.GetProperty("n", 0, typeof(Int32));

				done.Add(new KeyValuePair<int, int>(
					doneIndexes[index], request_all));
			}

			doneIndexes.Clear();

			// Resumes at the first message without a reply: with 5 entries and a first batch of 3
			// answered, the next batch starts at all[3].
			current = done.Count;

			// Progress receives the total answered so far, once per batch, and may be null.
			if (progress != null)
			{
				progress(current);
			}
		}

		return done.AsReadOnly();
	}
}

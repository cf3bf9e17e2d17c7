/*
 * Panel control that builds, sends and decodes messages through a binder's connection. A
 * collection reply is split into parts with SplitMessage, and each part is handled like a single
 * reply. CollectValues gathers one integer per matching part, and BuildDictionary maps each part's
 * start value to the flag numbers set in it. The create and execute helpers set range properties
 * or flags on a new message and run it through the binder's connection, whereas splitting uses the
 * connection passed in directly.
 */
using System;
using System.Collections.Generic;
using Ace;
using Classic.Panel.Connection;
using Classic.Utilities;

internal class PanelMessenger : IPanelControl, IDisposable {
	private readonly ControlBinder binder;
	private readonly ClassicConnection connection;
	internal PanelMessenger(ControlBinder binder, ClassicConnection connection, int[] ids) {
		this.binder = binder;
		this.connection = connection;
	}
	void IDisposable.Dispose() {
		GC.SuppressFinalize(this);
	}
	internal IList<object> CollectValues(IMessage message) {
		List<object> values = new List<object>();
		if (StringResolver.ResolveString(-296948219).Equals(message.Info.Id)) {
			IMessage[] parts = connection.SplitMessage(message);
			foreach (IMessage part in parts) {
				if (part.Info.Id == StringResolver.ResolveString(-296946693)) {
					AddValue(part, values);
				}
			}
		} else if (StringResolver.ResolveString(-296946693).Equals(message.Info.Id)) {
			AddValue(message, values);
		} else {
			// Any other reply id yields an empty list.
			return new List<object>();
		}
		return values;
	}
	internal Dictionary<object, IList<int>> BuildDictionary(IMessage message, int index, SetOperation operation, int count) {
		Dictionary<object, IList<int>> entries = new Dictionary<object, IList<int>>();
		// A single reply whose id matches neither case leaves the dictionary empty.
		if (StringResolver.ResolveString(-296948219).Equals(message.Info.Id)) {
			IMessage[] parts = connection.SplitMessage(message);
			foreach (IMessage part in parts) {
				AddEntry(part, entries, operation, index, count);
			}
		} else if (StringResolver.ResolveString(-296946743).Equals(message.Info.Id)) {
			AddEntry(message, entries, operation, index, count);
		}
		return entries;
	}
	/// <summary>
	/// PreSetup skips a part whose first flag is false, Setup skips one whose second flag is true,
	/// and other operations keep every part. Flags are read only when the probe property is not
	/// Missing; for example count 3 with flags 1 and 3 set gives [1, 3].
	/// </summary>
	private void AddEntry(IMessage message, Dictionary<object, IList<int>> entries, SetOperation operation, int index, int count) {
		List<int> flags = new List<int>();
		int start = (int)message.GetProperty(StringResolver.ResolveString(-296950423), 0, typeof(int));
		bool skip;
		switch (operation) {
			case SetOperation.PreSetup:
				skip = !(bool)message.GetProperty(StringResolver.ResolveString(-296946729), 0, typeof(bool));
				break;
			case SetOperation.Setup:
				skip = (bool)message.GetProperty(StringResolver.ResolveString(-296946912), 0, typeof(bool));
				break;
			default:
				skip = false;
				break;
		}
		if (message.GetPropertyStatus(StringResolver.ResolveString(-296946929), 0) != PropertyStatus.Missing) {
			for (int i = 1; i <= count; i++) {
				if ((bool)message.GetProperty(string.Format(StringResolver.ResolveString(-296946944), i), 0, typeof(bool))) {
					flags.Add(i);
				}
			}
		}
		if (!skip) {
			// Dictionary.Add throws ArgumentException if two parts carry the same start value.
			entries.Add(start, flags);
		}
	}
	private void AddValue(IMessage message, List<object> values) {
		values.Add((int)message.GetProperty(StringResolver.ResolveString(-296950284), 0, typeof(int)));
	}
	internal bool IsFlagged(IMessage message) {
		// The flag is read at index 1, not at index 0 as the other reads are.
		return StringResolver.ResolveString(-296946925).Equals(message.Info.Id) && (bool)message.GetProperty(StringResolver.ResolveString(-296946826), 1, typeof(bool));
	}
	internal int[] ReadIds(IMessage[] messages) {
		int[] ids = new int[messages.Length];
		int position = 0;
		foreach (IMessage message in messages) {
			// Reads each id at index 1; the result has one slot per message, in message order.
			ids[position] = (int)message.GetProperty(StringResolver.ResolveString(-296950389), 1, typeof(int));
			position++;
		}
		return ids;
	}
	internal IMessage CreateMessage2(string name) {
		return binder.Connection().CreateMessage(name);
	}
	internal IMessage CreateAndExecute(string name) {
		return Execute(CreateMessage2(name), true);
	}
	internal IMessage CreateWithProperties(string name, int first, int last) {
		IMessage message = CreateMessage2(name);
		message.SetProperty(StringResolver.ResolveString(-296948008), 0, first);
		message.SetProperty(StringResolver.ResolveString(-296948181), 0, last);
		return Execute(message, true);
	}
	internal void SetFlags(string name, object[] flags) {
		IMessage message = CreateMessage2(name);
		// Each element is cast to int, so an element that is not a boxed int throws
		// InvalidCastException.
		foreach (int flag in flags) {
			message.SetProperty(string.Format(StringResolver.ResolveString(-296946944), flag), 0, true);
		}
		Execute(message, true);
	}
	internal IMessage[] CreateBatch(string name, int[] ids) {
		// An empty id array returns null, not an empty array.
		if (ids.Length == 0) {
			return null;
		}
		IMessage[] results = new IMessage[ids.Length];
		IMessage message = CreateMessage2(name);
		int position = 0;
		// One message is reused: each id sets both range ends to that id, so every call asks for
		// exactly one entry.
		foreach (int id in ids) {
			message.SetProperty(StringResolver.ResolveString(-296948008), 0, id);
			message.SetProperty(StringResolver.ResolveString(-296948181), 0, id);
			results[position] = Execute(message, true);
			position++;
		}
		return results;
	}
	internal IMessage Execute(IMessage message, bool wait) {
		return binder.Connection().ExecuteMessage(message);
	}
	protected virtual bool Accepts(IMessage message) {
		return false;
	}
}

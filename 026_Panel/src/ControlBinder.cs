/*
 * Connection worker that creates panel controls by interface type and passes live event messages
 * to the status observer. CreateControl looks the requested type up in a static factory table,
 * whose only entry is IControlWalkTest, and hands the factory this binder, the connection and the
 * ids. Any other type raises NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Ace;
using Classic.Panel;
using Classic.Panel.Connection;
using Classic.Utilities;

internal sealed class ControlBinder : ConnectionWorker {
	private readonly ClassicConnection connection;
	internal ControlBinder(ClassicConnection connection, IPanelStatusObserver observer, IDisposable owner) : base(connection, observer, owner) {
		this.connection = connection;
	}
	/// <summary>
	/// Static, so every binder shares one table, built once when the type is initialised.
	/// </summary>
	private static readonly IDictionary<Type, PanelControlFactory> controlFactories = CreateFactories();
	internal T CreateControl<T>(int[] ids) where T : IPanelControl {
		if (controlFactories.ContainsKey(typeof(T))) {
			return (T)(object)controlFactories[typeof(T)].Invoke(this, connection, ids);
		}
		throw new NotSupportedException();
	}
	protected override void OpenStep() {
		Connection().OpenConnection(null);
	}
	internal override bool HandleMessage(IMessage message) {
		return LogLiveEvent(message);
	}
	protected override void RunWorkerBody() {
	}
	protected override void ReleaseResources() {
	}
	/// <summary>
	/// Reads each event field at index 0 and passes them to the observer's LogEvent; its result is
	/// returned as the message's handled flag.
	/// </summary>
	private bool LogLiveEvent(IMessage message) {
		DateTime eventTime = (DateTime)message.GetProperty(StringResolver.ResolveString(-296947518), 0, typeof(DateTime));
		int eventType = (int)message.GetProperty(StringResolver.ResolveString(-296947502), 0, typeof(int));
		int area = (int)message.GetProperty(StringResolver.ResolveString(-296947678), 0, typeof(int));
		int point = (int)message.GetProperty(StringResolver.ResolveString(-296947660), 0, typeof(int));
		int user = (int)message.GetProperty(StringResolver.ResolveString(-296947705), 0, typeof(int));
		int source = (int)message.GetProperty(StringResolver.ResolveString(-296947694), 0, typeof(int));
		// The text comes from the first property when its status is Ok, otherwise from the
		// fallback property.
		string eventText = (string)message.GetProperty((message.GetPropertyStatus(StringResolver.ResolveString(-296947614), 0) == PropertyStatus.Ok) ? (StringResolver.ResolveString(-296947614)) : (StringResolver.ResolveString(-296947633)), 0, typeof(string));
		// Cast through int? so that a null property value becomes null instead of failing to
		// unbox.
		int? reference = (int?)message.GetProperty(StringResolver.ResolveString(-296947620), 0, typeof(int));
		return GetStatusObserver().LogEvent(eventTime, eventType, area, point, user, source, eventText, reference, (long?)null);
	}
	private static IDictionary<Type, PanelControlFactory> CreateFactories() {
		return new Dictionary<Type, PanelControlFactory>{
			{ typeof(IControlWalkTest), new PanelControlFactory(PanelControl.Create) }
		};
	}
}

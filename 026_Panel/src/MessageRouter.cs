/*
 * Maps each device type to the commands it supports and dispatches a request by device and kind.
 * Every instance registers its routes in the constructor. Dispatch builds a new router on each
 * call, looks up the device, picks the first command the RouteFilter predicate accepts, and runs
 * it once for each id, with progress and errors reported through the caller's callbacks.
 */
using System;
using System.Collections.Generic;
using Classic.Utilities;

internal sealed partial class MessageRouter {
	/// <summary>
	/// Keyed by device; each list keeps commands in registration order, and that order decides
	/// which one List.Find returns first.
	/// </summary>
	internal Dictionary<ATSDevices, List<MessageCommand>> Routes = new Dictionary<ATSDevices, List<MessageCommand>>();
	internal MessageRouter() {
		this.RegisterRoutes();
	}
	/// <summary>
	/// Creates the device's list on its first command, then appends.
	/// </summary>
	private void AddRoute(ATSDevices device, MessageCommand command) {
		if (!Routes.ContainsKey(device)) {
			Routes.Add(device, new List<MessageCommand>());
		}
		Routes[device].Add(command);
	}
	/// <summary>
	/// Within each device the commands share one message kind, and most share one sequence
	/// property. The SC106 third command and the DVUC command with number 1 use the same message
	/// type and sequence ids.
	/// </summary>
	private void RegisterRoutes() {
		this.AddRoute(ATSDevices.DSP44HW, new MessageCommand(1, (MessageKind)0, StringResolver.ResolveString(-296950381), StringResolver.ResolveString(-296950284), true));
		this.AddRoute(ATSDevices.DSP44HW, new MessageCommand(3, (MessageKind)0, StringResolver.ResolveString(-296950325), StringResolver.ResolveString(-296950284), true));
		this.AddRoute(ATSDevices.DSP44HW, new MessageCommand(2, (MessageKind)0, StringResolver.ResolveString(-296950485), StringResolver.ResolveString(-296950284), true));
		this.AddRoute(ATSDevices.RM44HW, new MessageCommand(3, (MessageKind)1, StringResolver.ResolveString(-296950521), StringResolver.ResolveString(-296950423)));
		this.AddRoute(ATSDevices.RM44HW, new MessageCommand(4, (MessageKind)1, StringResolver.ResolveString(-296950404), StringResolver.ResolveString(-296950423)));
		this.AddRoute(ATSDevices.RM44HW, new MessageCommand(1, (MessageKind)1, StringResolver.ResolveString(-296950438), StringResolver.ResolveString(-296950423)));
		this.AddRoute(ATSDevices.RM44HW, new MessageCommand(2, (MessageKind)1, StringResolver.ResolveString(-296950598), StringResolver.ResolveString(-296950423)));
		this.AddRoute(ATSDevices.RM88, new MessageCommand(1, (MessageKind)7, StringResolver.ResolveString(-296950632), StringResolver.ResolveString(-296950536)));
		this.AddRoute(ATSDevices.RM88, new MessageCommand(2, (MessageKind)7, StringResolver.ResolveString(-296950578), StringResolver.ResolveString(-296950536)));
		this.AddRoute(ATSDevices.RM88, new MessageCommand(3, (MessageKind)7, StringResolver.ResolveString(-296950740), StringResolver.ResolveString(-296950536)));
		this.AddRoute(ATSDevices.RM88, new MessageCommand(4, (MessageKind)7, StringResolver.ResolveString(-296950775), StringResolver.ResolveString(-296950536)));
		this.AddRoute(ATSDevices.SC106, new MessageCommand(1, (MessageKind)3, StringResolver.ResolveString(-296950659), StringResolver.ResolveString(-296950691)));
		this.AddRoute(ATSDevices.SC106, new MessageCommand(2, (MessageKind)3, StringResolver.ResolveString(-296950701), StringResolver.ResolveString(-296950691)));
		this.AddRoute(ATSDevices.SC106, new MessageCommand(3, (MessageKind)3, StringResolver.ResolveString(-296949839), StringResolver.ResolveString(-296949867)));
		this.AddRoute(ATSDevices.DVUS, new MessageCommand(1, MessageKind.Test, StringResolver.ResolveString(-296949784), StringResolver.ResolveString(-296949816), true));
		this.AddRoute(ATSDevices.DVUS, new MessageCommand(2, MessageKind.Test, StringResolver.ResolveString(-296949795), StringResolver.ResolveString(-296949816), true));
		this.AddRoute(ATSDevices.DVUC, new MessageCommand(6, (MessageKind)5, StringResolver.ResolveString(-296949957), StringResolver.ResolveString(-296949867)));
		this.AddRoute(ATSDevices.DVUC, new MessageCommand(5, (MessageKind)5, StringResolver.ResolveString(-296949990), StringResolver.ResolveString(-296949867)));
		this.AddRoute(ATSDevices.DVUC, new MessageCommand(1, (MessageKind)5, StringResolver.ResolveString(-296949839), StringResolver.ResolveString(-296949867)));
		this.AddRoute(ATSDevices.DVUC, new MessageCommand(2, (MessageKind)5, StringResolver.ResolveString(-296949892), StringResolver.ResolveString(-296949867)));
		this.AddRoute(ATSDevices.DVUC, new MessageCommand(3, (MessageKind)5, StringResolver.ResolveString(-296949923), StringResolver.ResolveString(-296949867)));
		this.AddRoute(ATSDevices.DVUC, new MessageCommand(4, (MessageKind)5, StringResolver.ResolveString(-296950111), StringResolver.ResolveString(-296949867)));
		this.AddRoute(ATSDevices.DVUP, new MessageCommand(1, MessageKind.Return, StringResolver.ResolveString(-296950141), StringResolver.ResolveString(-296950048)));
		this.AddRoute(ATSDevices.DVUP, new MessageCommand(2, MessageKind.Return, StringResolver.ResolveString(-296950025), StringResolver.ResolveString(-296950048)));
	}
	/// <summary>
	/// A kind of 0 does nothing. A device or command without a route is refused through onError, as is any
	/// failure, so the caller's user is told.
	/// </summary>
	public static void Dispatch(ATSDevices device, int kind, int[] ids, IPanelConnection connection, Action<int, string> onProgress, Action<Exception> onError, object[] args) {
		// Carries the requested kind into the predicate passed to List.Find.
		RouteFilter filter = new RouteFilter();
		filter.Kind = kind;
		try {
			if (filter.Kind == 0) {
				return;
			}
			List<MessageCommand> commands;
			// Find returns null when nothing matches, so an unknown device and an unmatched kind
			// both reach the same check below.
			MessageCommand command = new MessageRouter().Routes.TryGetValue(device, out commands) ? commands.Find(new Predicate<MessageCommand>(filter.Matches)) : null;
			if (command == null) {
				// The message joins device and kind with a slash, for example the device name
				// followed by /3.
				onError(new NotSupportedException(device + "/" + kind));
				return;
			}
			// An exception from one command goes straight to the catch, so the ids after it are
			// not run.
			foreach (int id in ids) {
				command.Execute(connection, id, onProgress, onError, args);
			}
		} catch (Exception ex) {
			onError(ex);
		}
	}
	private sealed partial class RouteFilter {
		public int Kind;
		public RouteFilter() {
		}
	}
}

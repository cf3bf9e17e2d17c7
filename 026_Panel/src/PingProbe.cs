/*
 * Checks whether a panel address answers by sending one message that carries the address. Any
 * exception counts as no answer and is written to the failure log when logging is on.
 */
using System;
using Ace;
using Classic.Panel.Connection;
using Classic.Utilities;
using UdPluginApi.Utilities;

internal sealed class PingProbe {
	private readonly IUdFailureLog failureLog;
	private readonly ClassicConnection connection;
	internal PingProbe(IUdFailureLog failureLog, IPanelConnection connection) {
		this.failureLog = failureLog;
		// The cast throws InvalidCastException if the connection is not a ClassicConnection.
		this.connection = (ClassicConnection)connection;
	}
	public static bool TryPing(IUdFailureLog failureLog, IPanelConnection connection, int address) {
		PingProbe probe = new PingProbe(failureLog, connection);
		return probe.PingAddress(address);
	}
	public bool PingAddress(int address) {
		try {
			IMessage message = connection.CreateMessage(StringResolver.ResolveString(-296951350));
			message.SetProperty(StringResolver.ResolveString(-296951513), 0, address);
			// The reply is not inspected; success means only that no exception was thrown.
			connection.ExecuteMessage(message);
			return true;
		} catch (Exception exception) {
			if (failureLog.LogOn) {
				failureLog.Write(string.Format(StringResolver.ResolveString(-296951498), address, exception));
			}
			return false;
		}
	}
}

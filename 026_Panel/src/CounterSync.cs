/*
 * Diagnostic test that stores the state of panel entries for one run. ExecuteOnCommand runs a
 * single statement with the run id. ExecuteForConnection pages through entries 1 to 256 in windows
 * of at most 32, writes one row for each entry whose state is not zero, and stops when the reply
 * id is not the expected one or the next start is past 256.
 */
using System;
using System.Data;
using Ace;
using Classic.Panel.Connection;
using Classic.Panel.Diagnostics;
using Classic.Utilities;

internal sealed class CounterSync : DiagnosticTestBase {
	public CounterSync(DiagnosticsEngine engine) : base(engine, StringResolver.ResolveString(-296952652), StringResolver.ResolveString(-296952691)) {
	}
	internal override void ExecuteOnCommand(IDbCommand command, int runId) {
		command.Parameters.Clear();
		command.CommandText = StringResolver.ResolveString(-296952685);
		command.AddParameter(StringResolver.ResolveString(-296954222), DbType.Int32).Value = runId;
		command.ExecuteNonQuery();
	}
	internal override void ExecuteForConnection(ClassicConnection connection, IDbCommand command, int runId) {
		IMessage request = connection.CreateMessage(StringResolver.ResolveString(-296945498));
		request.SetProperty(StringResolver.ResolveString(-296948008), 0, 1);
		request.SetProperty(StringResolver.ResolveString(-296948181), 0, GetRangeEnd(1));
		while (true) {
			IMessage response = connection.ExecuteMessage(request);
			// An ordinal comparison, so a reply id that differs only in case also ends the loop.
			if (!StringComparer.Ordinal.Equals(response.Info.Id, StringResolver.ResolveString(-296945530))) {
				break;
			}
			for (int i = 1; i <= response.Count; i++) {
				WriteCounter(command, runId, response, i);
			}
			// Example: a reply starting at 1 with 32 entries gives next 33, so the next window is
			// 33 to 64.
			int next = GetNextStart(response);
			if (next > 256) {
				break;
			}
			request.SetProperty(StringResolver.ResolveString(-296948008), 0, next);
			request.SetProperty(StringResolver.ResolveString(-296948181), 0, GetRangeEnd(next));
		}
	}
	/// <summary>
	/// Example: start 1 gives 32; start 241 gives min(272, 256), which is 256.
	/// </summary>
	private static int GetRangeEnd(int start) {
		return Math.Min(start + 32 - 1, 256);
	}
	private static int GetNextStart(IMessage response) {
		return response.Count + (int)response.GetProperty(StringResolver.ResolveString(-296950423), 0, typeof(int));
	}
	/// <summary>
	/// Checks four flags in this order and returns 2, 3, 4 or 5 for the first that is true; 0 means
	/// none is set.
	/// </summary>
	private static int GetState(IMessage response, int index) {
		if ((bool)response.GetProperty(StringResolver.ResolveString(-296945624), index, typeof(bool))) {
			return 2;
		}
		if ((bool)response.GetProperty(StringResolver.ResolveString(-296944606), index, typeof(bool))) {
			return 3;
		}
		if ((bool)response.GetProperty(StringResolver.ResolveString(-296945540), index, typeof(bool))) {
			return 4;
		}
		if ((bool)response.GetProperty(StringResolver.ResolveString(-296945657), index, typeof(bool))) {
			return 5;
		}
		return 0;
	}
	private static void WriteCounter(IDbCommand command, int runId, IMessage response, int index) {
		int state = GetState(response, index);
		if (state == 0) {
			// A state of 0 writes no row.
			return;
		}
		// Index is 1-based within the reply, so index 1 maps to the reply's start value; a start
		// of 33 with index 5 gives number 37.
		int number = index - 1 + (int)response.GetProperty(StringResolver.ResolveString(-296950423), 0, typeof(int));
		command.Parameters.Clear();
		command.CommandText = StringResolver.ResolveString(-296952796);
		command.AddParameter(StringResolver.ResolveString(-296954222), DbType.Int32).Value = runId;
		command.AddParameter(StringResolver.ResolveString(-296955460), DbType.Int32).Value = number;
		command.AddParameter(StringResolver.ResolveString(-296952670), DbType.Int32).Value = state;
		command.ExecuteNonQuery();
	}
}

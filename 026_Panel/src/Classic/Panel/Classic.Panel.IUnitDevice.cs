/*
 * Contract for one transferable panel unit: run a named action, optionally limited by an
 * IntegerIterator, or upload or download, each given a database command, the panel connection,
 * value dictionaries, a progress indicator and a text-lookup function. A field/text/enum value
 * kind and a progress-callback delegate sit alongside it.
 */
using Classic.Panel.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using UdPluginApi.Utilities;
using ZalvaRel;

namespace Classic.Panel
{
	public interface IUnitDevice
	{
		void Execute(IDbCommand command, ClassicConnection atsConnection, Dictionary<string, object> data, string action, Dictionary<string, object> customBufferData, IUdProgressIndicator progress, Func<string, string> getText, IntegerIterator items);

		void Execute(IDbCommand command, ClassicConnection atsConnection, Dictionary<string, object> data, string action, Dictionary<string, object> customBufferData, IUdProgressIndicator progress, Func<string, string> getText);

		void Upload(IDbCommand command, ClassicConnection atsConnection, Dictionary<string, object> data, Dictionary<string, object> customBufferData, IUdProgressIndicator progress, Func<string, string> getText);

		void Download(IDbCommand command, ClassicConnection atsConnection, Dictionary<string, object> data, Dictionary<string, object> customBufferData, IUdProgressIndicator progress, Func<string, string> getText);
	}
}

internal enum ValueKind
{
	Field,
	Text,
	Enum
}

/// <summary>
/// The results dictionary is passed by ref, so the callee may replace the caller's dictionary as
/// well as fill it.
/// </summary>
internal delegate void ProgressCallback(ref Dictionary<string, bool> results, Action<int, string> progress, Action<Exception> error);

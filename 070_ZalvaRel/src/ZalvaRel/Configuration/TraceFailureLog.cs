using System.Diagnostics;
using UdPluginApi.Utilities;

namespace ZalvaRel.Configuration
{
	/// <summary>
	/// The failure log of editors the property grid creates by type, without a container: failures
	/// go to the trace.
	/// </summary>
	internal sealed class TraceFailureLog : IUdFailureLog
	{
		internal static readonly TraceFailureLog Instance = new TraceFailureLog();

		public bool LogOn => true;

		public void Write(string message)
		{
			Trace.WriteLine(message);
		}
	}
}

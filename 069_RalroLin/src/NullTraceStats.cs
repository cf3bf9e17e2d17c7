/*
 * Trace statistics that record nothing: CreateGroup returns the same instance, and Enter returns a
 * default struct whose Leave and Dispose do nothing.
 */
using UdPluginApi.Utilities.Dbg;

internal sealed partial class NullTraceStats : ITraceStats {
	ITraceStats ITraceStats.CreateGroup(string name)
	{
		return this;
	}

	ITraceStatCounter ITraceStats.Enter(string name, int id)
	{
		return default(NullCounter);
	}

	private struct NullCounter : ITraceStatCounter
	{
		public void Leave()
		{
		}

		public void Dispose()
		{
		}
	}
}

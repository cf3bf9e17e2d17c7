using UdPluginApi.Utilities.Dbg;

/// <summary>
/// Trace statistics are not collected: every group counts nothing.
/// </summary>
internal sealed class TraceFactory : ITraceFactory
{
	private TraceFactory()
	{
	}

	ITraceStats ITraceFactory.CreateStat(string name)
	{
		return new NullTraceStats();
	}
}

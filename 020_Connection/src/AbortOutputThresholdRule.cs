using System;
using Ace;
using ZalvaRel.Configuration;

internal struct AbortOutputThresholdRule : IMessageFilter
{
	bool IMessageFilter.IsMatch(ILoaderContext context, IMessage message)
	{
		if (!message.Info.Id.Equals("MC_ABORT_OUTPUT", StringComparison.InvariantCulture))
		{
			return false;
		}

		int signalIndex = int.Parse(context.TryLoadIntegerValue("cdc4panel.index.set1"));
		return (int)message.GetProperty("RXI_SIGNAL_INDEX", 0, typeof(int)) > signalIndex;
	}
}

// The diagnostics control ControlResolver names (IDiagnostics), written from the interface and the
// two report passes it runs (DiscoveryTask): the devices report reads every gang input and output
// (ChannelStatusWriter), the data report the panel's common parameters (DiagnosticsReportWriter).
using System;
using System.Xml;
using ZENBEZA.Utilities;

internal sealed class DiagnosticsHandlers : IDiagnostics
{
	private readonly PanelDeviceCache cache;

	private DiagnosticsHandlers(PanelDeviceCache cache)
	{
		this.cache = cache;
	}

	/// <summary>
	/// Starts the report's pass; disposing the returned pass ends it.
	/// </summary>
	IDisposable IDiagnostics.StartDiagnostics(DiagnosticsReportType type, XmlWriter report, Action<int> progress, Action<int> completed)
	{
		DiscoveryTask task;
		switch (type)
		{
			case DiagnosticsReportType.Devices:
				task = new ChannelStatusWriter(cache, report);
				break;
			case DiagnosticsReportType.Data:
				task = new DiagnosticsReportWriter(cache, report);
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(type));
		}
		if (progress != null)
		{
			task.AddProgressListener(progress);
		}
		if (completed != null)
		{
			task.AddCompletedListener(completed);
		}
		task.Start();
		return task;
	}

	void IDisposable.Dispose()
	{
	}

	internal static IDiagnostics Create(PanelDeviceCache cache, int[] indexes)
	{
		return new DiagnosticsHandlers(cache);
	}
}

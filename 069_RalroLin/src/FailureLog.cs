using RalroLin.Api;
using UdPluginApi.Utilities;

/// <summary>
/// Writes failures to the session log of the database, where FailureLogReader reads them.
/// </summary>
internal sealed class FailureLog : IUdFailureLog
{
	private readonly IDatabaseProviderInitializer initializer;

	private readonly IAppType appType;

	private FailureLog(IDatabaseProviderInitializer initializer, IAppType appType)
	{
		this.initializer = initializer;
		this.appType = appType;
	}

	/// <summary>
	/// Logging is on once the database is open.
	/// </summary>
	bool IUdFailureLog.LogOn => initializer.TryGetDatabaseProvider(out _);

	void IUdFailureLog.Write(string message)
	{
		initializer.GetProvider().WriteToLog(message, (byte)appType.Type);
	}
}

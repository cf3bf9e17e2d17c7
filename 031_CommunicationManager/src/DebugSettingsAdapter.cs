/*
 * Exposes the Debug section of the service settings through IDebugSettings. When that section is
 * null, every flag reads false and the log folder reads null, so callers need no null check of
 * their own.
 */
using ZalvaRel.Settings;

internal sealed class DebugSettingsAdapter : IDebugSettings
{
	private readonly ServiceSettings settings;

	internal DebugSettingsAdapter(ServiceSettings serviceSettings)
	{
		settings = serviceSettings;
	}

	bool IDebugSettings.CleanupLogOnRestart()
	{
		return settings.Debug?.CleanupLogOnServiceRestart ?? false;
	}

	string IDebugSettings.LogFolder()
	{
		return settings.Debug?.FilePath;
	}

	bool IDebugSettings.LogCallbacks()
	{
		return settings.Debug?.LogCallbacks ?? false;
	}

	bool IDebugSettings.LogExceptions()
	{
		return settings.Debug?.LogExceptions ?? false;
	}

	bool IDebugSettings.IsLoggingEnabled()
	{
		return settings.Debug?.Logging ?? false;
	}

	bool IDebugSettings.LogRequests()
	{
		return settings.Debug?.LogRequests ?? false;
	}
}

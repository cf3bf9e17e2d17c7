using ZalvaRel.Settings;

/// <summary>
/// Each value is false, or null for the path, whenever the Debug section is missing.
/// </summary>
internal sealed class DebugSettingsAdapter : IDebugSettings
{
	private readonly ServiceSettings settings;

	internal DebugSettingsAdapter(ServiceSettings serviceSettings)
	{
		settings = serviceSettings;
	}

	bool IDebugSettings.IsConnected()
	{
		return settings.Debug?.CleanupLogOnServiceRestart ?? false;
	}

	string IDebugSettings.Label()
	{
		return settings.Debug?.FilePath;
	}

	bool IDebugSettings.IsLocked()
	{
		return settings.Debug?.LogCallbacks ?? false;
	}

	bool IDebugSettings.IsVisible()
	{
		return settings.Debug?.LogExceptions ?? false;
	}

	bool IDebugSettings.__n48bade1a1f38a43a87dcb0ef()
	{
		return settings.Debug?.Logging ?? false;
	}

	bool IDebugSettings.IsReady()
	{
		return settings.Debug?.LogRequests ?? false;
	}
}

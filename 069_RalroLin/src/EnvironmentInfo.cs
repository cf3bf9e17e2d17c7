/*
 * Answers questions about the running application from the app type and, when one is available,
 * the database provider. The standalone and multiuser checks prefer the provider's
 * DownloaderTypeDB and fall back to ordinal comparisons of appType.Value with lookup strings when
 * TryGetDatabaseProvider fails. The settings location uses only appType.Value.
 */
using System;
using System.IO;
using DatabaseProvider;
using RalroLin.Api;
using SessionType = RalroLin.Api.SessionType;
using UdPluginApi.Framework;

internal sealed class EnvironmentInfo : IUdEnvironmentInfo {
	private readonly IDatabaseProviderInitializer databaseInitializer;

	private readonly IAppType appType;

	private EnvironmentInfo(IDatabaseProviderInitializer databaseInitializer, IAppType appType)
	{
		this.databaseInitializer = databaseInitializer;
		this.appType = appType;
	}

	public bool IsService => appType.Type == SessionType.Service;

	public bool IsClient => appType.Type == SessionType.Client;

	public bool IsScheduler => appType.Type == SessionType.Scheduler;

	bool IUdEnvironmentInfo.IsStandalone {
		get {
			if (!databaseInitializer.TryGetDatabaseProvider(out var downloader)) {
				// Without a provider, only an exact ordinal match on this one lookup string counts
				// as standalone.
				return StringComparer.Ordinal.Equals(appType.Value, StringLookup.Get(-1350920347));
			}
			return downloader.DownloaderTypeDB == DownloaderTypeDB.Standalone;
		}
	}

	bool IUdEnvironmentInfo.IsMultiuser {
		get {
			if (!databaseInitializer.TryGetDatabaseProvider(out var downloader)) {
				return StringComparer.Ordinal.Equals(appType.Value, StringLookup.Get(-1350910019)) || StringComparer.Ordinal.Equals(appType.Value, StringLookup.Get(-1350909964));
			}
			return downloader.DownloaderTypeDB == DownloaderTypeDB.Multiuser;
		}
	}

	string IUdEnvironmentInfo.SettingsLocation => GetSettingsLocation();

	DateTime IUdEnvironmentInfo.GetCurrentTime()
	{
		// The time comes from the database provider, not from the local clock.
		return databaseInitializer.GetProvider().GetDBCurrentDateTime();
	}

	private string GetSettingsLocation()
	{
		string id = appType.Value;
		// A value matching the standalone string, or matching neither multiuser string, gets the
		// standalone folder. Only the two multiuser strings get the multiuser folder, so an
		// unknown value falls to standalone.
		if (id == StringLookup.Get(-1350920347) || !(id == StringLookup.Get(-1350910019)) && !(id == StringLookup.Get(-1350909964))) {
			return GetSettingsDirectory(DownloaderTypeDB.Standalone);
		}
		return GetSettingsDirectory(DownloaderTypeDB.Multiuser);
	}

	private static string GetSettingsDirectory(DownloaderTypeDB downloaderType)
	{
		Environment.SpecialFolder specialFolder;
		string folderName;
		string parentFolder;
		switch (downloaderType) {
		case DownloaderTypeDB.Standalone:
			specialFolder = Environment.SpecialFolder.LocalApplicationData;
			folderName = StringLookup.Get(-1350917092);
			parentFolder = StringLookup.Get(-1350916924);
			break;
		case DownloaderTypeDB.Multiuser:
			specialFolder = Environment.SpecialFolder.ApplicationData;
			folderName = StringLookup.Get(-1350916886);
			parentFolder = StringLookup.Get(-1350916924);
			break;
		default:
			specialFolder = Environment.SpecialFolder.Personal;
			folderName = StringLookup.Get(-1350917106);
			parentFolder = StringLookup.Get(-1350916924);
			break;
		}
		// The path is the special folder, then the shared parent folder name, then the folder name
		// for the type.
		string directory = Path.Combine(Path.Combine(Environment.GetFolderPath(specialFolder), parentFolder), folderName);
		// CreateDirectory does nothing for an existing folder, and any failure here is ignored
		// while the path is still returned, so callers can't assume the folder exists.
		try {
			Directory.CreateDirectory(directory);
		}
		catch (Exception) {
		}
		return directory;
	}
}

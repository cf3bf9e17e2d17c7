/*
 * Builds a timestamped file path under a fixed three-level folder inside the user's Personal
 * folder, or inside LocalApplicationData when Personal is empty; no directory is created here.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal static partial class DatedFileLocator
{
	internal static string CreateTempFilePath(string file)
	{
		string folder = GetAppDataFolder();
		// Returns null instead of a path when neither special folder is available.
		if (string.IsNullOrWhiteSpace(folder))
		{
			return null;
		}
		// The stamp is taken from UTC time.
		string timestamp = DateTime.UtcNow.ToString(StringLookup.yq(-1350915296));
		string path = file + StringLookup.yq(-1350920025) + timestamp + StringLookup.yq(-1350915262);
		return Path.Combine(folder, path);
	}

	private static string GetAppDataFolder()
	{
		string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		if (folderPath == null || folderPath.Length == 0)
		{
			folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		}
		if (folderPath == null || folderPath.Length == 0)
		{
			return null;
		}
		return Path.Combine(folderPath, StringLookup.yq(-1350915207), StringLookup.yq(-1350915224), StringLookup.yq(-1350915428));
	}
}

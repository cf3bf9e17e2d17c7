/*
 * Connects the native panel file format to the host's import interface. It advertises one format,
 * probes a stream for that format, and hands the import or load of a stream to a new PanelManager
 * bound to the caller's context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Classic.PanelManager;
using Classic.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;

internal sealed class ImportManager : IUdImportManager
{
	private readonly IUdFailureLog logs;

	private readonly Func<IUdScrambler> scramblerGetter;

	internal ImportManager(IUdFailureLog logs, Func<IUdScrambler> scramblerGetter)
	{
		this.logs = logs;
		this.scramblerGetter = scramblerGetter;
	}

	IEnumerable<IUdManagerFormatInfo> IUdImportManager.GetImportFileFilters()
	{
		yield return new NativeManagerInfo();
		yield break;
	}

	IUdManagerFormatInfo IUdImportManager.Probe(Stream stream)
	{
		// The scrambler getter runs on every probe, and a failed probe yields null, meaning no
		// format matched.
		if (!PanelManager.ProbeNativeFile(this.logs, this.scramblerGetter.Invoke(), stream))
		{
			return null;
		}
		return new NativeManagerInfo();
	}

	bool IUdImportManager.Import(IUdContext context, Stream stream)
	{
		return new PanelManager(context).ImportDevice(stream);
	}

	bool IUdImportManager.Load(IUdContext context, Stream stream, Stream managerLogoStream)
	{
		return new PanelManager(context).LoadDevice(stream, managerLogoStream);
	}
}

/*
 * Bridges the plugin import interface to PanelManager for one native file format. Import and Load
 * each build a fresh PanelManager on the given context and return its result.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;

using SYTELOR.PanelManager;

internal sealed class ImportManager
			: IUdImportManager
{
	private readonly IUdFailureLog failureLog;
	private readonly Func<IUdScrambler> scramblerFactory;

	internal ImportManager(IUdFailureLog failureLog, Func<IUdScrambler> scramblerFactory)
	{
		this.failureLog = failureLog;
		this.scramblerFactory = scramblerFactory;
	}

	IEnumerable<IUdManagerFormatInfo> IUdImportManager.GetImportFileFilters()
	{
		yield return new NativeManagerInfo();
	}

	IUdManagerFormatInfo IUdImportManager.Probe(Stream stream)
	{
		// Takes a new scrambler from the factory on every probe; a stream that is not recognized
		// yields null instead of format info.
		return PanelManager.ProbeNativeFile(failureLog, scramblerFactory(), stream) ? new NativeManagerInfo() : (IUdManagerFormatInfo)null;
	}

	bool IUdImportManager.Import(IUdContext context, Stream stream)
	{
		return new PanelManager(context).ImportDevice(stream);
	}

	bool IUdImportManager.Load(IUdContext context, Stream input, Stream output)
	{
		return new PanelManager(context).LoadDevice(input, output);
	}
}

/*
 * Offers two export formats, both handled by PanelManager. The native format exports the panel
 * template without configuration; the ManagerFormatInfo format exports it with configuration.
 * Backups are offered and written only in the native format, using a scrambler created by the
 * injected factory on each call. Any other format GUID throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

internal sealed class ExportManager : IUdExportManager
{
	private readonly Func<IUdScrambler> externalScrambler;

	internal ExportManager(Func<IUdScrambler> externalScrambler)
	{
		this.externalScrambler = externalScrambler;
	}

	IEnumerable<IUdManagerFormatInfo> IUdExportManager.GetExportFileFilters()
	{
		yield return new NativeManagerInfo();
		// Export matches against this same default value's FormatIdentifier, so the two places
		// must stay in step.
		yield return default(ManagerFormatInfo);
	}

	IEnumerable<IUdManagerFormatInfo> IUdExportManager.GetExportBackupFileFilters()
	{
		yield return new NativeManagerInfo();
	}

	void IUdExportManager.Export(IUdContext context, Stream fsDevice, Stream fsOutput, Guid formatGuid)
	{
		if (NativeManagerInfo.FileFilterIdentifier == formatGuid) {
			// Both branches resolve the template manager from the context. They differ only in the
			// options flag passed to ExportDevice.
			var userTemplateManager = context.Resolve<UdDeviceTemplateManager>();
			var manager = new ZENBEZA.PanelManager.PanelManager(context);
			manager.ExportDevice(userTemplateManager, fsOutput, UdDeviceTemplateOptions.ExportPanelWithRfiWithoutConfig);
		}
		else if (((IUdManagerFormatInfo)default(ManagerFormatInfo)).FormatIdentifier == formatGuid) {
			var userTemplateManager = context.Resolve<UdDeviceTemplateManager>();
			var manager = new ZENBEZA.PanelManager.PanelManager(context);
			manager.ExportDevice(userTemplateManager, fsOutput, UdDeviceTemplateOptions.ExportPanelWithRfiWithConfig);
		}
		else {
			throw new NotImplementedException();
		}
	}

	void IUdExportManager.ExportBackup(Stream fsDevice, Stream fsOutput, Guid formatGuid)
	{
		if (NativeManagerInfo.FileFilterIdentifier == formatGuid) {
			ZENBEZA.PanelManager.PanelManager.ExportBackup(externalScrambler(), fsDevice, fsOutput);
		}
		else {
			throw new NotImplementedException();
		}
	}
}

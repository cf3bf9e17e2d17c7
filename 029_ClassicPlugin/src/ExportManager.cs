internal sealed partial class ExportManager : UdPluginApi.Plugin.IUdExportManager
{
    /// <summary>
    /// Invoked once per ExportBackup call, and the scrambler it returns goes straight to
    /// PanelManager.ExportBackup.
    /// </summary>
    private readonly System.Func<UdPluginApi.Utilities.IUdScrambler> scramblerFactory;

    internal ExportManager(System.Func<UdPluginApi.Utilities.IUdScrambler> scramblerFactory)
    {
        this.scramblerFactory = scramblerFactory;
    }

    /// <summary>
    /// Regular exports advertise FormatInfo and backups advertise DefaultFormatInfo; Export below
    /// accepts four format ids and ExportBackup accepts one.
    /// </summary>
    System.Collections.Generic.IEnumerable<UdPluginApi.Data.IUdManagerFormatInfo> UdPluginApi.Plugin.IUdExportManager.GetExportFileFilters()
    {
        return FormatInfo;
    }

    System.Collections.Generic.IEnumerable<UdPluginApi.Data.IUdManagerFormatInfo> UdPluginApi.Plugin.IUdExportManager.GetExportBackupFileFilters()
    {
        return DefaultFormatInfo;
    }

    /// <summary>
    /// Compares formatId with four format identifiers in order. The first match runs and returns,
    /// and an id that matches none throws NotSupportedException.
    /// </summary>
    void UdPluginApi.Plugin.IUdExportManager.Export(UdPluginApi.Framework.IUdContext context, System.IO.Stream input, System.IO.Stream output, System.Guid formatId)
    {
        // This is the same native GUID that NativeManagerInfo is built from; the whole device is
        // exported with no template options.
        if (new System.Guid(StringLookup.kt(2076192041)) == formatId)
        {
            new Classic.PanelManager.PanelManager(context).ExportDevice(output, ZalvaRel.Templates.UdDeviceTemplateOptions.None);
            return;
        }
        // The two C4B branches differ only in the last argument, 1 here and 2 for
        // C4BFileFormat2015, and both resolve IUdAppDeviceDataHelper from the context.
        if (((UdPluginApi.Data.IUdManagerFormatInfo)new ZalvaRel.Export.C4BFileFormat()).FormatIdentifier == formatId)
        {
            new Classic.PanelManager.PanelManager(context).ExportC4B(ZalvaRel.IoC.ServiceProviderExtensions.Resolve<ZalvaRel.Export.IUdAppDeviceDataHelper>(context), input, output, 1);
            return;
        }
        if (((UdPluginApi.Data.IUdManagerFormatInfo)new ClassicPlugin.C4BFileFormat2015()).FormatIdentifier == formatId)
        {
            new Classic.PanelManager.PanelManager(context).ExportC4B(ZalvaRel.IoC.ServiceProviderExtensions.Resolve<ZalvaRel.Export.IUdAppDeviceDataHelper>(context), input, output, 2);
            return;
        }
        if (((UdPluginApi.Data.IUdManagerFormatInfo)new ManagerFormatInfo()).FormatIdentifier == formatId)
        {
            // Same device export as the native format, but with the DisableExportSensitiveData template option instead
            // of None.
            new Classic.PanelManager.PanelManager(context).ExportDevice(output, ZalvaRel.Templates.UdDeviceTemplateOptions.DisableExportSensitiveData);
            return;
        }
        throw new System.NotSupportedException();
    }

    void UdPluginApi.Plugin.IUdExportManager.ExportBackup(System.IO.Stream input, System.IO.Stream output, System.Guid formatId)
    {
        // Backups accept only the native format id; both streams are handed to the static
        // PanelManager.ExportBackup along with a scrambler from the factory.
        if (new System.Guid(StringLookup.kt(2076192041)) == formatId)
        {
            Classic.PanelManager.PanelManager.ExportBackup(scramblerFactory.Invoke(), input, output);
            return;
        }
        throw new System.NotSupportedException();
    }
}

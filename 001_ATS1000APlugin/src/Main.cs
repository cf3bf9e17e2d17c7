/*
 * Implements the plug-in's export, scheduler and GUI interfaces for the host. PluginExportManager
 * lists the export format descriptors. On export it compares the requested Guid with each
 * descriptor's identifier to pick a PanelManager export call. SchedulerInfo translates command
 * names to integer identifiers and back, and turns command data or XML into connection parameters.
 * GuiProvider creates and disposes the feature view of a PanelDevicePlugin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ATS1000APlugin;
using IXRIREL.PanelManager;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Export;
using ZalvaRel.Templates;
using Guid = System.Guid;

internal sealed class PluginExportManager : IUdExportManager
{
    readonly Func<IUdScrambler> _getUdScrambler;

    internal PluginExportManager(Func<IUdScrambler> getUdScrambler) => this._getUdScrambler = getUdScrambler;

    /// <summary>
    /// Lazy sequence that yields five new descriptors on each enumeration. Export recognises each
    /// of their Guids, and its first branch parses the same resource key that NativeManagerInfo
    /// passes to its base.
    /// </summary>
    IEnumerable<IUdManagerFormatInfo> IUdExportManager.GetExportFileFilters()
    {
        yield return new NativeManagerInfo();
        yield return new C4BFileFormat();
        yield return new C4BFileFormatObsolete2();
        yield return new C4BFileFormatObsolete1();
        yield return new DefaultExportFormat();
    }

    IEnumerable<IUdManagerFormatInfo> IUdExportManager.GetExportBackupFileFilters()
    {
        yield return new NativeManagerInfo();
    }

    /// <summary>
    /// Branches are tried in order, each building a fresh descriptor and casting it, because
    /// FormatIdentifier is implemented explicitly. The C4B descriptors pass 3, 2 and 1 to ExportC4B
    /// and are the only branches that read c4BStream. The device exports differ only in the
    /// UdDeviceTemplateOptions value. An unmatched Guid throws NotImplementedException.
    /// </summary>
    void IUdExportManager.Export(IUdContext context, Stream c4BStream, Stream outStream, Guid format)
    {
        if (new Guid(ResourceKeys.rb(1258786912)) == format)
        {
            new PanelManager(context).ExportDevice(
                outStream,
                UdDeviceTemplateOptions.InfoFromDevice);
        }
        else if (((IUdManagerFormatInfo)new C4BFileFormat()).FormatIdentifier == format)
        {
            new PanelManager(context).ExportC4B(
                c4BStream,
                outStream,
                3);
        }
        else if (((IUdManagerFormatInfo)new C4BFileFormatObsolete2()).FormatIdentifier == format)
        {
            new PanelManager(context).ExportC4B(
                c4BStream,
                outStream,
                2);
        }
        else if (((IUdManagerFormatInfo)new C4BFileFormatObsolete1()).FormatIdentifier == format)
        {
            new PanelManager(context).ExportC4B(
                c4BStream,
                outStream,
                1);
        }
        else if (((IUdManagerFormatInfo)new DefaultExportFormat()).FormatIdentifier == format)
        {
            new PanelManager(context).ExportDevice(
                outStream,
                UdDeviceTemplateOptions.FromModel);
        }
        else
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Accepts only the native Guid. The scrambler is taken from the injected factory here, once
    /// per call, and handed with both streams to the static PanelManager.ExportBackup.
    /// </summary>
    void IUdExportManager.ExportBackup(Stream backupInStream, Stream backupOutStream, Guid format)
    {
        if (new Guid(ResourceKeys.rb(1258786912)) == format)
        {
            PanelManager.ExportBackup(
                this._getUdScrambler(),
                backupInStream,
                backupOutStream);
        }
        else
        {
            throw new NotImplementedException();
        }
    }
}

internal sealed class NativeManagerInfo : UdNativeManagerInfo
{
    internal NativeManagerInfo()
        : base(new Guid(ResourceKeys.rb(1258786912)), ResourceKeys.rb(1258791215))
    {
    }
}

/// <summary>
/// Stateless struct whose members are explicit interface implementations, so it is usable only as
/// IUdManagerFormatInfo. Filter reads the resource key that NativeManagerInfo passes as its second
/// base argument; the identifier uses another key.
/// </summary>
internal struct DefaultExportFormat : IUdManagerFormatInfo
{
    string IUdManagerFormatInfo.Description => ResourceStrings.GetResourceText46();

    bool IUdManagerFormatInfo.Native => true;

    string IUdManagerFormatInfo.Filter => ResourceKeys.rb(1258791215);

    Guid IUdManagerFormatInfo.FormatIdentifier => new Guid(ResourceKeys.rb(1258791195));
}

internal sealed class SchedulerInfo : IUdSchedulerInfo
{
    int IUdSchedulerInfo.GetCommandIdentifier(string commandName)
    {
        // ToLower throws on a null commandName. The lowercased name must equal a resource string
        // exactly to match, and anything unmatched yields 0.
        var key = commandName.ToLower();

        if (key == ResourceKeys.rb(1258786893))
            return 4;
        if (key == ResourceKeys.rb(1258786873))
            return 3;
        if (key == ResourceKeys.rb(1258786854))
            return 5;
        if (key == ResourceKeys.rb(1258786860))
            return 6;
        if (key == ResourceKeys.rb(1258786819))
            return 14;
        if (key == ResourceKeys.rb(1258787057))
            return 7;
        if (key == ResourceKeys.rb(1258787043))
            return 16;
        if (key == ResourceKeys.rb(1258787049))
            return 17;
        if (key == ResourceKeys.rb(1258787038))
            return 18;
        if (key == ResourceKeys.rb(1258787017))
            return 19;
        if (key == ResourceKeys.rb(1258787006))
            return 20;

        return 0;
    }

    string IUdSchedulerInfo.GetCommandName(int commandIdentifier)
    {
        // Inverse of GetCommandIdentifier over the same eleven identifiers. Any other value,
        // including 0, falls back to its decimal text, so 42 gives "42".
        switch (commandIdentifier)
        {
            case 4:
                return ResourceKeys.rb(1258786893);
            case 3:
                return ResourceKeys.rb(1258786873);
            case 5:
                return ResourceKeys.rb(1258786854);
            case 6:
                return ResourceKeys.rb(1258786860);
            case 14:
                return ResourceKeys.rb(1258786819);
            case 7:
                return ResourceKeys.rb(1258787057);
            case 16:
                return ResourceKeys.rb(1258787043);
            case 17:
                return ResourceKeys.rb(1258787049);
            case 18:
                return ResourceKeys.rb(1258787038);
            case 19:
                return ResourceKeys.rb(1258787017);
            case 20:
                return ResourceKeys.rb(1258787006);
            default:
                return commandIdentifier.ToString();
        }
    }

    IUdConfigurationParameters IUdSchedulerInfo.GetConnectionParameters(XmlNode commandNode)
    {
        // Starts from parameters built on an empty string. Each child node whose name matches one
        // of four resource keys, ignoring case, passes its inner text to the matching
        // ConnectionLine method; other children are skipped.
        var configurationParameters = new ConfigurationParameters(string.Empty);

        foreach (XmlNode node in commandNode.ChildNodes)
        {
            if (node.Name.Equals(ResourceKeys.rb(1258786962), StringComparison.InvariantCultureIgnoreCase))
            {
                configurationParameters.ConnectionLine1(node.InnerText);
            }
            else if (node.Name.Equals(ResourceKeys.rb(1258786968), StringComparison.InvariantCultureIgnoreCase))
            {
                configurationParameters.ConnectionLine2(node.InnerText);
            }
            else if (node.Name.Equals(ResourceKeys.rb(1258786952), StringComparison.InvariantCultureIgnoreCase))
            {
                configurationParameters.ConnectionLine3(node.InnerText);
            }
            else if (node.Name.Equals(ResourceKeys.rb(1258787192), StringComparison.InvariantCultureIgnoreCase))
            {
                configurationParameters.ConnectionLine4(node.InnerText);
            }
        }


        return configurationParameters;
    }

    Dictionary<string, string> IUdSchedulerInfo.GetConnectionParameters(string commandData)
    {
        var parameters = new Dictionary<string, string>();

        var configurationParameters = new ConfigurationParameters(commandData);

        parameters.Add(ResourceKeys.rb(1258787178), configurationParameters.ConnectionLine2());
        parameters.Add(ResourceKeys.rb(1258787162), configurationParameters.ConnectionLine3());
        parameters.Add(ResourceKeys.rb(1258787146), configurationParameters.ConnectionLine1());
        parameters.Add(ResourceKeys.rb(1258787120), configurationParameters.ConnectionLine4());

        return parameters;
    }
}

internal sealed class GuiProvider : IUdGuiProvider
{
    IEnumerable<UdGuiType> IUdGuiProvider.GetSupportedGuiTypes()
    {
        yield return UdGuiType.Features;
    }

    /// <summary>
    /// Checks run in order: a null device throws ArgumentNullException, a non-PanelDevicePlugin
    /// throws ArgumentException, and UserInterface throws InvalidOperationException. Features
    /// returns the host control, and any other type throws NotImplementedException.
    /// </summary>
    object IUdGuiProvider.GetView(IUdDevice device, UdGuiType type)
    {
        if (device == null)
            throw new ArgumentNullException();

        var device1 = device as PanelDevicePlugin;

        if (device1 == null)
            throw new ArgumentException();

        switch (type)
        {
            case UdGuiType.UserInterface:
                throw new InvalidOperationException();

            case UdGuiType.Features:

                return device1.GetHostControl();
        }

        throw new NotImplementedException();
    }

    /// <summary>
    /// Rejects null and non-PanelDevicePlugin devices with the same exceptions as GetView before
    /// disposing the device's controls.
    /// </summary>
    void IUdGuiProvider.CloseView(IUdDevice device)
    {
        if (device == null)
            throw new ArgumentNullException();

        var device1 = device as PanelDevicePlugin;

        if (!(device is PanelDevicePlugin))
            throw new ArgumentException();

        device1.DisposeControls();
    }
}

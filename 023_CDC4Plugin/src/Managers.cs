/*
 * Connects the plugin host's device-management and scheduler interfaces to the panel layer.
 * PluginManager builds a fresh PanelManager from the supplied context on most device calls, so no
 * panel state survives between calls; it keeps only the environment, configuration, connection
 * factory and message factory handed to its constructor. SchedulerInfo converts scheduler command
 * names to numeric identifiers and back. It also moves connection settings between scheduler XML,
 * saved configuration files and DeviceConfiguration objects.
 */
#region Using directives

using System;
using System.Collections.Generic;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel;
using ZalvaRel.IoC;
using ZalvaRel.Templates;
using System.Xml;
using System.IO;
using UdPluginApi;

#endregion

internal sealed class PluginManager : IUdManager
{
    private readonly IUdEnvironmentInfo _envInfo;
    private readonly IUdSysConfig _sysConfig;
    private readonly IUdDbConnectionFactory _connectionFactory;
    /// <summary>
    /// Invoked anew for each discovery in CreateDevice, so every discovery gets whatever the
    /// delegate returns at that moment.
    /// </summary>
    private readonly Func<Ace.IMessageFactory> _messageFactory;

    internal PluginManager( IUdEnvironmentInfo envInfo, IUdSysConfig sysConfig, IUdDbConnectionFactory connectionFactory, Func<Ace.IMessageFactory> messageFactory )
    {
        _envInfo = envInfo;
        _sysConfig = sysConfig;
        _connectionFactory = connectionFactory;
        _messageFactory = messageFactory;
    }

    bool IUdManager.CreateDevice( IUdContext context )
    {
        // Discovery runs only when the context supplies a connection whose mode is not Invalid,
        // and Utilities.FromTask turns the async call into a value here. It takes environment info
        // and system config from the context, not from this manager's fields. In every other case
        // connection stays null.
        var connection = context.TryResolve( out IUdConnection connectionInteractive ) && connectionInteractive.Mode != UdConnectionMode.Invalid ? Utilities.FromTask( async () => await ProbeSettings.DiscoverDeviceAsync( context.Resolve<IUdEnvironmentInfo>(), context.Resolve<IUdSysConfig>(), _messageFactory(), connectionInteractive, connectionInteractive.Parameters ), null ) : null;

        var panel = new SYTELOR.PanelManager.PanelManager( context );

        // With no resolved or discovered connection, creation falls back to the interactive path,
        // whose success flag becomes the result.
        if( connection == null )
        {
            return panel.CreatePanelInteractive();
        }

        // With a discovered connection the panel is created directly and success is reported
        // without a check.
        panel.CreatePanel( connection );
        return true;
    }

    void IUdManager.RemoveDevice( IUdContext context )
    {
        var panel = new SYTELOR.PanelManager.PanelManager( context );

        panel.RemovePanel();
    }

    void IUdManager.BackupDevice( IUdContext context, Stream stream )
    {
        var panel = new SYTELOR.PanelManager.PanelManager( context );

        // None requests a backup with no extra template options.
        panel.BackupDevice( stream, UdDeviceTemplateOptions.None );
    }

    void IUdManager.RestoreDevice( IUdContext context, Stream stream )
    {
        var panel = new SYTELOR.PanelManager.PanelManager( context );

        panel.RestoreDevice( stream );
    }

    object IUdManager.LoadPluginSettings()
    {
        // Settings travel as an untyped object; PluginSettings loads and saves them against the
        // stored environment and system config.
        return SYTELOR.PanelManager.PluginSettings.Load( _envInfo, _sysConfig );
    }

    void IUdManager.SavePluginSettings( object settings )
    {
        SYTELOR.PanelManager.PluginSettings.Save( _envInfo, _sysConfig, settings );
    }

    void IUdManager.GenerateXmlReport( IUdContext context, Stream streamInput, Stream streamOutput )
    {
        var panel = new SYTELOR.PanelManager.PanelManager( context );

        panel.GenerateXmlReport( streamInput, streamOutput );
    }

    void IUdManager.GenerateCompareReport( IUdContext context, UdReportType type, string customName, Stream streamDeviceInput, string secondaryCustomName, Stream streamSecondaryInput, Stream streamOutput, UdComparisonFlags comparisonFlags )
    {
        var panel = new SYTELOR.PanelManager.PanelManager( context );

        // Only Xml and Html are handled: Xml comparisons accept no comparison flags, while Html
        // passes them through. Any other report type, or Xml with flags, throws ArgumentException.
        switch( type )
        {
            case UdReportType.Xml:
                if( comparisonFlags != UdComparisonFlags.None )
                {
                    throw new ArgumentException();
                }

                panel.CompareXmlReport( customName, secondaryCustomName, streamDeviceInput, streamSecondaryInput, streamOutput );
                break;

            case UdReportType.Html:
                panel.CompareHtmlReport( customName, secondaryCustomName, streamDeviceInput, streamSecondaryInput, streamOutput, comparisonFlags );
                break;

            default:
                throw new ArgumentException();
        }
    }

    void IUdManager.ReportPostProcessing( IUdContext context, UdReportType type, string path )
    {
        var panel = new SYTELOR.PanelManager.PanelManager( context );
        
        panel.ReportPostProcessing( type, path );
    }

    IEnumerable<IUdTemplateInfo> IUdManager.BuildinTemplates( IUdContext environment )
    {
        // The template list comes from a static call and does not depend on the context passed in.
        return SYTELOR.PanelManager.PanelManager.ListAvailableTemplates();
    }

    void IUdManager.UpdateCustomIdentifier( int panelId, string customIdentifier )
    {
    }

    IUdAccountCodeValidation IUdManager.GetPluginAccountValidator( IUdAccountValidatorHelper accountValidatorRoot )
    {
        // Each call returns a new validator wrapping the host-supplied helper.
        return new AccountCodeValidator( accountValidatorRoot );
    }

    string IUdManager.GetBackupVersion( IUdContext context )
    {
        var panel = new SYTELOR.PanelManager.PanelManager( context );

        return panel.GetBackupVersion();
    }

    bool IUdManager.IsBackupVersionSupported( string version )
    {
        // A null result from the version check means nothing was objected to, so the version
        // counts as supported; any non-null result rejects it.
        return ( SYTELOR.PanelManager.PanelManager.CheckSupportedTemplateVersion( version ) == null );
    }

    void IUdManager.RunDataAnonymization( string destinationFolder, DateTime currentTime )
    {
        // currentTime is handed to the purger as the reference point for judging which records are
        // old.
        new OldRecordPurger( _connectionFactory, currentTime ).PurgeOldRecords();
    }
}

internal sealed class SchedulerInfo : IUdSchedulerInfo
{
    private readonly IUdEnvironmentInfo _envInfo;
    private readonly IUdSysConfig _sysConfig;

    /// <summary>
    /// Both fields are kept only to construct DeviceConfiguration instances in the two
    /// GetConnectionParameters overloads.
    /// </summary>
    internal SchedulerInfo( IUdEnvironmentInfo envInfo, IUdSysConfig sysConfig )
    {
        _envInfo = envInfo;
        _sysConfig = sysConfig;
    }

    int IUdSchedulerInfo.GetCommandIdentifier( string name )
    {
        // Lower-casing uses the current culture and covers only the input side; the comparisons
        // below are exact, so a resource string containing upper-case letters would never match. A
        // null name throws here.
        var work = name.ToLower();

        if( work == ResourceStrings.GetString( -549366449 ) )
        {
            return 5;
        }
        
        if( work == ResourceStrings.GetString( -549366413 ) )
        {
            return 4;
        }
        
        if( work == ResourceStrings.GetString( -549366426 ) )
        {
            return 3;
        }

        if( work == ResourceStrings.GetString( -549366423 ) )
        {
            return 6;
        }

        if( work == ResourceStrings.GetString( -549366524 ) )
        {
            return 7;
        }
        
        // A name matching none of the five resource strings maps to 0, which GetCommandName
        // answers with an empty string.
        return 0;
    }

    string IUdSchedulerInfo.GetCommandName( int id )
    {
        // Mirror of GetCommandIdentifier: each id returns the resource string that maps to it
        // there, so id 4 gives resource -549366413, whose lower-case text maps back to 4.
        switch( id )
        {
            case 5:
                return ResourceStrings.GetString( -549366449 );

            case 4:
                return ResourceStrings.GetString( -549366413 );

            case 3:
                return ResourceStrings.GetString( -549366426 );

            case 6:
                return ResourceStrings.GetString( -549366423 );

            case 7:
                return ResourceStrings.GetString( -549366524 );
                
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Starts from a DeviceConfiguration built with an empty save file and overlays values from the
    /// element's direct children, ignoring children with any other name.
    /// </summary>
    IUdConfigurationParameters IUdSchedulerInfo.GetConnectionParameters( XmlNode element )
    {
        // create a connection parameters object
        var parameters = new DeviceConfiguration( _envInfo, _sysConfig, string.Empty );

        // extract important data from XML element
        foreach( XmlNode paramElement in element.ChildNodes )
        {
            // Names compare case-insensitively under the invariant culture. Password, encryption
            // key and address are applied only when the element has text, so an empty element
            // leaves the new configuration's existing value. A repeated element is applied again,
            // in document order.
            if( paramElement.Name.Equals( ResourceStrings.GetString( -549366480 ), StringComparison.InvariantCultureIgnoreCase ) )
            {
                if( !string.IsNullOrEmpty( paramElement.InnerText ) )
                {
                    parameters.SetPassword( paramElement.InnerText );
                }
            }
            else if( paramElement.Name.Equals( ResourceStrings.GetString( -549366487 ), StringComparison.InvariantCultureIgnoreCase ) )
            {
                if( !string.IsNullOrEmpty( paramElement.InnerText ) )
                {
                    parameters.SetEncryptionKeyText( paramElement.InnerText );
                }
            }
            else if( paramElement.Name.Equals( ResourceStrings.GetString( -549366331 ), StringComparison.InvariantCultureIgnoreCase ) )
            {
                if( !string.IsNullOrEmpty( paramElement.InnerText ) )
                {
                    parameters.SetAddressText( paramElement.InnerText );
                }
            }
            else if( paramElement.Name.Equals( ResourceStrings.GetString( -549366273 ), StringComparison.InvariantCultureIgnoreCase ) )
            {
                // The account code is set even when the text is empty, unlike the three settings
                // above.
                parameters.SetAccountCode( paramElement.InnerText );
            }
        }

        return parameters;
    }

    Dictionary<string, string> IUdSchedulerInfo.GetConnectionParameters( string saveFile )
    {
        // Returns the four settings read from the save file under the same resource-string keys
        // the XML overload recognises; the encryption key entry comes from GetDecimalKeyText.
        var parameters = new Dictionary<string, string>();

        var work = new DeviceConfiguration( _envInfo, _sysConfig, saveFile );

        // Dictionary.Add throws on a repeated key, so these four resource strings must be
        // distinct.
        parameters.Add( ResourceStrings.GetString( -549366480 ), work.GetPassword() );
        parameters.Add( ResourceStrings.GetString( -549366487 ), work.GetDecimalKeyText() );
        parameters.Add( ResourceStrings.GetString( -549366331 ), work.GetAddressText() );
        parameters.Add( ResourceStrings.GetString( -549366273 ), work.GetAccountCode() );

        return parameters;
    }
}

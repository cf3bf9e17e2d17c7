using System;

namespace GUIClient
{
    /// <summary>
    /// Tag of a panel command's tool strip item: when the item is enabled (panel state and
    /// command-line mode flags) and which permission it needs (the *Access flags, mapped to
    /// permissions in PanelExplorer.accessRights).
    /// </summary>
    [Flags]
    internal enum DeviceCommandType
    {
        None = 0,

        /// <summary>Needs a selected panel that is not working.</summary>
        IsWorking = 1 << 0,
        /// <summary>Needs a selected panel that is working.</summary>
        IsNotWorking = 1 << 1,
        /// <summary>Needs a selected panel that is online and not working.</summary>
        Offline = 1 << 2,
        /// <summary>Needs a selected panel that is offline and not working.</summary>
        Online = 1 << 3,
        /// <summary>Needs a selected panel whose plug-in edits credentials.</summary>
        Credentials = 1 << 4,
        /// <summary>Disabled while the panel has an operation in progress.</summary>
        AsyncInProgress = 1 << 5,
        /// <summary>Unavailable when started with panel arguments.</summary>
        ArgsEnabled = 1 << 6,
        /// <summary>Unavailable in read-only mode.</summary>
        ReadOnlyMode = 1 << 7,
        /// <summary>Unavailable in offline mode.</summary>
        OfflineMode = 1 << 8,

        EditPanelConfigurationDataAccess = 1 << 16,
        ExportPanelAccess = 1 << 17,
        BrowsePanelDataAccess = 1 << 18,
        PanelCreateAccess = 1 << 19,
        PanelRemoveAccess = 1 << 20,
        PanelConnectAccess = 1 << 21,
        RunSchedulerAccess = 1 << 22,

        PluginAddCommand = ArgsEnabled | ReadOnlyMode | PanelCreateAccess,
        PluginImportCommand = ArgsEnabled | ReadOnlyMode | PanelCreateAccess,
        PluginDiscoverCommand = ReadOnlyMode | OfflineMode | PanelCreateAccess,
        PanelConnectCommand = Online | AsyncInProgress | ReadOnlyMode | OfflineMode | PanelConnectAccess,
        PanelDisconnectCommand = Offline | AsyncInProgress | PanelConnectAccess,
        PanelCredentialsCommand = Credentials | AsyncInProgress | ReadOnlyMode | EditPanelConfigurationDataAccess,
        PanelAssignmentsCommand = IsWorking | ArgsEnabled | ReadOnlyMode | EditPanelConfigurationDataAccess,
        PanelDeleteCommand = IsWorking | AsyncInProgress | ArgsEnabled | ReadOnlyMode | PanelRemoveAccess,
        PanelExportCommand = IsWorking | ExportPanelAccess,
        PanelRestorePointCommand = IsWorking | AsyncInProgress | ReadOnlyMode | BrowsePanelDataAccess,
    }
}

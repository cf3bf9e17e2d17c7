-- CDC4Setup database, first version: the tables the CDC4 (017-023) plug-in SQL uses, with the columns it names.
-- Every statement ends with a semicolon: the installer runs the script statement by statement.

CREATE TABLE [Properties] (
    [ConfigurationKey] [nvarchar](255) NULL,
    [ID] [int] NULL
);

CREATE TABLE [Configurations] (
    [Key] [nvarchar](255) NULL
);

CREATE TABLE [StreamDataCollectorControl] (
    [StreamDataCollectorId] [int] NULL,
    [StreamDataCollectorControlId] [int] NULL
);

CREATE TABLE [StreamDataCollectorControlStatus] (
    [Index_] [nvarchar](255) NULL,
    [CanEdit] [int] NULL,
    [CanStart] [int] NULL,
    [CanStop] [int] NULL,
    [Enabled] [int] NULL,
    [StreamDataCollectorControlId] [int] NULL,
    [StreamControlId] [int] NULL,
    [StreamControl] [nvarchar](255) NULL
);

CREATE TABLE [StreamControl] (
    [RecordID] [int] NULL,
    [Channel] [nvarchar](255) NULL,
    [StreamId] [int] NULL,
    [StreamControlTypeId] [int] NULL
);

CREATE TABLE [Streams] (
    [StreamGroupId] [int] NULL,
    [RecordId] [int] NULL
);

CREATE TABLE [Peripherals1553Data_Cbbm1553] (
    [Peripherals1553DataKey] [nvarchar](255) NULL,
    [PanelId] [int] NULL,
    [ItemId] [int] NULL,
    [panelNumber] [int] NULL
);

CREATE TABLE [PanelItems] (
    [Mode] [nvarchar](255) NULL,
    [PanelId] [int] NULL,
    [ItemId] [int] NULL
);

CREATE TABLE [Macros] (
    [MacroAssignedTo] [nvarchar](255) NULL,
    [MacroID] [int] NULL
);

CREATE TABLE [QSPGetById] (
    [query] [nvarchar](255) NULL,
    [deviceType] [int] NULL
);

CREATE TABLE [PANELEVENTS] (
    [EVT_TIME] [datetime] NULL,
    [ID] [int] NULL,
    [EVT_TYPE_ID] [int] NULL,
    [EVB_TYPE_ID] [int] NULL,
    [EVT_ID1] [nvarchar](255) NULL,
    [EVT_DATA1] [nvarchar](255) NULL,
    [EVT_ID2] [nvarchar](255) NULL,
    [EVT_DATA2] [nvarchar](255) NULL,
    [EVT_ID3] [nvarchar](255) NULL,
    [EVT_DATA3] [nvarchar](255) NULL,
    [EVT_ID4] [nvarchar](255) NULL,
    [EVT_DATA4] [nvarchar](255) NULL,
    [EVT_ID5] [nvarchar](255) NULL,
    [EVT_DATA5] [nvarchar](255) NULL,
    [SERVER_TIME] [datetime] NULL,
    [MISC_DATA] [nvarchar](255) NULL,
    [PANID] [int] NULL
);

CREATE TABLE [utilization] (
    [model] [nvarchar](255) NULL,
    [version] [nvarchar](255) NULL,
    [serial_number] [nvarchar](255) NULL,
    [panel_mode] [nvarchar](255) NULL,
    [panel_id] [int] NULL
);

CREATE TABLE [fragments] (
    [device_id] [int] NULL
);

CREATE TABLE [target] (
    [device_id] [int] NULL,
    [model] [nvarchar](255) NULL,
    [firmware] [nvarchar](255) NULL
);

CREATE TABLE [Panel] (
    [Caption] [nvarchar](255) NULL,
    [HWId] [nvarchar](16) NULL,
    [FwVersion] [nvarchar](255) NULL,
    [SerialNumber] [nvarchar](255) NULL,
    [PortBaudRate] [int] NULL,
    [Id] [int] NULL
);

CREATE TABLE [DeviceConnection] (
    [HeartbeatTime] [datetime] NULL,
    [StackId] [int] NULL
);

CREATE TABLE [LocalIPAddress] (
    [StackId] [int] NULL
);

CREATE TABLE [Stack] (
    [StackId] [int] NULL
);

CREATE TABLE [DeviceEvent] (
    [Time] [datetime] NULL
);

CREATE TABLE [Revision] (
    [Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Modified] [datetime] NULL,
    [Comment] [nvarchar](255) NULL,
    [Data] [varbinary](max) NULL,
    [TotalSize] [int] NULL
);

CREATE TABLE [RevisionData] (
    [RevisionId] [int] NULL,
    [Offset] [int] NULL,
    [Data] [varbinary](max) NULL
);


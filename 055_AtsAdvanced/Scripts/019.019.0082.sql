-- AtsAdvancedSetup database, first version: the tables the ATS1000A (001, 044-049) plug-in SQL uses, with the columns it names.
-- Every statement ends with a semicolon: the installer runs the script statement by statement.

CREATE SCHEMA [pessoa];

CREATE TABLE [DivertControl0] (
    [Address] [nvarchar](255) NULL,
    [Telephones] [nvarchar](255) NULL
);

CREATE TABLE [PanelConfigurations] (
    [DeviceModel] [nvarchar](255) NULL,
    [ProductSerialNumber] [nvarchar](255) NULL,
    [DeviceVersion] [nvarchar](255) NULL,
    [Language] [nvarchar](255) NULL,
    [DeviceIdentifier] [nvarchar](255) NULL,
    [Terminology1] [nvarchar](255) NULL,
    [UserPin] [nvarchar](255) NULL
);

CREATE TABLE [ErrorLog] (
    [EventTime] [datetime] NULL,
    [EventDate] [datetime] NULL,
    [EventType] [int] NULL,
    [Log_ID] [int] NULL,
    [EventSource] [nvarchar](255) NULL
);

CREATE TABLE [pessoa].[cfg2] (
    [cfg2id] [int] NULL,
    [cfg2data] [nvarchar](255) NULL,
    [cfgtype] [int] NULL,
    [cfg2type] [int] NULL
);

CREATE TABLE [panels] (
    [ownDeviceIndex] [int] NULL,
    [panelId] [int] NULL
);

CREATE TABLE [app_data] (
    [accessID] [int] NULL,
    [manageCode] [varbinary](16) NULL,
    [manager] [varbinary](16) NULL,
    [deviceID] [int] NULL,
    [pinLength] [int] NULL
);

CREATE TABLE [dbo].[LogsDesc1] (
    [HourCounter] [nvarchar](255) NULL,
    [panelId_FK] [int] NULL,
    [eventTime] [datetime] NULL,
    [CardCnt] [int] NULL
);

CREATE TABLE [dbo].[LogsDesc2] (
    [eventTime] [datetime] NULL,
    [panelId_FK] [int] NULL,
    [CardCnt] [int] NULL
);

CREATE TABLE [uvu_tu_stu_w_overflow_vw] (
    [tu] [nvarchar](255) NULL,
    [stu] [nvarchar](255) NULL,
    [unit_num] [int] NULL
);

CREATE TABLE [ud_panel] (
    [caption] [nvarchar](255) NULL,
    [model] [nvarchar](255) NULL,
    [fw_version] [nvarchar](255) NULL,
    [serial_no] [nvarchar](255) NULL,
    [language] [nvarchar](255) NULL,
    [panel_id] [int] NULL
);


-- BraleNixASetup database, first version: the tables the BraleNix (003-009) plug-in SQL uses, with the columns it names.
-- Every statement ends with a semicolon: the installer runs the script statement by statement.

CREATE TABLE [TC$ACCESS_CONTROLLERS_USERS] (
    [ACCESS_CONTROLLER_ID] [int] NULL,
    [CARD_DATA] [nvarchar](255) NULL,
    [USER_ID] [int] NULL
);

CREATE TABLE [TC$USERS_INFORMATION] (
    [ACCESS_CONTROLLER_ID] [int] NULL,
    [USER_INFORMATION_TYPE] [int] NULL,
    [USER_ID] [int] NULL
);

CREATE TABLE [RstDataCollector] (
    [RdcId] [int] NULL,
    [DgpOnPanelIndex] [int] NULL,
    [RdcSpecialConfig] [nvarchar](255) NULL,
    [DgpId] [int] NULL
);

CREATE TABLE [UoIdAccDevice] (
    [OprAccIdx] [int] NULL,
    [UDOId] [int] NULL,
    [DGPOnPanelIndex] [int] NULL
);

CREATE TABLE [PROJECTS_DEVICES] (
    [Address] [nvarchar](255) NULL,
    [No] [int] NULL,
    [AIRFlow] [nvarchar](255) NULL,
    [ProjectId] [int] NULL,
    [ProjectDeviceId] [int] NULL,
    [DeviceIndex] [int] NULL,
    [ObjectValue] [nvarchar](255) NULL,
    [DeviceId] [int] NULL
);

CREATE TABLE [panel_types] (
    [sensor_id_n] [nvarchar](255) NULL
);

CREATE TABLE [devices] (
    [n] [nvarchar](255) NULL,
    [panel_panel] [nvarchar](255) NULL
);

CREATE TABLE [atsobj] (
    [Address] [nvarchar](255) NULL,
    [Location] [nvarchar](255) NULL,
    [ID] [int] NULL
);

CREATE TABLE [atsindividualtype] (
    [SubId] [int] NULL,
    [Name] [nvarchar](255) NULL,
    [Type] [int] NULL
);

CREATE TABLE [atsconfig] (
    [Name] [nvarchar](255) NULL,
    [Pd1] [nvarchar](255) NULL,
    [Pd2] [nvarchar](255) NULL,
    [Pdt1] [nvarchar](255) NULL,
    [Pdt2] [nvarchar](255) NULL,
    [Pdt3] [nvarchar](255) NULL,
    [Pdt4] [nvarchar](255) NULL,
    [Tgt] [nvarchar](255) NULL,
    [Tgt1] [nvarchar](255) NULL,
    [Tgt2] [nvarchar](255) NULL,
    [Tgt3] [nvarchar](255) NULL,
    [Tgt4] [nvarchar](255) NULL,
    [Tid] [int] NULL,
    [Tid1] [nvarchar](255) NULL,
    [Tlun] [nvarchar](255) NULL,
    [Tlun1] [nvarchar](255) NULL,
    [Tlun2] [nvarchar](255) NULL,
    [trg] [nvarchar](255) NULL,
    [Pti1] [nvarchar](255) NULL,
    [Pti2] [nvarchar](255) NULL,
    [Pti3] [nvarchar](255) NULL,
    [Sid] [int] NULL,
    [Letter] [nvarchar](255) NULL,
    [Lun] [nvarchar](255) NULL,
    [stid] [int] NULL,
    [iuid] [int] NULL,
    [iuid_lun] [nvarchar](255) NULL,
    [enable_ins] [nvarchar](255) NULL,
    [atsobj] [nvarchar](255) NULL
);

CREATE TABLE [DEF_CON] (
    [ID] [int] NULL,
    [PANEL_ID] [int] NULL,
    [DEVICE_NO] [int] NULL,
    [DEF_NAME] [nvarchar](255) NULL,
    [REMARK] [nvarchar](255) NULL,
    [LONGITUDE] [nvarchar](255) NULL,
    [LATITUDE] [nvarchar](255) NULL,
    [ALT] [nvarchar](255) NULL,
    [SOURCE] [nvarchar](255) NULL,
    [SOURCE_NO] [int] NULL,
    [SOURCE1] [nvarchar](255) NULL,
    [SOURCE2] [nvarchar](255) NULL,
    [SOURCE3] [nvarchar](255) NULL,
    [SOURCE4] [nvarchar](255) NULL,
    [ROOM] [nvarchar](255) NULL,
    [AREA] [nvarchar](255) NULL,
    [ADDRESS] [nvarchar](255) NULL,
    [RESIDENT] [nvarchar](255) NULL,
    [AREA_NO] [int] NULL,
    [TEL] [nvarchar](255) NULL,
    [CERT_NO] [int] NULL,
    [PROVIDER] [nvarchar](255) NULL,
    [CERT] [varbinary](max) NULL,
    [QT] [nvarchar](255) NULL,
    [DT] [nvarchar](255) NULL,
    [JG] [nvarchar](255) NULL,
    [PIC] [varbinary](max) NULL,
    [TEL_SWITCH] [nvarchar](255) NULL,
    [SVR1] [nvarchar](255) NULL,
    [SVR2] [nvarchar](255) NULL,
    [SVR3] [nvarchar](255) NULL,
    [PORT] [int] NULL,
    [HRTINT] [nvarchar](255) NULL
);

CREATE TABLE [DevComPrivilegeGroup] (
    [ID_DEVCOMPRIVILEGE] [int] NULL,
    [ID_PRIV_USER] [int] NULL,
    [ID_DEVICE_UD6] [int] NULL
);

CREATE TABLE [DevComPrivilegeReaderGroup] (
    [ID_DEVCOMPRIVILEGE] [int] NULL,
    [ID_DOORTIMEGROUP] [int] NULL,
    [ID_DEVICE] [int] NULL
);

-- A shared user’s data (ID_DEVCOMPRIVILEGE: the user index) on a panel, as 004’s CommonUserUpdate writes it.
CREATE TABLE [DevComPrivilege] (
    [ID_DEVCOMPRIVILEGE] [int] NULL,
    [ID_DEVICE_UD6] [int] NULL,
    [CARD] [nvarchar](32) NULL,
    [FINGER1] [nvarchar](32) NULL,
    [FINGER2] [nvarchar](32) NULL,
    [FINGER3] [nvarchar](32) NULL,
    [FINGER4] [nvarchar](32) NULL,
    [FINGER5] [nvarchar](32) NULL,
    [FINGER6] [nvarchar](32) NULL,
    [FINGER7] [nvarchar](32) NULL,
    [FINGER8] [nvarchar](16) NULL,
    [FINGER9] [nvarchar](20) NULL,
    [FINGER10] [nvarchar](16) NULL,
    [PASSWORD] [nvarchar](16) NULL,
    [FACESAMPLE] [varbinary](16) NULL,
    [DEVCOM] [nvarchar](59) NULL,
    [CODE] [int] NULL,
    [DURESS] [varbinary](16) NULL,
    [CARDACTIVE] [bit] NULL,
    [DOORANTIPASSBACK] [bit] NULL,
    [DISPACCESS] [bit] NULL,
    [CARDMODE] [int] NULL
);

-- The shared users whose accounts a panel must be written again (004’s AccessGroupWriter).
CREATE TABLE [DevComUserUpdate] (
    [ID_DEVICE] [int] NULL,
    [USER_INDEX] [int] NULL
);

-- Each panel’s shared user range start, PIN length and duress mode (004’s CommonUserAssign sets them, CommonUserDetach
-- clears the range).
CREATE TABLE [DevComUserRange] (
    [ID_DEVICE] [int] NULL,
    [MIN_USER_NO] [int] NULL,
    [PIN_LENGTH] [int] NULL,
    [DURESS] [int] NULL
);

CREATE TABLE [USER_T] (
    [USERRIF] [int] NULL,
    [USRPIN] [varbinary](16) NULL,
    [DURESSPIN] [varbinary](16) NULL,
    [CFGRECID] [int] NULL
);

CREATE TABLE [SYSTEM_T] (
    [PINLEN] [int] NULL,
    [CFGRECID] [int] NULL,
    [SITEFMW] [nvarchar](255) NULL
);


-- Event log of the panels and their time zone settings, newest last (005 LogControl through 070 DBMgr).
-- The log upload (006 LogUploadOperation, its Sql/LogUpload.sql) stores each event of the panel with
-- its place in the panel’s event log (PanelEventId) and the columns the log view reads, and LogFetchInfo
-- keeps, per panel, the place the last upload read the log to.
CREATE TABLE [Events] (
    [Id]           [bigint]       IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DeviceId]     [int]          NOT NULL,
    [EventTime]    [datetime]     NOT NULL,
    [PanelEventId] [int]          NULL,
    [EventType]    [int]          NULL,
    [Ccr]          [int]          NULL,
    [Room]         [int]          NULL,
    [Category]     [int]          NULL,
    [EventDetails] [bigint]       NULL,
    [UserId]       [int]          NULL,
    [CardNo]       [nvarchar](59) NULL
);

CREATE TABLE [LogFetchInfo] (
    [DeviceId]  [int] NOT NULL PRIMARY KEY,
    [LastIndex] [int] NULL
);

CREATE TABLE [UtcSettings] (
    [Id]                 [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DeviceId]           [int] NOT NULL,
    [Utc]                [int] NOT NULL,
    [StartDaylightMonth] [int] NOT NULL,
    [StartDaylightWeek]  [int] NOT NULL,
    [EndDaylightMonth]   [int] NOT NULL,
    [EndDaylightWeek]    [int] NOT NULL
);

-- Zones, outputs, reader slots and periods of a panel as 004’s configuration editors read them. A zone is an input
-- user (InUSR_NO) of the panel named by its device (Person, through PD_NO), as 004’s ConfigService reads them. An output
-- is an output user (OutUSR_NO), PD_NO being the device that holds it, as for inputs. A reader slot assignment belongs
-- to a record (ID). A period is numbered (ORDINAL) and runs from its first to its last day.
CREATE TABLE [InputUser] (
    [PD_NO] [int] NULL,
    [InUSR_NO] [int] NULL,
    [PANEL_NO] [int] NULL
);

CREATE TABLE [Person] (
    [ID] [int] NULL,
    [PD_Name] [nvarchar](255) NULL,
    [PD_DisplayID] [nvarchar](255) NULL
);

-- The panel’s devices and input groups as 004’s ConfigService (joined from EvteTix 012) reads and adds them: a
-- device (PRPH_No, its serial SER_No, the user USR_NO it holds, its card CARD_No), an input group of a related
-- device (InUSR_NO), both numbered from START_GLOBAL_NO. A device’s module and board, and its firmware, as 004’s
-- CustomReportsProvider reads them (the device’s Id is the panel’s, ParentId its module, the module’s Parent its board).
CREATE TABLE [Device] (
    [Id] [int] NULL,
    [ParentId] [int] NULL,
    [unit_firmware_version] [nvarchar](255) NULL,
    [PANEL_NO] [int] NULL,
    [PRPH_No] [int] NULL,
    [RELATED_DEV] [int] NULL,
    [START_GLOBAL_NO] [int] NULL,
    [CARD_No] [int] NULL,
    [Name] [nvarchar](255) NULL,
    [USR_NO] [int] NULL,
    [SER_No] [int] NULL
);

CREATE TABLE [Group] (
    [PANEL_NO] [int] NULL,
    [RELATED_DEV] [int] NULL,
    [START_GLOBAL_NO] [int] NULL,
    [InUSR_NO] [int] NULL
);

CREATE TABLE [Module] (
    [Id] [int] NULL,
    [Parent] [int] NULL
);

CREATE TABLE [CenturionBoard] (
    [Id] [int] NULL,
    [mac_address] [nvarchar](255) NULL
);

CREATE TABLE [OutputUser] (
    [PD_NO] [int] NULL,
    [OutUSR_NO] [int] NULL,
    [PANEL_NO] [int] NULL
);

CREATE TABLE [READER_SLOTS] (
    [PANEL_ID] [int] NULL,
    [ID] [int] NULL,
    [SLOT] [int] NULL
);

CREATE TABLE [PERIODS] (
    [ID] [int] NULL,
    [PANEL_ID] [int] NULL,
    [ORDINAL] [int] NULL,
    [NAME] [nvarchar](255) NULL,
    [FIRST_DAY] [datetime] NULL,
    [LAST_DAY] [datetime] NULL
);

-- Schedules of a panel (004 ScheduleRepository, after EvteTix’s in 050 Scripts/1.0.sql): the schedule and its numbered
-- time frame, action and special day slots, which go with it when it is deleted (seq is the schedule’s number as 004’s
-- SelectionDialog and ScheduleEditor list it, DEFAULT_ marks a schedule reset to its default, ScheduleUsageValidator).
-- The panel’s named special days and condition filters are what 004’s ScheduleInfoBuilder offers a schedule.
CREATE TABLE [SCHEDULES] (
    [ID_SCHEDULE]   [int]           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ID_PANEL]      [int]           NOT NULL,
    [ID_INDEX]      [int]           NOT NULL,
    [SEQ]           [int]           NULL,
    [SCHEDULE_NAME] [nvarchar](255) NULL,
    [EXTRA_INFO]    [nvarchar](255) NULL,
    [FILTER]        [int]           NULL,
    [STARTDT]       [datetime]      NULL,
    [ENDDT]         [datetime]      NULL,
    [ACTIVE]        [bit]           NOT NULL,
    [DEFAULT_]      [bit]           NULL
);

CREATE TABLE [SCHEDULE_TIMEFRAMES] (
    [ID_SCHEDULE] [int] NOT NULL REFERENCES [SCHEDULES] ([ID_SCHEDULE]) ON DELETE CASCADE,
    [TIMEFRAMEID] [int] NOT NULL,
    [ACTIVE]      [bit] NOT NULL,
    [STARTTIME]   [int] NOT NULL,
    [ENDTIME]     [int] NOT NULL,
    [MONDAY]      [bit] NOT NULL,
    [TUESDAY]     [bit] NOT NULL,
    [WEDNESDAY]   [bit] NOT NULL,
    [THURSDAY]    [bit] NOT NULL,
    [FRIDAY]      [bit] NOT NULL,
    [SATURDAY]    [bit] NOT NULL,
    [SUNDAY]      [bit] NOT NULL
);

CREATE TABLE [SCHEDULE_ACTIONS] (
    [ID_SCHEDULE] [int]           NOT NULL REFERENCES [SCHEDULES] ([ID_SCHEDULE]) ON DELETE CASCADE,
    [ACTIONID]    [int]           NOT NULL,
    [ACTIVE]      [bit]           NOT NULL,
    [NAME]        [nvarchar](255) NULL
);

CREATE TABLE [SCHEDULE_SPECIALDAYS] (
    [ID_SCHEDULE]  [int] NOT NULL REFERENCES [SCHEDULES] ([ID_SCHEDULE]) ON DELETE CASCADE,
    [SPECIALDAYID] [int] NOT NULL,
    [ACTIVE]       [bit] NOT NULL,
    [STARTTIME]    [int] NOT NULL,
    [ENDTIME]      [int] NOT NULL
);

CREATE TABLE [SCHE_SPECIALDAYS] (
    [ID_SPECIALDAY]   [int]           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ID_PANEL]        [int]           NOT NULL,
    [ID_INDEX]        [int]           NOT NULL,
    [SPECIALDAY_NAME] [nvarchar](255) NULL
);

-- The days of a special day’s calendar (004 CalendarDataAccess, the calendar editor’s special-day calendars): the day
-- of the 2016 calendar year, whether it recurs, and its day type (calendar days are 0).
CREATE TABLE [SCHE_CALENDAR] (
    [ID_SPECIALDAY] [int] NOT NULL REFERENCES [SCHE_SPECIALDAYS] ([ID_SPECIALDAY]) ON DELETE CASCADE,
    [DAYTYPE]       [int] NOT NULL,
    [ACTIVEDAY]     [int] NOT NULL,
    [RECURRING]     [bit] NOT NULL
);

CREATE TABLE [CONDITION_FILTERS] (
    [ID_PANEL]  [int]           NOT NULL,
    [ID_INDEX]  [int]           NOT NULL,
    [FLTA_NAME] [nvarchar](255) NULL
);

-- The plug-in’s templates of panel types, activity types, PTRX and programs, each of a plug-in (PLUGIN_NAME) and made
-- by an operator (CREATED_BY), which the data anonymization clears (009 TemplateAnonymization.cs).
CREATE TABLE [PANEL_TYPE_TEMPLATES] (
    [PLUGIN_NAME] [nvarchar](255) NULL,
    [NAME]        [nvarchar](255) NULL,
    [CREATED_BY]  [nvarchar](255) NULL
);

CREATE TABLE [ACTIVITY_TYPE_TEMPLATES] (
    [PLUGIN_NAME] [nvarchar](255) NULL,
    [NAME]        [nvarchar](255) NULL,
    [CREATED_BY]  [nvarchar](255) NULL
);

CREATE TABLE [PTRX_TEMPLATES] (
    [PLUGIN_NAME] [nvarchar](255) NULL,
    [NAME]        [nvarchar](255) NULL,
    [CREATED_BY]  [nvarchar](255) NULL
);

CREATE TABLE [PROGRAM_TEMPLATES] (
    [PLUGIN_NAME] [nvarchar](255) NULL,
    [NAME]        [nvarchar](255) NULL,
    [CREATED_BY]  [nvarchar](255) NULL
);

-- The panel’s configuration blocks the download reads and the synchronisation report compares (006
-- PanelConnection.Blocks.cs): one row per configured record of a block, its reply’s data as hex text.
CREATE TABLE [PANEL_BLOCKS] (
    [PANEL_ID]    [int]           NOT NULL,
    [BLOCK_TYPE]  [int]           NOT NULL,
    [BLOCK_INDEX] [int]           NOT NULL,
    [DATA]        [nvarchar](max) NULL
);

-- The firmware and image files staged for the firmware upgrade (009 BlobStorage.Sql.cs): one row per stored file, its
-- time (UTC), its detail (kind and file name) and its data, written in chunks and deleted once upgraded or refused.
CREATE TABLE [TbraleNixBackupConfig] (
    [Id]           [int]            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CreationDate] [datetime]       NULL,
    [Detail]       [nvarchar](255)  NULL,
    [Data]         [varbinary](max) NULL
);

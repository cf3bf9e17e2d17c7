-- BraleNixAVDSSetup database, first version: the tables the BraleNixAVDS (010-016) plug-in SQL uses, with the columns it names.
-- Every statement ends with a semicolon: the installer runs the script statement by statement.

CREATE TABLE [BRALENIX_DEVICES] (
    [DEVICE_IDENTIFIER] [nvarchar](255) NULL,
    [CUSTOM_STRING] [nvarchar](255) NULL
);

CREATE TABLE [BRALENIX_PANELS] (
    [MODEL] [nvarchar](255) NULL,
    [NSERIE] [nvarchar](255) NULL,
    [IDIOMA] [nvarchar](255) NULL,
    [PANELVERSION] [nvarchar](255) NULL,
    [DEVICE_IDENTIFIER] [nvarchar](255) NULL
);

CREATE TABLE [Device] (
    [ParentId] [int] NULL,
    [Id] [int] NULL,
    [unit_firmware_version] [nvarchar](255) NULL,
    [AttachedID] [int] NULL,
    [USR_NO] [int] NULL,
    [InUSR_NO] [int] NULL,
    [PANEL_NO] [int] NULL,
    [PRPH_No] [int] NULL,
    [SER_No] [int] NULL
);

CREATE TABLE [Module] (
    [Id] [int] NULL,
    [Parent] [nvarchar](255) NULL
);

CREATE TABLE [CenturionBoard] (
    [mac_address] [nvarchar](255) NULL,
    [Id] [int] NULL
);

CREATE TABLE [och_ldap] (
    [id] [int] NULL,
    [subscriber_id] [int] NULL,
    [obj_type_idx] [int] NULL
);

CREATE TABLE [TB_AlarmsPriority] (
    [IdSpecialDay] [nvarchar](255) NULL,
    [TotEvtPriority] [nvarchar](255) NULL,
    [IdPriority] [nvarchar](255) NULL
);

CREATE TABLE [TB_CALENDAR] (
    [DayMonth] [nvarchar](255) NULL,
    [IsRecurring] [int] NULL,
    [IdCalendar] [nvarchar](255) NULL,
    [DayWeek] [nvarchar](255) NULL,
    [IdSpecialDay] [nvarchar](255) NULL
);

-- The gate mappings (validity periods) of a device, read by position (012 DeviceListDisplay,
-- EntryListDisplay): id, ordinal, name, first and last day, then the device.
CREATE TABLE [ChannelEventType] (
    [Id] [int] NULL,
    [Ordinal] [int] NULL,
    [Name] [nvarchar](255) NULL,
    [FirstDay] [datetime] NULL,
    [LastDay] [datetime] NULL,
    [DeviceId] [int] NULL
);

CREATE TABLE [LogKind] (
    [Id] [int] NULL,
    [EventType] [int] NULL,
    [Range] [nvarchar](255) NULL
);

CREATE TABLE [PANEL_TYPE] (
    [PANEL_TYPE_ID] [int] NULL
);

CREATE TABLE [PANEL] (
    [PANEL_TYPE_ID] [int] NULL,
    [PANEL_ID] [int] NULL
);

CREATE TABLE [MAX_ALARM_ZONE] (
    [ALARM_ZONE_NUM] [int] NULL,
    [PANEL_ID] [int] NULL
);

CREATE TABLE [MAX_I] (
    [MAX_SIDE] [nvarchar](255) NULL,
    [PANEL_ID] [int] NULL
);

-- Also the special-day calendars of the calendar editor (012 SpecialDayCalendarRepository): the
-- calendar index, the day of the year and whether it recurs every year.
CREATE TABLE [active_days] (
    [subscr_idx] [int] NULL,
    [num] [int] NULL,
    [obj_type_idx] [int] NULL,
    [ID_INDEX] [int] NULL,
    [ACTIVEDAY] [int] NULL,
    [RECURRING] [bit] NULL
);

CREATE TABLE [day_spans] (
    [id] [int] NULL,
    [ordinal] [nvarchar](255) NULL,
    [subscr_idx] [int] NULL
);

CREATE TABLE [subscribers] (
    [first_name] [nvarchar](255) NULL,
    [last_name] [nvarchar](255) NULL,
    [subscriber_index] [int] NULL
);

CREATE TABLE [HDWR_UIDEVICE] (
    [CODE] [int] NULL,
    [PORT] [int] NULL,
    [UNIT] [int] NULL,
    [PANEL_ID] [int] NULL,
    [ID] [int] NULL,
    [TYPE] [int] NULL
);

CREATE TABLE [ElectricalEquipment] (
    [AttachedID] [int] NULL
);

CREATE TABLE [LIFT_DECLARATION] (
    [number_of_cars] [nvarchar](255) NULL,
    [local] [nvarchar](255) NULL
);

CREATE TABLE [HW_LIFT_DECLARATION] (
    [car_num] [int] NULL,
    [door_num] [int] NULL,
    [local] [nvarchar](255) NULL
);

CREATE TABLE [VDS_DEV_CONFIG] (
    [Id] [int] NULL,
    [Type] [int] NULL,
    [llinked_board] [nvarchar](255) NULL,
    [llinked_device] [nvarchar](255) NULL,
    [logical_id] [int] NULL
);

CREATE TABLE [TB_FUNCTIONSCHEDULER] (
    [RSchedulerColor] [nvarchar](255) NULL,
    [RSchedulerStateName] [nvarchar](255) NULL,
    [FunctionDisplay] [nvarchar](255) NULL,
    [RSchedulerStateId] [int] NULL
);

CREATE TABLE [OutputUser] (
    [OutUSR_NO] [int] NULL,
    [PANEL_NO] [int] NULL
);

CREATE TABLE [InputUser] (
    [PD_NO] [int] NULL,
    [InUSR_NO] [int] NULL,
    [PANEL_NO] [int] NULL
);

CREATE TABLE [Person] (
    [ID] [int] NULL,
    [PD_Name] [nvarchar](255) NULL
);

CREATE TABLE [EVTETIX_CONFIGURATION] (
    [PanelID] [int] NULL,
    [ID_SchedUser] [int] NULL
);

CREATE TABLE [IOBSRVD_DEVICE] (
    [IOB_DEVICEIndex] [int] NULL,
    [IOB_BoardAddress] [nvarchar](255) NULL,
    [IOB_Inputs] [nvarchar](255) NULL
);

CREATE TABLE [GDPREGUSR_LOCAL] (
    [GDPNLCL_GDPNLocal] [nvarchar](255) NULL,
    [GDPNLCL_PanelID] [int] NULL
);

CREATE TABLE [ALRMGRPCUSR_DEVICE] (
    [ALGCUSR_ALGCIDIndex] [int] NULL,
    [ALGCUSR_PanelID] [int] NULL,
    [ALGCUSR_ALRMIndex] [int] NULL
);

CREATE TABLE [LCDACTDISALRMUSR_DEVICE] (
    [LCDACTDISALUSR_PanelID] [int] NULL,
    [LCDACTDISALUSR_ALRMIndex] [int] NULL
);

CREATE TABLE [ACCGRPSCH_DEVICE] (
    [ACCGSC_PanelID] [int] NULL,
    [ACCGSC_ACCGSCHIndex] [int] NULL
);

CREATE TABLE [COMUSER_USER_USERGROUP] (
    [ID_USERGROUP] [int] NULL,
    [ID_COMUSER_PRIVILEGE] [int] NULL
);

CREATE TABLE [COMUSER_PRIVILEGE] (
    [ID_COMUSER_PRIVILEGE] [int] NULL,
    [ID_DEVICE] [int] NULL,
    [PRIVILEGEINDEX] [int] NULL
);

CREATE TABLE [COMUSER_PRIVILEGE_DOORGROUP] (
    [ID_GROUP] [int] NULL,
    [ID_COMUSER_PRIVILEGE] [int] NULL
);

CREATE TABLE [PRIV_PRIVILEGE] (
    [ID_LEVEL] [int] NULL,
    [DEVICE_DATABASE_ID] [int] NULL,
    [ID_INDEX] [int] NULL
);

CREATE TABLE [USR_DOORGROUP] (
    [DEVICE_DATABASE_ID] [int] NULL,
    [USR_PIN] [nvarchar](255) NULL,
    [GRUSR_DRS_ID] [int] NULL
);

CREATE TABLE [ALL_PRIVILEGES] (
    [USERNAME] [nvarchar](255) NULL,
    [USER_ID] [int] NULL,
    [TABLE_ID] [int] NULL,
    [CSE_USERNAME] [nvarchar](255) NULL
);

CREATE TABLE [COMUSER_USER] (
    [ID_READER1] [int] NULL,
    [ID_READER2] [int] NULL,
    [PASSWORD] [nvarchar](255) NULL,
    [IDENTIFICATION] [nvarchar](255) NULL,
    [NAME] [nvarchar](255) NULL,
    [SURNAME] [nvarchar](255) NULL,
    [SURNAME2] [nvarchar](255) NULL,
    [DOCUMENT] [nvarchar](255) NULL,
    [NATIONI] [nvarchar](255) NULL,
    [NATION] [nvarchar](255) NULL,
    [BIRTHDAY] [datetime] NULL,
    [BEGIN_DATE] [datetime] NULL,
    [END_DATE] [datetime] NULL,
    [RESTRIC_END_DATE] [datetime] NULL,
    [BIRTHPLACE] [nvarchar](255) NULL,
    [SEX] [nvarchar](255) NULL,
    [ADDRESS] [nvarchar](255) NULL,
    [NOTES] [nvarchar](255) NULL,
    [PIN_CODE] [nvarchar](255) NULL,
    [SECTORS] [nvarchar](255) NULL,
    [ALLOW_THIRD_PARTY] [nvarchar](255) NULL,
    [EXECUTE_ACTION_1] [nvarchar](255) NULL,
    [EXECUTE_ACTION_2] [nvarchar](255) NULL,
    [MAX_GRANTED_ACCESS] [nvarchar](255) NULL,
    [USER_OPTIONS] [nvarchar](255) NULL,
    [ID_DEVICE] [int] NULL,
    [USERINDEX] [int] NULL
);

CREATE TABLE [USR_USERGROUP] (
    [DEVICE_DATABASE_ID] [int] NULL,
    [GRUSR_USR_ID] [int] NULL,
    [USR_PIN] [nvarchar](255) NULL
);

CREATE TABLE [dbo].[tb_zone_list] (
    [id_panel] [int] NULL,
    [name] [nvarchar](255) NULL,
    [src_detector_pnl_id] [int] NULL,
    [type] [int] NULL
);

CREATE TABLE [dbo].[tb_cc_module] (
    [id_panel] [int] NULL,
    [name] [nvarchar](255) NULL,
    [src_slot_panel_list] [nvarchar](255) NULL
);

CREATE TABLE [dbo].[tb_slot_panel_list] (
    [id_panel] [int] NULL,
    [name] [nvarchar](255) NULL,
    [dst_panel_pnl_id] [int] NULL,
    [type] [int] NULL
);

CREATE TABLE [Spare] (
    [aIsActive] [int] NULL,
    [aIsActiveOut] [nvarchar](255) NULL,
    [PanelId] [int] NULL,
    [nId] [int] NULL,
    [aDevice] [nvarchar](255) NULL,
    [nDiscrete] [int] NULL,
    [bActiveOut] [int] NULL,
    [bActive] [int] NULL,
    [nBkgKeyP] [int] NULL,
    [nKeyPconfig] [int] NULL,
    [nIndication] [int] NULL,
    [nBlink] [int] NULL
);

CREATE TABLE [PanelData] (
    [bIs8Devices] [int] NULL,
    [aUnknownTrainLockDirections] [nvarchar](255) NULL,
    [aUnknownTrackNumbers] [nvarchar](255) NULL,
    [aUnknownTrainLocks] [nvarchar](255) NULL,
    [bIsReverseUnknownTrainControl] [int] NULL,
    [PanelId] [int] NULL
);

CREATE TABLE [TrackTrainIndicator] (
    [PanelId] [int] NULL,
    [nId] [int] NULL,
    [aDevice] [nvarchar](255) NULL,
    [nDiscrete] [int] NULL,
    [nBlink] [int] NULL,
    [nTrainIndication] [int] NULL
);

CREATE TABLE [DuplexConnection] (
    [RemoteId] [int] NULL,
    [ProtocolVersion] [nvarchar](255) NULL,
    [RelVersion] [nvarchar](255) NULL,
    [SoftVersion] [nvarchar](255) NULL,
    [Os] [nvarchar](255) NULL,
    [Version] [nvarchar](255) NULL,
    [SerialNo] [nvarchar](255) NULL,
    [Barcode] [nvarchar](255) NULL,
    [MAC] [nvarchar](255) NULL,
    [SetupAllowed] [nvarchar](255) NULL,
    [ReportRequestRecently] [nvarchar](255) NULL,
    [SetupRequestRecently] [nvarchar](255) NULL,
    [EventMonitorRecently] [nvarchar](255) NULL,
    [PedningUpdateStatus] [nvarchar](255) NULL,
    [PanelId] [int] NULL
);

CREATE TABLE [EncryptionKey_VW] (
    [Aes] [nvarchar](255) NULL,
    [Prng] [nvarchar](255) NULL,
    [Transport] [int] NULL,
    [PanelId] [int] NULL
);

CREATE TABLE [app_data] (
    [manageCode] [nvarchar](255) NULL,
    [manager] [nvarchar](255) NULL,
    [deviceID] [int] NULL,
    [pinLength] [nvarchar](255) NULL,
    [accessID] [int] NULL
);

CREATE TABLE [dbo].[Items] (
    [Caption] [nvarchar](255) NULL,
    [Model] [nvarchar](255) NULL,
    [ItemID] [int] NULL
);

CREATE TABLE [dbo].[DeviceData] (
    [SerialNbr] [nvarchar](255) NULL,
    [LanguageMask] [nvarchar](255) NULL,
    [ItemID] [int] NULL
);

CREATE TABLE [dbo].[VersionInfo] (
    [Version] [nvarchar](255) NULL,
    [FlexibleFlag] [int] NULL,
    [ItemID] [int] NULL
);


-- Event log of the panels (013 LogControl, EventFilter, LogFinder, 010 HistoryPurger): events,
-- their action names and the entities they name.
CREATE TABLE [gk_evts] (
    [evt_id]         [int]           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [evt_rid]        [int]           NOT NULL,
    [evt_no]         [int]           NOT NULL,
    [evt_ptype]      [int]           NOT NULL,
    [evt_date]       [datetime]      NOT NULL,
    [evt_code]       [int]           NOT NULL,
    [evt_d1]         [int]           NULL,
    [evt_d2]         [int]           NULL,
    [evt_d3]         [bigint]        NULL,
    [evt_eid]        [int]           NULL,
    [evt_card]       [nvarchar](50)  NULL,
    [evt_push_descr] [nvarchar](255) NULL
);

CREATE TABLE [gk_acts] (
    [act_ptype] [int]           NOT NULL,
    [act_code]  [nvarchar](50)  NULL,
    [act_name]  [nvarchar](255) NULL
);

CREATE TABLE [gk_ents] (
    [ent_id]       [int]           NOT NULL,
    [ent_def_type] [int]           NOT NULL,
    [ent_name]     [nvarchar](255) NULL
);

-- Time zone settings of the panels, newest last (070 DBMgr.GET_LATEST_UTC_SETTING_QUERY_TEMPLATE).
CREATE TABLE [UtcSettings] (
    [Id]                 [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DeviceId]           [int] NOT NULL,
    [Utc]                [int] NOT NULL,
    [StartDaylightMonth] [int] NOT NULL,
    [StartDaylightWeek]  [int] NOT NULL,
    [EndDaylightMonth]   [int] NOT NULL,
    [EndDaylightWeek]    [int] NOT NULL
);

-- Schedules of the calendar editor (012 ScheduleStore and ScheduleRepository, through the 033 calendar):
-- the schedule of a panel and its numbered time frame, action and special day slots, which go with it
-- when it is deleted (ScheduleDbMgr.cs.sql in 012 holds the queries).
CREATE TABLE [SCHEDULES] (
    [ID_SCHEDULE]   [int]           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ID_PANEL]      [int]           NOT NULL,
    [ID_INDEX]      [int]           NOT NULL,
    [SCHEDULE_NAME] [nvarchar](255) NULL,
    [EXTRA_INFO]    [nvarchar](255) NULL,
    [FILTER]        [int]           NULL,
    [STARTDT]       [datetime]      NULL,
    [ENDDT]         [datetime]      NULL,
    [ACTIVE]        [bit]           NOT NULL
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

-- The VdS compatibility report (010 VdsCompatibilityReport): the configuration it checks, one
-- row per instance (Name) of a panel, and the zones, areas, SIP counters and locks its SQL reads.

CREATE TABLE [DevicesConfig] (
    [PanelId]              [int] NULL,
    [Name]                 [nvarchar](255) NULL,
    [GetAccountCode]       [int] NULL,
    [GetReporting]         [int] NULL,
    [Battery60mA]          [int] NULL,
    [GraceTime]            [int] NULL,
    [NOTEBattery60mA]      [int] NULL,
    [VdsParamZone1302Desc] [int] NULL
);

CREATE TABLE [FireConfig] (
    [PanelId]         [int] NULL,
    [Name]            [nvarchar](255) NULL,
    [Transformer]     [int] NULL,
    [FireBattery60mA] [int] NULL
);

CREATE TABLE [EncryptionConfig] (
    [PanelId]        [int] NULL,
    [Name]           [nvarchar](255) NULL,
    [EncryptionType] [int] NULL
);

CREATE TABLE [FannPanelConfig] (
    [PanelId]               [int] NULL,
    [Name]                  [nvarchar](255) NULL,
    [SupervisionTime]       [int] NULL,
    [NOTESupervision]       [int] NULL,
    [Ursl1NormalTime]       [int] NULL,
    [Ursl1Active]           [int] NULL,
    [FailOpenTime]          [int] NULL,
    [NormalReportTime]      [int] NULL,
    [FannConfiguration]     [nvarchar](255) NULL,
    [User]                  [nvarchar](255) NULL,
    [DeviceType]            [int] NULL,
    [SilenceAlarm]          [int] NULL,
    [SuperEvent001]         [int] NULL,
    [SuperEvent002]         [int] NULL,
    [SuperEvent003]         [int] NULL,
    [SuperEvent004]         [int] NULL,
    [SuperEvent005]         [int] NULL,
    [SuperEvent006]         [int] NULL,
    [SuperEvent007]         [int] NULL,
    [SuperEvent008]         [int] NULL,
    [SuperEvent009]         [int] NULL,
    [SuperEvent010]         [int] NULL,
    [SuperEvent011]         [int] NULL,
    [SuperEvent012]         [int] NULL,
    [SuperEvent013]         [int] NULL,
    [SuperEvent014]         [int] NULL,
    [SuperEvent015]         [int] NULL,
    [SuperEvent016]         [int] NULL,
    [SuperEvent017]         [int] NULL,
    [SuperEvent018]         [int] NULL,
    [SuperEvent101]         [int] NULL,
    [SuperEvent102]         [int] NULL,
    [SuperEvent103]         [int] NULL,
    [SuperEvent104]         [int] NULL,
    [SuperEvent105]         [int] NULL,
    [SuperEvent106]         [int] NULL,
    [SuperEvent107]         [int] NULL,
    [SuperEvent108]         [int] NULL,
    [SuperEvent109]         [int] NULL,
    [SuperEvent110]         [int] NULL,
    [SuperEvent111]         [int] NULL,
    [SuperEvent112]         [int] NULL,
    [SuperEvent113]         [int] NULL,
    [SuperEvent114]         [int] NULL,
    [SuperEvent115]         [int] NULL,
    [SuperEvent116]         [int] NULL,
    [ExtendedSupervision]   [int] NULL,
    [VdsZoneSev1]           [int] NULL,
    [VdsZoneSev2]           [int] NULL,
    [Attribute4]            [int] NULL,
    [FANDefinition]         [int] NULL,
    [Id]                    [int] NULL,
    [Location]              [int] NULL,
    [TechnicalDifficulties] [int] NULL
);

CREATE TABLE [AreaConfig] (
    [PanelId]       [int] NULL,
    [Name]          [nvarchar](255) NULL,
    [AreaWithZones] [int] NULL
);

CREATE TABLE [FannDeviceConfig] (
    [PanelId]    [int] NULL,
    [Name]       [nvarchar](255) NULL,
    [Loop]       [int] NULL,
    [LoopCables] [int] NULL
);

CREATE TABLE [FannHeaterConfig] (
    [PanelId]        [int] NULL,
    [Name]           [nvarchar](255) NULL,
    [CablesToHeater] [int] NULL
);

CREATE TABLE [VdsZones] (
    [PanelId]    [int] NULL,
    [Name]       [nvarchar](255) NULL,
    [AvdEnabled] [int] NULL
);

CREATE TABLE [VdsAreas] (
    [PanelId]         [int] NULL,
    [Name]            [nvarchar](255) NULL,
    [AreaType]        [int] NULL,
    [HasParams]       [int] NULL,
    [CalculatedZones] [int] NULL,
    [Zones]           [int] NULL
);

CREATE TABLE [VdsSip] (
    [PanelId] [int] NULL,
    [SipKey]  [int] NULL,
    [Kind]    [nvarchar](255) NULL,
    [Value]   [int] NULL
);

CREATE TABLE [VdsLocks] (
    [PanelId] [int] NULL,
    [LockId]  [int] NULL,
    [Name]    [nvarchar](255) NULL,
    [SipKey]  [int] NULL,
    [Code]    [int] NULL
);

CREATE TABLE [VdsLockFunctions] (
    [LockId] [int] NULL,
    [Kind]   [nvarchar](255) NULL,
    [Code]   [int] NULL,
    [Name]   [nvarchar](255) NULL
);

-- ZENBEZA.Setup database, first version: the tables the ZENBEZA (035-041) plug-in SQL uses, with the columns it names.
-- Every statement ends with a semicolon: the installer runs the script statement by statement.

CREATE TABLE [DeviceFunction] (
    [IdFec] [nvarchar](255) NULL,
    [IdFefield] [nvarchar](255) NULL,
    [IdDev] [nvarchar](255) NULL,
    [IdFefField] [nvarchar](255) NULL
);

CREATE TABLE [t_property] (
    [x_id] [int] NULL,
    [c_object_id] [int] NULL,
    [c_property_id] [int] NULL
);

CREATE TABLE [dbo].[t_mutualconfiguser] (
    [c_cred_user_name] [nvarchar](255) NULL,
    [c_cred_policy] [nvarchar](255) NULL,
    [c_cert_common_name] [nvarchar](255) NULL,
    [c_cert_org_name] [nvarchar](255) NULL,
    [c_cert_org] [nvarchar](255) NULL,
    [c_can_set_rpm] [nvarchar](255) NULL,
    [c_can_set_board] [nvarchar](255) NULL,
    [c_can_set_net] [nvarchar](255) NULL,
    [c_can_set_ssl] [nvarchar](255) NULL,
    [c_max_connects] [nvarchar](255) NULL,
    [c_salted_hash] [nvarchar](255) NULL,
    [c_cert_category] [nvarchar](255) NULL
);

CREATE TABLE [tOL_CTRL] (
    [C_Name] [nvarchar](255) NULL,
    [OID] [int] NULL,
    [Panel_Version] [nvarchar](255) NULL
);

CREATE TABLE [tbldgposition] (
    [dgptype] [int] NULL,
    [position] [nvarchar](255) NULL,
    [panelindex] [int] NULL
);

CREATE TABLE [tbldevices] (
    [panelId] [int] NULL,
    [position] [nvarchar](255) NULL,
    [defaultCAzoneId] [int] NULL,
    [id] [int] NULL
);

CREATE TABLE [tblClcb] (
    [clcbVerLimit5Addr] [nvarchar](255) NULL,
    [addr] [nvarchar](255) NULL
);

CREATE TABLE [Tier_in_Unit] (
    [TierID] [int] NULL,
    [unitInTierId] [int] NULL,
    [CycleTime] [datetime] NULL
);

CREATE TABLE [tbl_IdSetFunctionConf] (
    [bIsAdvSettingAllowed] [int] NULL,
    [panelIndex] [int] NULL,
    [funcNo] [nvarchar](255) NULL,
    [uwSwitchingItemNo] [nvarchar](255) NULL
);

CREATE TABLE [TBL_PANEL] (
    [ZONE_SCHEME] [nvarchar](255) NULL,
    [PANEL_ID] [int] NULL
);

CREATE TABLE [TBL_LPDC_LP] (
    [LPDC_LP_ID] [int] NULL,
    [LPDC_DPE_ID] [int] NULL
);

CREATE TABLE [TBL_GATE_TYPE] (
    [GT_ID] [int] NULL,
    [GT_DESC_STRING] [nvarchar](255) NULL,
    [GT_AREA] [nvarchar](255) NULL,
    [GT_INNER_AREA] [nvarchar](255) NULL,
    [GT_PANEL_ID] [int] NULL,
    [GT_DELETED] [nvarchar](255) NULL
);

CREATE TABLE [dbo].[SystemStatuses] (
    [Arcid] [int] NULL,
    [Status] [nvarchar](255) NULL,
    [PanelID] [int] NULL,
    [Property] [nvarchar](255) NULL
);

CREATE TABLE [Camera_credentials] (
    [Login] [nvarchar](255) NULL,
    [CAMERA_ID] [int] NULL,
    [Salt] [varbinary](max) NULL,
    [Hash] [varbinary](max) NULL,
    [CRED_TYPE] [int] NULL
);

CREATE TABLE [GENERATORCONTROLLER_CAMCRDS] (
    [ID] [int] NULL,
    [CAMERA_ID] [int] NULL,
    [CONTROLLER_ID] [int] NULL,
    [LOGIN] [nvarchar](255) NULL
);

CREATE TABLE [DEVICE] (
    [ID] [int] NULL,
    [MAIN_CAM_ID] [int] NULL,
    [TACCESSLEVEL] [int] NULL,
    [ID_DEVICE] [int] NULL,
    [ID_CARDIDENTIFICATIONFORMAT] [int] NULL,
    [panelID] [int] NULL
);

CREATE TABLE [DRAGDEVICE] (
    [ID] [int] NULL,
    [NAME] [nvarchar](255) NULL
);

CREATE TABLE [KEYVALUES] (
    [ELAPSEDTIME1] [nvarchar](255) NULL,
    [NAME1] [nvarchar](255) NULL,
    [ELAPSEDTIME2] [nvarchar](255) NULL,
    [NAME2] [nvarchar](255) NULL,
    [ELAPSEDTIME3] [nvarchar](255) NULL,
    [NAME3] [nvarchar](255) NULL,
    [ELAPSEDTIME4] [nvarchar](255) NULL,
    [NAME4] [nvarchar](255) NULL,
    [ELAPSEDTIME5] [nvarchar](255) NULL,
    [NAME5] [nvarchar](255) NULL,
    [ELAPSEDTIME6] [nvarchar](255) NULL,
    [NAME6] [nvarchar](255) NULL,
    [ELAPSEDTIME7] [nvarchar](255) NULL,
    [NAME7] [nvarchar](255) NULL,
    [ELAPSEDTIME8] [nvarchar](255) NULL,
    [NAME8] [nvarchar](255) NULL,
    [ELAPSEDTIME9] [nvarchar](255) NULL,
    [NAME9] [nvarchar](255) NULL,
    [ELAPSEDTIME10] [nvarchar](255) NULL,
    [NAME10] [nvarchar](255) NULL,
    [ELAPSEDTIME11] [nvarchar](255) NULL,
    [NAME11] [nvarchar](255) NULL,
    [ELAPSEDTIME12] [nvarchar](255) NULL,
    [NAME12] [nvarchar](255) NULL,
    [ELAPSEDTIME13] [nvarchar](255) NULL,
    [NAME13] [nvarchar](255) NULL,
    [ELAPSEDTIME14] [nvarchar](255) NULL,
    [NAME14] [nvarchar](255) NULL,
    [ELAPSEDTIME15] [nvarchar](255) NULL,
    [NAME15] [nvarchar](255) NULL,
    [ELAPSEDTIME16] [nvarchar](255) NULL,
    [NAME16] [nvarchar](255) NULL,
    [AUTOID] [int] NULL,
    [ISDEVICE1] [int] NULL,
    [ISDEVICE2] [int] NULL,
    [ISDEVICE3] [int] NULL,
    [ISDEVICE4] [int] NULL,
    [ISDEVICE5] [int] NULL,
    [ISDEVICE6] [int] NULL,
    [ISDEVICE7] [int] NULL,
    [ISDEVICE8] [int] NULL,
    [ISDEVICE9] [int] NULL,
    [ISDEVICE10] [int] NULL,
    [ISDEVICE11] [int] NULL,
    [ISDEVICE12] [int] NULL,
    [ISDEVICE13] [int] NULL,
    [ISDEVICE14] [int] NULL,
    [ISDEVICE15] [int] NULL,
    [ISDEVICE16] [int] NULL
);

CREATE TABLE [Unit] (
    [IdPanel] [nvarchar](255) NULL,
    [Index] [int] NULL,
    [Id] [int] NULL
);

CREATE TABLE [TimeFrame] (
    [IdSchedule] [nvarchar](255) NULL,
    [IdType] [int] NULL,
    [Active] [int] NULL,
    [Start] [datetime] NULL,
    [Monday] [nvarchar](255) NULL,
    [Tuesday] [nvarchar](255) NULL,
    [Wednesday] [nvarchar](255) NULL,
    [Thursday] [nvarchar](255) NULL,
    [Friday] [nvarchar](255) NULL,
    [Saturday] [nvarchar](255) NULL,
    [Sunday] [nvarchar](255) NULL,
    [TimeFrameId] [int] NULL
);

CREATE TABLE [Action] (
    [IdSchedule] [nvarchar](255) NULL,
    [IdType] [int] NULL,
    [Active] [int] NULL,
    [Name] [nvarchar](255) NULL,
    [ActionId] [int] NULL
);

CREATE TABLE [SpecialDays] (
    [IdSchedule] [nvarchar](255) NULL,
    [IdType] [int] NULL,
    [Active] [int] NULL,
    [Start] [datetime] NULL
);

CREATE TABLE [Notification_Notification] (
    [KeyTableIndex] [int] NULL
);

CREATE TABLE [AiCard] (
    [CardNo] [nvarchar](255) NULL,
    [AiType] [int] NULL,
    [DiType] [int] NULL,
    [RelayType] [int] NULL,
    [AcqMuxType] [int] NULL,
    [ConNo] [nvarchar](255) NULL,
    [Is20APatt] [int] NULL,
    [Is1To5OverLoadPresent] [int] NULL,
    [Is1To5PeakingPresent] [int] NULL,
    [Is4To20PeakingPresent] [int] NULL,
    [Slot5Definition] [nvarchar](255) NULL,
    [Slot6Definition] [nvarchar](255) NULL,
    [Slot7Definition] [nvarchar](255) NULL,
    [OperationMode] [nvarchar](255) NULL,
    [TotalCards] [nvarchar](255) NULL,
    [OwType] [int] NULL,
    [OperateErrorCheckEnable] [nvarchar](255) NULL
);

CREATE TABLE [tblPanel] (
    [F_ProductLine] [nvarchar](255) NULL,
    [ID] [int] NULL
);

CREATE TABLE [tblProductLine] (
    [NAME] [nvarchar](255) NULL,
    [ID] [int] NULL
);

CREATE TABLE [panel] (
    [panelid] [int] NULL,
    [deviceobjectid] [int] NULL,
    [panelModel] [nvarchar](255) NULL,
    [panelFwVersion] [nvarchar](255) NULL,
    [panelSerialNumber] [nvarchar](255) NULL,
    [panelLanguage] [int] NULL,
    [panelZoneScheme] [int] NULL,
    [panelWithXtdMode] [int] NULL,
    [panelWithOsdpSupport] [int] NULL,
    -- The panel’s time zone, which the event log (037 LogControl.CreateTimeZoneInfo) reads: its zone (041’s
    -- AtsTimeZoneInfo index), daylight-saving start and end (month, week) and whether they apply.
    [TimeOffset] [int] NOT NULL DEFAULT 0,
    [DstStartMonth] [int] NOT NULL DEFAULT 0,
    [DstStartWeek] [int] NOT NULL DEFAULT 0,
    [DstEndMonth] [int] NOT NULL DEFAULT 0,
    [DstEndWeek] [int] NOT NULL DEFAULT 0,
    [IsUtc] [bit] NOT NULL DEFAULT 0
);

CREATE TABLE [tZENBEZA_TempUSER_USER_MEMBERSHIP] (
    [Group_ID] [int] NULL,
    [ID] [int] NULL
);

CREATE TABLE [CDH_UCOM_PRIVILEGE] (
    [ID_USER_COMMON] [int] NULL,
    [TACCESSLEVEL] [int] NULL
);

CREATE TABLE [tZENBEZA_TempUSER_DOOR_GROUP] (
    [Door_ID] [int] NULL,
    [ID] [int] NULL
);

CREATE TABLE [securitymodule_commonuserdoorgroup_port] (
    [id] [int] NULL,
    [port_index] [int] NULL,
    [config_index] [int] NULL
);

CREATE TABLE [securitymodule_commonuserdoorgroup_user] (
    [privilege_id] [int] NULL,
    [user_id] [int] NULL
);

CREATE TABLE [securitymodule_commonusergroup_port] (
    [id] [int] NULL,
    [port_index] [int] NULL,
    [config_index] [int] NULL
);

CREATE TABLE [securitymodule_commonusergroup_user] (
    [privilege_id] [int] NULL,
    [user_id] [int] NULL
);

CREATE TABLE [RawEventLog] (
    [Site] [nvarchar](255) NULL,
    [Panel] [nvarchar](255) NULL,
    [EventId] [int] NULL,
    [EventYear] [nvarchar](255) NULL,
    [Point] [nvarchar](255) NULL,
    [EventDesc] [nvarchar](255) NULL,
    [EventTime] [datetime] NULL,
    [CorrEventId] [int] NULL,
    [AlarmActionTimeout] [nvarchar](255) NULL,
    [EveReSeq] [nvarchar](255) NULL,
    [TAG] [nvarchar](255) NULL,
    [IsAlarm] [int] NULL,
    [IsAccess] [int] NULL,
    [IsFire] [int] NULL,
    [IsTrouble] [int] NULL,
    [IsActive] [int] NULL,
    [IsSilent] [int] NULL,
    [IsOffNorm] [int] NULL,
    [IsAlert] [int] NULL,
    [IsSuperEvent] [int] NULL,
    [IsSuperEventCancel] [int] NULL,
    [EventType] [int] NULL,
    [Priority] [nvarchar](255) NULL,
    [Operator] [nvarchar](255) NULL,
    [RestoreAlarm] [nvarchar](255) NULL,
    [Job] [nvarchar](255) NULL,
    [OperatorString] [nvarchar](255) NULL,
    [ForgivenInfo] [nvarchar](255) NULL,
    [Disposition] [nvarchar](255) NULL
);

CREATE TABLE [Site] (
    [SiteId] [int] NULL
);

CREATE TABLE [Region.Panel] (
    [panelName] [nvarchar](255) NULL,
    [regionIndex] [int] NULL,
    [regionId] [int] NULL
);

CREATE TABLE [radio_controler] (
    [id] [int] NULL,
    [name] [nvarchar](255) NULL,
    [panelID] [int] NULL
);

CREATE TABLE [radio_repeater] (
    [id] [int] NULL,
    [name] [nvarchar](255) NULL,
    [panelID] [int] NULL
);

CREATE TABLE [radio_point] (
    [id] [int] NULL,
    [name] [nvarchar](255) NULL,
    [panelID] [int] NULL,
    [itemAddress] [int] NULL
);

CREATE TABLE [radio_point_siren] (
    [id] [int] NULL,
    [name] [nvarchar](255) NULL,
    [panelID] [int] NULL,
    [itemAddress] [int] NULL
);

CREATE TABLE [relay_control] (
    [id] [int] NULL,
    [name] [nvarchar](255) NULL,
    [panelID] [int] NULL
);

CREATE TABLE [relay_point] (
    [id] [int] NULL,
    [name] [nvarchar](255) NULL,
    [panelID] [int] NULL
);


-- Users shared between panels (036’s ChgSQLDBQuery): each panel’s users (ResID the user number, CAppID the shared
-- user it is, the C* columns the user data CommonUserRecord reads) and each panel’s shared range.
CREATE TABLE [tZENBEZA_USER] (
    [ID_DEVICE] [int] NOT NULL,
    [ResID] [int] NOT NULL,
    [CAppID] [int] NULL,
    [CLogin] [nvarchar](32) NULL,
    [CFirstName] [nvarchar](32) NULL,
    [CLanguage] [nvarchar](32) NULL,
    [CMidName] [nvarchar](32) NULL,
    [CLastName] [nvarchar](32) NULL,
    [CAddr1] [nvarchar](32) NULL,
    [CAddr2] [nvarchar](32) NULL,
    [CTitle] [nvarchar](32) NULL,
    [CIssueCode] [nvarchar](16) NULL,
    [UDField] [nvarchar](20) NULL,
    [IDName] [nvarchar](16) NULL,
    [CGender] [nvarchar](16) NULL,
    [CDuress] [varbinary](16) NULL,
    [CWinAcct] [nvarchar](59) NULL,
    [CSerialDataOutput] [int] NULL,
    [IDSerOutputSettings] [int] NULL
);

CREATE TABLE [tZENBEZA_COMMONUSERS] (
    [ID_DEVICE] [int] NOT NULL,
    [MinUserNo] [int] NULL,
    [PinLength] [int] NULL,
    [DuressLevel] [int] NULL
);

CREATE TABLE [TBL_LPDC_LP_LINK] (
    [LPDC_LP_ID] [int] NULL,
    [LPDC_DPE_ID] [int] NULL,
    [PANEL_ID] [int] NULL,
    [PARENT_ID] [int] NULL,
    [CHILD_ID] [int] NULL,
    [NEXT_SLOT] [int] NULL,
    [PREVIOUS_SLOT] [int] NULL,
    [WEIGHT] [int] NULL,
    [LOCKED] [bit] NULL
);

CREATE TABLE [SCHE_SPECIALDAYS] (
    [ID_SPECIALDAY]   [int]           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ID_PANEL]        [int]           NOT NULL,
    [ID_INDEX]        [int]           NOT NULL,
    [SPECIALDAY_NAME] [nvarchar](255) NULL
);

CREATE TABLE [SCHE_CALENDAR] (
    [ID_SPECIALDAY] [int] NULL,
    [ACTIVEDAY] [int] NULL,
    [RECURRING] [bit] NULL
);

CREATE TABLE [EVENT] (
    [Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [PanelId] [int] NULL,
    [LogIndex] [int] NULL,
    [Time] [datetime] NULL,
    [EventTypeId] [int] NULL,
    [Source] [int] NULL,
    [Module] [int] NULL,
    [State] [int] NULL,
    [Data] [int] NULL,
    [ExtraUser] [int] NULL,
    [EventText] [nvarchar](max) NULL,
    [Details] [bigint] NULL
);

CREATE TABLE [SYNC_VALUES] (
    [ID_DEVICE] [int] NOT NULL,
    [GROUP_INDEX] [int] NOT NULL,
    [ITEM_INDEX] [int] NOT NULL,
    [VALUE] [int] NOT NULL
);

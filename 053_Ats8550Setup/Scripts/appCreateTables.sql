-- Application database (class afff4abe-bc41-43f8-bd27-60bbd039f467), schema 0.3.
-- Only the tables and columns the programs own SQL uses. The installer creates [{0}].[PLUGINS],
-- [{0}].[DEVICES] and [{0}].[LOG] itself, and {0} is the schema name given to DatabaseSetup.
-- Every statement ends with a semicolon: the installer runs the script statement by statement.

-- System settings read and written through IUdSysConfig and by the programs.
CREATE TABLE [SYS_CONFIG] (
    [ID]    [nvarchar](100)  NOT NULL PRIMARY KEY,
    [VALUE] [nvarchar](4000) NULL
);

-- Plug-in classes and versions accepted by the plug-in scanner, with the device type and database
-- each one works in. The types follow the order in which the standalone install registers them.
CREATE TABLE [PLUGIN_SCRIPTS] (
    [PLUS_CLASS]         [uniqueidentifier] NOT NULL,
    [PLUS_VERSION]       [nvarchar](50)     NOT NULL,
    [PLUS_BRIDGE_TYPE]   [tinyint]          NOT NULL,
    [PLUS_BRIDGE_SCRIPT] [nvarchar](128)    NOT NULL,
    CONSTRAINT [PK_PLUGIN_SCRIPTS] PRIMARY KEY ([PLUS_CLASS], [PLUS_VERSION])
);

INSERT INTO [PLUGIN_SCRIPTS] ([PLUS_CLASS], [PLUS_VERSION], [PLUS_BRIDGE_TYPE], [PLUS_BRIDGE_SCRIPT]) VALUES ('8D4B2D44-28FE-430C-9ED5-B8092751A879', '028.028.0000', 1, DB_NAME());
INSERT INTO [PLUGIN_SCRIPTS] ([PLUS_CLASS], [PLUS_VERSION], [PLUS_BRIDGE_TYPE], [PLUS_BRIDGE_SCRIPT]) VALUES ('DB7F20E8-4F2D-4D7A-8CF0-BD5C780CEF8F', '4.12.1', 2, DB_NAME());
INSERT INTO [PLUGIN_SCRIPTS] ([PLUS_CLASS], [PLUS_VERSION], [PLUS_BRIDGE_TYPE], [PLUS_BRIDGE_SCRIPT]) VALUES ('8C151116-6A9C-4728-A6BC-76DC7B0254DE', '4.24.0', 3, DB_NAME());
INSERT INTO [PLUGIN_SCRIPTS] ([PLUS_CLASS], [PLUS_VERSION], [PLUS_BRIDGE_TYPE], [PLUS_BRIDGE_SCRIPT]) VALUES ('28630D7E-A20B-4A99-9DD7-181B4C4217C9', '04.11.11_2', 4, DB_NAME());
INSERT INTO [PLUGIN_SCRIPTS] ([PLUS_CLASS], [PLUS_VERSION], [PLUS_BRIDGE_TYPE], [PLUS_BRIDGE_SCRIPT]) VALUES ('A3506B7B-DA76-4DE1-A3A4-DE6AA96318C6', '10.05.0', 5, DB_NAME());
INSERT INTO [PLUGIN_SCRIPTS] ([PLUS_CLASS], [PLUS_VERSION], [PLUS_BRIDGE_TYPE], [PLUS_BRIDGE_SCRIPT]) VALUES ('1739A7BD-4A8E-4D51-9202-818E54696662', '4.0.9990', 6, DB_NAME());

-- Database version per class, checked by the programs at start (DBProvider.GetPluginVersion).
-- Each update script of this setup moves the application row on.
CREATE TABLE [PluginVersions] (
    [CLASS]   [uniqueidentifier] NOT NULL PRIMARY KEY,
    [VERSION] [nvarchar](50)     NOT NULL,
    [CONTEXT] [nvarchar](128)    NULL
);

INSERT INTO [PluginVersions] ([CLASS], [VERSION], [CONTEXT]) VALUES ('afff4abe-bc41-43f8-bd27-60bbd039f467', '0.3', DB_NAME());

-- The unique identifier the database is given when it is created (DBProvider.GetDatabaseUID).
CREATE TABLE [DatabaseCatalog] (
    [Uid] [uniqueidentifier] NOT NULL
);

INSERT INTO [DatabaseCatalog] ([Uid]) VALUES (NEWID());

-- Sessions written and read by the database provider.
CREATE TABLE [Sessions] (
    [session_id] [bigint]          IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [start_time] [datetime]        NOT NULL DEFAULT GETDATE(),
    [type]       [tinyint]         NOT NULL,
    [work]       [nvarchar](4000)  NOT NULL,
    [status]     [int]             NULL
);

CREATE TABLE [dbo].[ServiceappSessions] (
    [session_id] [bigint]          IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [start_time] [datetime]        NOT NULL DEFAULT GETDATE(),
    [type]       [tinyint]         NOT NULL,
    [work]       [nvarchar](4000)  NOT NULL,
    [status]     [int]             NULL
);

-- The running sessions of the programs (069 ApplicationSession): the ID of a row is the session identifier
-- the programs hand each other, and the row goes when the session ends.
CREATE TABLE [SYS_SESSION] (
    [ID]         [int]          IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [TYPE]       [int]          NOT NULL,
    [PC_ID]      [nvarchar](50) NOT NULL,
    [PROCESS_ID] [int]          NOT NULL
);

-- Panel locks (069 DeviceLocker): the session that holds a panel, at which level and for which
-- operator. RELEASE is set when the monitor asks the holder to let the panel go.
CREATE TABLE [SYS_DEVICE_WRITER] (
    [DEVICE_ID]  [int]          NOT NULL PRIMARY KEY,
    [LEVEL]      [int]          NOT NULL,
    [OWNER_ID]   [int]          NOT NULL,
    [OWNER_NAME] [nvarchar](50) NULL,
    [PC_ID]      [nvarchar](50) NULL,
    [RELEASE]    [bit]          NOT NULL DEFAULT 0
);

-- Application log, probed by the GUI client at start.
CREATE TABLE [SYS_LOG] (
    [ID]      [bigint]         IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date]    [datetime]       NOT NULL DEFAULT GETDATE(),
    [AppType] [tinyint]        NOT NULL,
    [Text]    [nvarchar](4000) NOT NULL
);

-- Panel connections, codes, identities, tags, categories and restore points.
CREATE TABLE [CONNECTIONS] (
    [ID]          [int]            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DEVICE_ID]   [int]            NOT NULL REFERENCES [{0}].[DEVICES] ([ID]) ON DELETE CASCADE,
    [DESCRIPTION] [nvarchar](50)   NULL,
    [URI]         [nvarchar](300)  NOT NULL,
    [DEF]         [bit]            NOT NULL DEFAULT 0,
    [OH_CALLBACK] [bit]            NOT NULL DEFAULT 0
);

CREATE TABLE [SYS_PANEL_CODE] (
    [PANEL_ID]   [int]          NOT NULL PRIMARY KEY REFERENCES [{0}].[DEVICES] ([ID]) ON DELETE CASCADE,
    [PANEL_CODE] [nvarchar](16) NOT NULL
);

CREATE TABLE [SYS_PANEL_UUID] (
    [PANEL_ID] [int]              NOT NULL REFERENCES [{0}].[DEVICES] ([ID]) ON DELETE CASCADE,
    [UUID]     [uniqueidentifier] NOT NULL,
    CONSTRAINT [PK_SYS_PANEL_UUID] PRIMARY KEY ([PANEL_ID], [UUID])
);

CREATE TABLE [SYS_TAGS] (
    [ID]  [int]          IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [TAG] [nvarchar](50) NOT NULL
);

CREATE TABLE [SYS_PANEL_TAGS] (
    [PANEL_ID] [int] NOT NULL REFERENCES [{0}].[DEVICES] ([ID]) ON DELETE CASCADE,
    [TAGS_ID]  [int] NOT NULL REFERENCES [SYS_TAGS] ([ID]) ON DELETE CASCADE,
    CONSTRAINT [PK_SYS_PANEL_TAGS] PRIMARY KEY ([PANEL_ID], [TAGS_ID])
);

CREATE TABLE [PANEL_CATEGORY] (
    [PANEL_ID]    [int] NOT NULL PRIMARY KEY REFERENCES [{0}].[DEVICES] ([ID]) ON DELETE CASCADE,
    [CATEGORY_ID] [int] NOT NULL
);

CREATE TABLE [SYS_DEVICE_BACKUP] (
    [ID]              [int]           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [PANEL_ID]        [int]           NOT NULL REFERENCES [{0}].[DEVICES] ([ID]) ON DELETE CASCADE,
    [CREATION_DATE]   [datetime]      NOT NULL DEFAULT GETDATE(),
    [DESCRIPTION]     [nvarchar](255) NULL,
    [SESSION_ID]      [int]           NULL,
    [SESSION_INITIAL] [int]           NULL
);

-- Customers, sites and contact persons: customers and sites as the customer editor (034) stores them.
CREATE TABLE [dbo].[Customers] (
    [id]      [int]            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [name]    [nvarchar](50)   NOT NULL,
    [number]  [nvarchar](50)   NULL,
    [address] [nvarchar](50)   NULL,
    [zipCode] [nvarchar](10)   NULL,
    [city]    [nvarchar](50)   NULL,
    [country] [nvarchar](50)   NULL,
    [phone]   [nvarchar](50)   NULL,
    [fax]     [nvarchar](50)   NULL,
    [email]   [nvarchar](50)   NULL,
    [notes]   [nvarchar](4000) NULL
);

CREATE TABLE [dbo].[Sites] (
    [id]      [int]            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [name]    [nvarchar](50)   NOT NULL,
    [address] [nvarchar](50)   NULL,
    [zipCode] [nvarchar](10)   NULL,
    [city]    [nvarchar](50)   NULL,
    [country] [nvarchar](50)   NULL,
    [phone]   [nvarchar](50)   NULL,
    [fax]     [nvarchar](50)   NULL,
    [email]   [nvarchar](50)   NULL,
    [notes]   [nvarchar](4000) NULL
);

-- A site has one customer: saving the site links it and AddSite of the customer links it again, and
-- the second link is ignored.
CREATE TABLE [dbo].[CrossTableCustomersSites] (
    [customerId] [int] NOT NULL REFERENCES [dbo].[Customers] ([id]),
    [siteId]     [int] NOT NULL PRIMARY KEY WITH (IGNORE_DUP_KEY = ON) REFERENCES [dbo].[Sites] ([id]) ON DELETE CASCADE
);

-- The customers, sites and their links under the names the GUI client reads.
CREATE VIEW [SYS_CUSTOMER] AS SELECT [id] AS [ID], [number] AS [NUMBER], [name] AS [FULL_NAME], [address] AS [ADDRESS], [zipCode] AS [ZIP_CODE],
    [city] AS [CITY], [country] AS [COUNTRY], [phone] AS [PHONE], [fax] AS [FAX], [email] AS [EMAIL], [notes] AS [NOTES] FROM [Customers];

CREATE VIEW [SYS_SITE] AS SELECT [id] AS [ID], [name] AS [NAME], [address] AS [ADDRESS], [zipCode] AS [ZIP_CODE],
    [city] AS [CITY], [country] AS [COUNTRY], [phone] AS [PHONE], [fax] AS [FAX], [email] AS [EMAIL], [notes] AS [NOTES] FROM [Sites];

CREATE VIEW [SYS_CUSTOMER_SITE] AS SELECT [customerId] AS [CUSTOMER_ID], [siteId] AS [SITE_ID] FROM [CrossTableCustomersSites];

-- The customer names and sites under the names the customer links of the operators read.
CREATE VIEW [Customer] AS SELECT [id] AS [CustomerIdentifier], [name] AS [CustomerName] FROM [Customers];

CREATE VIEW [Site] AS SELECT [id] AS [Id], [id] AS [SiteIdentifier] FROM [Sites];

CREATE TABLE [SYS_CONTACT_PERSON] (
    [ID]               [int]            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [NAME]             [nvarchar](50)   NOT NULL,
    [PHONE]            [nvarchar](50)   NULL,
    [MOBILE]           [nvarchar](50)   NULL,
    [FAX]              [nvarchar](50)   NULL,
    [EMAIL]            [nvarchar](50)   NULL,
    [NOTES]            [nvarchar](4000) NULL,
    [CALLING_PRIORITY] [int]            NULL
);

CREATE TABLE [SYS_CUSTOMER_CONTACT_PERSON] (
    [CUSTOMER_ID]       [int] NOT NULL REFERENCES [dbo].[Customers] ([id]) ON DELETE CASCADE,
    [CONTACT_PERSON_ID] [int] NOT NULL REFERENCES [SYS_CONTACT_PERSON] ([ID]) ON DELETE CASCADE,
    CONSTRAINT [PK_SYS_CUSTOMER_CONTACT_PERSON] PRIMARY KEY ([CUSTOMER_ID], [CONTACT_PERSON_ID])
);

CREATE TABLE [SYS_SITE_CONTACT_PERSON] (
    [SITE_ID]           [int] NOT NULL REFERENCES [dbo].[Sites] ([id]) ON DELETE CASCADE,
    [CONTACT_PERSON_ID] [int] NOT NULL REFERENCES [SYS_CONTACT_PERSON] ([ID]) ON DELETE CASCADE,
    CONSTRAINT [PK_SYS_SITE_CONTACT_PERSON] PRIMARY KEY ([SITE_ID], [CONTACT_PERSON_ID])
);

-- Common users shared by the panels of a customer: the settings of the customer editor (duress mode,
-- PIN length, user number range) and the stamp the GUI client raises as the panels of the customer change.
CREATE TABLE [CUSTOMER_COMMON_USERS] (
    [ID_CUSTOMER]     [int] NOT NULL PRIMARY KEY REFERENCES [dbo].[Customers] ([id]) ON DELETE CASCADE,
    [STAMP]           [int] NOT NULL DEFAULT 0,
    [ExtraDuressCode] [int] NOT NULL,
    [PinLength]       [int] NOT NULL,
    [MINUSERNO]       [int] NOT NULL,
    [MAXUSERNO]       [int] NULL
);

CREATE TABLE [COMMON_USERS_INDEX] (
    [ID]          [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ID_CUSTOMER] [int] NOT NULL REFERENCES [dbo].[Customers] ([id]) ON DELETE CASCADE,
    [ID_INDEX]    [int] NOT NULL
);

CREATE TABLE [COMMON_USERS_PROPS] (
    [ID]    [int]            NOT NULL REFERENCES [COMMON_USERS_INDEX] ([ID]) ON DELETE CASCADE,
    [TYPE]  [int]            NOT NULL,
    [KIND]  [int]            NOT NULL,
    [VALUE] [varbinary](256) NULL,
    CONSTRAINT [PK_COMMON_USERS_PROPS] PRIMARY KEY ([ID], [TYPE], [KIND])
);

CREATE TABLE [COMMON_USER_WRITER] (
    [ID_CUSTOMER] [int]           NOT NULL REFERENCES [dbo].[Customers] ([id]) ON DELETE CASCADE,
    [LEVEL]       [int]           NOT NULL,
    [OWNER_ID]    [int]           NOT NULL,
    [OWNER_NAME]  [nvarchar](50)  NULL,
    [PC_ID]       [nvarchar](50)  NULL
);

-- Scheduler tasks released for a customer.
CREATE TABLE [SCHEDULER_TASK] (
    [ID]   [int]      IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DATE] [datetime] NULL
);

CREATE TABLE [SCHEDULER_TASK_EXECUTION] (
    [TASK_ID] [int] NOT NULL REFERENCES [SCHEDULER_TASK] ([ID]) ON DELETE CASCADE,
    [STATUS]  [int] NULL
);

CREATE TABLE [SCHEDULER_TASK_RELEASE] (
    [TASK_ID] [int]          NOT NULL REFERENCES [SCHEDULER_TASK] ([ID]) ON DELETE CASCADE,
    [REASON]  [nvarchar](50) NOT NULL
);

-- Operators, their categories, groups, sessions, permissions and customers.
CREATE TABLE [dbo].[cog_user] (
    [id]         [int]            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [name]       [nvarchar](50)   NOT NULL UNIQUE,
    [hash]       [nvarchar](256)  NULL,
    [validUntil] [datetime]       NULL,
    [notes]      [nvarchar](4000) NULL,
    [firstname]  [nvarchar](50)   NULL,
    [lastname]   [nvarchar](50)   NULL,
    [department] [nvarchar](50)   NULL,
    [email]      [nvarchar](50)   NULL,
    [phone]      [nvarchar](50)   NULL
);

-- Deleting an operator (034 UserRepository): the category and group rows go with the operator.
CREATE PROCEDURE [dbo].[cog_user_del] @userId [int] AS DELETE FROM [dbo].[cog_user] WHERE [id] = @userId;

CREATE TABLE [dbo].[cog_user_category] (
    [userId]     [int] NOT NULL PRIMARY KEY REFERENCES [dbo].[cog_user] ([id]) ON DELETE CASCADE,
    [categoryId] [int] NOT NULL
);

CREATE TABLE [CATEGORIES] (
    [CATEGORYID] [int]          IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [NAMN]       [nvarchar](50) NOT NULL,
    [LFT]        [int]          NOT NULL,
    [RGT]        [int]          NOT NULL
);

CREATE TABLE [dbo].[Groups] (
    [GroupId]     [int]            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name]        [nvarchar](50)   NOT NULL,
    [Notes]       [nvarchar](4000) NULL,
    [Access]      [nvarchar](50)   NULL,
    [IfNotActive] [bit]            NOT NULL DEFAULT 0
);

CREATE TABLE [dbo].[UsersGroups] (
    [Id]      [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserId]  [int] NOT NULL REFERENCES [dbo].[cog_user] ([id]) ON DELETE CASCADE,
    [GroupId] [int] NOT NULL REFERENCES [dbo].[Groups] ([GroupId])
);

CREATE TABLE [GroupPermission] (
    [Id]             [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [GroupId]        [int] NOT NULL,
    [PermissionType] [int] NOT NULL,
    [Value]          [int] NOT NULL
);

-- Operator groups backed up and restored with the database, row 1 is the group of the administrators.
CREATE TABLE [SYS_GROUPS] (
    [ID]    [int]           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [NAME]  [nvarchar](30)  NOT NULL,
    [NOTES] [nvarchar](max) NULL
);

INSERT INTO [SYS_GROUPS] ([NAME], [NOTES]) VALUES (N'Administrators', N'');

CREATE TABLE [dbo].[UserSessions] (
    [UserId]     [int] NOT NULL,
    [Session]    [int] NOT NULL,
    [Refreshing] [bit] NOT NULL DEFAULT 0,
    [Leaving]    [bit] NOT NULL DEFAULT 0
);

CREATE TABLE [UserCustomer] (
    [Id]                 [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserIdentifier]     [int] NOT NULL,
    [CustomerIdentifier] [int] NULL,
    [AllSites]           [bit] NOT NULL DEFAULT 0
);

CREATE TABLE [UserPermission] (
    [Id]                   [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserIdentifier]       [int] NOT NULL,
    [CustomerIdentifier]   [int] NULL,
    [SiteIdentifier]       [int] NULL,
    [PermissionIdentifier] [int] NOT NULL,
    [Value]                [int] NOT NULL
);

-- Activity log and the user names it shows.
CREATE TABLE [userman] (
    [USER_ID]       [int]          NOT NULL PRIMARY KEY,
    [GBM_USER_NAME] [nvarchar](50) NULL
);

CREATE TABLE [actlog] (
    [LOG_ID]               [bigint]         IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [EVENT_DATE]           [datetime]       NOT NULL DEFAULT GETDATE(),
    [SOURCE_NAME]          [nvarchar](50)   NULL,
    [OWNER_USER_ID]        [int]            NULL,
    [ORIGINATOR_USER_NAME] [nvarchar](50)   NULL,
    [DATA_1]               [nvarchar](4000) NULL,
    [GROUP_ID]             [int]            NULL,
    [CUSTOMER_ID]          [int]            NOT NULL DEFAULT 0,
    [SITE_ID]              [int]            NULL,
    [DATA_2]               [nvarchar](4000) NULL
);

-- Application event log (069 DbLogEventStorage): rowid numbers the events in the order they are stored.
CREATE TABLE [log_events] (
    [rowid]           [bigint]           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [timestamp]       [bigint]           NOT NULL,
    [code]            [int]              NOT NULL,
    [severity]        [tinyint]          NOT NULL,
    [component]       [uniqueidentifier] NOT NULL,
    [object_index]    [int]              NOT NULL,
    [message]         [nvarchar](max)    NULL,
    [operator]        [nvarchar](50)     NULL,
    [task_identifier] [int]              NULL,
    [task]            [nvarchar](100)    NULL,
    [session_context] [uniqueidentifier] NULL
);

-- Customer sites with their panels, tags and contact persons (configuration customers view).
CREATE TABLE [dbo].[CrossTableCustomersTags] (
    [customerId] [int] NOT NULL,
    [tagId]      [int] NOT NULL
);

CREATE TABLE [dbo].[CrossTableCustomersContactPersons] (
    [customerId]      [int] NOT NULL,
    [contactPersonId] [int] NOT NULL
);

CREATE TABLE [dbo].[Panels] (
    [id]     [int] NOT NULL PRIMARY KEY REFERENCES [{0}].[DEVICES] ([ID]) ON DELETE CASCADE,
    [siteId] [int] NULL REFERENCES [dbo].[Sites] ([id])
);

-- Every device has its row here, whose site the customer editor sets.
CREATE TRIGGER [{0}].[DEVICES_Panels] ON [{0}].[DEVICES] AFTER INSERT AS
    SET NOCOUNT ON
    INSERT INTO [dbo].[Panels] ([id]) SELECT [ID] FROM inserted;

-- A panel's site under the names the GUI client and the customer editor read it by; the GUI client's
-- writes into SYS_SITE_PANEL set or clear the panel's site.
CREATE VIEW [SYS_SITE_PANEL] AS SELECT [siteId] AS [SITE_ID], [id] AS [PANEL_ID] FROM [dbo].[Panels] WHERE [siteId] IS NOT NULL;

CREATE TRIGGER [SYS_SITE_PANEL_Insert] ON [SYS_SITE_PANEL] INSTEAD OF INSERT AS
    SET NOCOUNT ON
    UPDATE [dbo].[Panels] SET [siteId] = inserted.[SITE_ID] FROM inserted WHERE [id] = inserted.[PANEL_ID];

CREATE TRIGGER [SYS_SITE_PANEL_Delete] ON [SYS_SITE_PANEL] INSTEAD OF DELETE AS
    SET NOCOUNT ON
    UPDATE [dbo].[Panels] SET [siteId] = NULL FROM deleted WHERE [id] = deleted.[PANEL_ID];

CREATE VIEW [dbo].[CrossTableSitesPanels] AS SELECT [siteId], [id] AS [panelId] FROM [dbo].[Panels] WHERE [siteId] IS NOT NULL;

CREATE TABLE [dbo].[CrossTableSitesCustomers] (
    [siteId]     [int] NOT NULL REFERENCES [dbo].[Sites] ([id]) ON DELETE CASCADE,
    [customerId] [int] NOT NULL REFERENCES [dbo].[Customers] ([id])
);

CREATE TABLE [dbo].[Tags] (
    [id]       [int]          IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [tag]      [nvarchar](50) NOT NULL,
    [archived] [bit]          NOT NULL DEFAULT 0
);

CREATE TABLE [dbo].[CrossTableSitesTags] (
    [id]     [int]          IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [siteId] [int]          NULL REFERENCES [dbo].[Sites] ([id]) ON DELETE CASCADE,
    [tag]    [nvarchar](50) NOT NULL
);

CREATE TABLE [dbo].[CrossTableSitesContactPersons] (
    [siteId]          [int] NOT NULL REFERENCES [dbo].[Sites] ([id]) ON DELETE CASCADE,
    [contactPersonId] [int] NOT NULL
);

-- Device configuration restore data of the service.
CREATE SCHEMA [Core];

CREATE TABLE [Core].[UDManagedConfigurations] (
    [BackupId]            [int]              IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [LogicalDeviceId]     [int]              NOT NULL,
    [TransactionDateTime] [datetime]         NOT NULL,
    [Identifier]          [uniqueidentifier] NULL,
    [GzData]              [varbinary](max)   NULL,
    [ParentBackupId]      [int]              NULL,
    [RestoreType]         [int]              NOT NULL
);

CREATE TABLE [Core].[UDBackupDataChunks] (
    [BackupId]    [int]             NOT NULL REFERENCES [Core].[UDManagedConfigurations] ([BackupId]) ON DELETE CASCADE,
    [SeqNbr]      [int]             NOT NULL,
    [RestoreType] [int]             NOT NULL,
    [GzData]      [varbinary](max)  NULL,
    CONSTRAINT [PK_UDBackupDataChunks] PRIMARY KEY ([BackupId], [SeqNbr])
);

-- USB drive partitions of the communication service.
CREATE TABLE [UsbPartitions] (
    [idUsbPartition] [int] NOT NULL PRIMARY KEY,
    [idUsbDriveUnit] [int] NULL
);

-- Customers and contact persons of the configuration customers view. Its customer list reads the customers
-- under their older names.
CREATE VIEW [Kunder] AS SELECT [id] AS [Kunde_ID], [name] AS [Fornavn] FROM [Customers];

CREATE TABLE [KoppKontaktperson] (
    [Id]            [int]            IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RegistrկrałId] [int]            NULL,
    [RegDatum]      [datetime]       NULL,
    [AnvSignatur]   [nvarchar](50)   NULL,
    [Nummer]        [int]            NULL,
    [Namn]          [nvarchar](50)   NULL,
    [Telefon]       [nvarchar](50)   NULL,
    [Mobil]         [nvarchar](50)   NULL,
    [Fax]           [nvarchar](50)   NULL,
    [EPost]         [nvarchar](50)   NULL,
    [Anteckning]    [nvarchar](4000) NULL
);

CREATE TABLE [RalleniaContactPersonTags] (
    [RalleniaKoppContactPersonId] [int] NOT NULL REFERENCES [KoppKontaktperson] ([Id]) ON DELETE CASCADE,
    [RalleniaTagsId]              [int] NOT NULL
);

-- Scheduler task executions, activators, panels and run log.
CREATE SCHEMA [Tasks];

CREATE SCHEMA [Panels];

CREATE SCHEMA [Log];

CREATE TABLE [Tasks].[Executions] (
    [Id]     [bigint]   IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date]   [datetime] NULL,
    [TaskId] [bigint]   NOT NULL,
    [Status] [int]      NOT NULL
);

CREATE TABLE [Tasks].[Activators] (
    [TaskId]   [bigint] NOT NULL,
    [PanelId]  [int]    NOT NULL,
    [TaskType] [int]    NOT NULL
);

CREATE TABLE [Panels].[Panel] (
    [PanelId] [int]          NOT NULL PRIMARY KEY,
    [Code]    [nvarchar](16) NULL
);

CREATE TABLE [Log].[StatusEvents] (
    [ExecutionIdentifier] [uniqueidentifier] NOT NULL,
    [Timestamp]           [datetime]         NOT NULL,
    [EventName]           [nvarchar](50)     NOT NULL,
    [DeviceId]            [int]              NULL
);

CREATE TABLE [AlarmPanel] (
    [Id]           [int]              NOT NULL PRIMARY KEY,
    [PanelName]    [nvarchar](50)     NULL,
    [PanelCode]    [nvarchar](16)     NULL,
    [SiteName]     [nvarchar](50)     NULL,
    [Type]         [int]              NULL,
    [CustomerName] [nvarchar](50)     NULL,
    [PanelHwId]    [uniqueidentifier] NULL
);

CREATE TABLE [SchedulerTask] (
    [PanelDevice] [int] NULL
);

CREATE TABLE [tasks] (
    [tskNumber]        [bigint]           IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [tskName]          [nvarchar](256)    NOT NULL,
    [tskDescription]   [nvarchar](max)    NULL,
    [dtterror]         [datetime]         NULL,
    [tskEnabled]       [bit]              NOT NULL DEFAULT 1,
    [tskSource]        [nvarchar](256)    NULL,
    [tskAuthor]        [nvarchar](256)    NULL,
    [tskVersion]       [nvarchar](50)     NULL,
    [tskType]          [int]              NOT NULL,
    [tskPluginType]    [uniqueidentifier] NOT NULL,
    [tskDocumentation] [nvarchar](max)    NULL,
    [autoDelete]       [bit]              NOT NULL DEFAULT 0
);

CREATE TABLE [taskTriggers] (
    [trgNumber]         [bigint]   IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [tskNumber]         [bigint]   NOT NULL,
    [trgStartDate]      [datetime] NOT NULL,
    [trgEndDate]        [datetime] NOT NULL,
    [trgEnabled]        [bit]      NOT NULL,
    [trgType]           [int]      NOT NULL,
    [trgEnabledEndDate] [bit]      NOT NULL
);

CREATE TABLE [taskTriggerMonths] (
    [trgNumber] [bigint] NOT NULL,
    [trgMonth]  [int]    NOT NULL
);

CREATE TABLE [taskTriggerWeekDays] (
    [trgNumber]  [bigint] NOT NULL,
    [trgWeekDay] [int]    NOT NULL
);

CREATE TABLE [taskTriggerMonthDays] (
    [trgNumber] [bigint] NOT NULL,
    [trgDay]    [int]    NOT NULL
);

CREATE TABLE [taskActions] (
    [tskNumber]     [bigint]         NOT NULL,
    [actNumber]     [int]            NOT NULL,
    [actPosition]   [int]            NOT NULL,
    [actParameters] [varbinary](max) NULL
);

CREATE TABLE [taskProcesses] (
    [tskNumber]    [bigint]        NOT NULL,
    [prcPanelId]   [nvarchar](16)  NULL,
    [prcPanelType] [nvarchar](256) NULL,
    [prcDbId]      [int]           NULL
);

CREATE TABLE [requiredActions] (
    [ActionId]     [int]      NOT NULL,
    [DeviceId]     [int]      NOT NULL,
    [Status]       [int]      NOT NULL,
    [LastExecTime] [datetime] NULL
);

CREATE TABLE [autoDelete] (
    [tskNumber] [bigint]        NOT NULL,
    [tskName]   [nvarchar](256) NULL
);

CREATE TABLE [runnedTasksLog] (
    [database_connection_id] [uniqueidentifier] NULL,
    [connection_id]          [uniqueidentifier] NULL,
    [log_message_code]       [int]              NULL,
    [log_message]            [nvarchar](4000)   NULL
);

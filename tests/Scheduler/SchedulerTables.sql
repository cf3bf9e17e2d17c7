-- The scheduler's task tables (066 Scheduler.Config: Task, Properties.Resources), asked for in the
-- application script (setup-requests.md). [tasks] replaces the script's two-column table: the
-- task id is an identity, read back with SCOPE_IDENTITY().
DROP TABLE IF EXISTS [tasks];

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

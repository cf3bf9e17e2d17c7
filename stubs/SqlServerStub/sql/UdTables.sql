-- The tables InstallStandalone (056 MsSqlUtilities: InstallUdPluginsTable, InstallUdDevicesTable)
-- creates in code before it runs the application script, in plain T-SQL for the script runner of
-- the stand-in ({0} is the schema name, "UD"). Plug-in rows are added when a plug-in is installed.
CREATE TABLE [{0}].[PLUGINS] (
    [ID]      [tinyint]          NOT NULL,
    [CLASS]   [uniqueidentifier] NOT NULL,
    [VERSION] [nvarchar](50)     NULL,
    [CONTEXT] [nvarchar](40)     NOT NULL,
    [DBNAME]  [nvarchar](40)     NOT NULL,
    CONSTRAINT [PK_PLUGINS] PRIMARY KEY ([ID]),
    CONSTRAINT [UQ_PLUGINS] UNIQUE ([CLASS] ASC)
);

CREATE TABLE [{0}].[DEVICES] (
    [ID]                 [int] IDENTITY(1,1) NOT NULL,
    [TYPE]               [tinyint]           NOT NULL,
    [DISPLAYED_NAME]     [nvarchar](50)      NULL,
    [LOCATION]           [nvarchar](50)      NULL,
    [NOTES]              [text]              NULL,
    [CONNECT_PARAMETERS] [VARBINARY](256),
    CONSTRAINT [PK_DEVICES] PRIMARY KEY ([ID])
);

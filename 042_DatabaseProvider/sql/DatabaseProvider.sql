-- Tables 042_DatabaseProvider itself reads and writes (plain T-SQL).
-- Sessions: the session log (SessionRepository). PluginVersions: VERSION and application CONTEXT
-- of each plug-in class (MetadataStore). DatabaseCatalog: the UID the database is given here
-- (DatabaseCatalog.Uid), which the service and its clients compare.
CREATE TABLE [dbo].[Sessions] (
    [session_id] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [start_time] [datetime] NOT NULL DEFAULT GETDATE(),
    [type] [tinyint] NOT NULL,
    [work] [nvarchar](4000) NOT NULL,
    [status] [int] NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[PluginVersions] (
    [CLASS] [uniqueidentifier] NOT NULL PRIMARY KEY,
    [VERSION] [nvarchar](50) NULL,
    [CONTEXT] [nvarchar](40) NOT NULL
)
GO
CREATE TABLE [dbo].[DatabaseCatalog] (
    [Uid] [uniqueidentifier] NOT NULL
)
GO
INSERT INTO [dbo].[DatabaseCatalog] ([Uid]) VALUES (NEWID())
GO

-- AtsClassicSetup database, first version: the tables the Classic (024-029) plug-in SQL uses, with the columns it names.
-- Every statement ends with a semicolon: the installer runs the script statement by statement.

CREATE TABLE [t_Panel] (
    [P_Acct] [nvarchar](255) NULL,
    [Panel_Code] [nvarchar](255) NULL,
    [Version] [nvarchar](255) NULL
);

CREATE TABLE [diagnostics] (
    [diagnosticat] [nvarchar](255) NULL,
    [maindeltat] [nvarchar](255) NULL,
    [minideltat] [nvarchar](255) NULL,
    [description] [nvarchar](255) NULL,
    [executedin_diagaddon] [nvarchar](255) NULL,
    [testpwrmaxloadat] [nvarchar](255) NULL,
    [testpwrfullreportat] [nvarchar](255) NULL,
    [testpwrmaxloadsuppt] [nvarchar](255) NULL,
    [testpwrfullreportsuppt] [nvarchar](255) NULL,
    [testpwrmvmaxloadsuppt] [nvarchar](255) NULL,
    [testpwrshrtcircsuppt] [nvarchar](255) NULL,
    [testpwrshrtcircmv] [nvarchar](255) NULL,
    [testpwreqrepairfirmware] [nvarchar](255) NULL,
    [testpwraussuppt] [nvarchar](255) NULL,
    [panelinstallat] [nvarchar](255) NULL,
    [testat] [nvarchar](255) NULL
);

CREATE TABLE [controlpanels2] (
    [DefaultVarValueAT] [nvarchar](255) NULL,
    [controlpanels2id] [int] NULL
);

CREATE TABLE [panelinstall] (
    [hwversionat] [nvarchar](255) NULL,
    [panelinstallat] [nvarchar](255) NULL
);

CREATE TABLE [panelhwversion] (
    [panelversion] [nvarchar](255) NULL,
    [facthwversionat] [nvarchar](255) NULL
);

CREATE TABLE [PNLDATA] (
    [ID] [int] NULL,
    [defined_model] [nvarchar](255) NULL
);

CREATE TABLE [ENVMEN] (
    [ID] [int] NULL,
    [matched_word_id] [int] NULL
);

CREATE TABLE [PANEL] (
    [PANEL_NAME] [nvarchar](255) NULL,
    [PANEL_MODEL] [nvarchar](255) NULL,
    [FIRMWARE_VERSION] [nvarchar](255) NULL,
    [SERIAL_NUMBER] [nvarchar](255) NULL,
    [OEM_TYPE] [int] NULL,
    [LOC_ID01] [nvarchar](255) NULL,
    [LOC_ID02] [nvarchar](255) NULL,
    [LOC_ID03] [nvarchar](255) NULL,
    [LOC_ID04] [nvarchar](255) NULL,
    [LOC_ID05] [nvarchar](255) NULL,
    [LOC_ID06] [nvarchar](255) NULL,
    [LOC_ID07] [nvarchar](255) NULL,
    [LOC_ID08] [nvarchar](255) NULL,
    [LOC_ID09] [nvarchar](255) NULL,
    [PANEL_ID] [int] NULL,
    [MEMORY_MODEL] [nvarchar](255) NULL,
    [ID] [int] NULL,
    [FIRMWARE] [nvarchar](255) NULL
);

CREATE TABLE [CSM_BELL_MODELS] (
    [MODEL] [int] NULL,
    [ACC_CD] [nvarchar](255) NULL
);

-- The panel event log that 029’s log view (Classic.Log.LogControl) lists, filters, reports and purges.
CREATE TABLE [PANELEVENTS] (
    [ID] [int] NULL,
    [PANID] [int] NULL,
    [EVT_TIME] [datetime] NULL,
    [EVT_TYPE_ID] [int] NULL,
    [EVB_TYPE_ID] [int] NULL,
    [EVT_ID1] [int] NULL,
    [EVT_DATA1] [nvarchar](255) NULL,
    [EVT_ID2] [int] NULL,
    [EVT_DATA2] [nvarchar](255) NULL,
    [EVT_ID3] [int] NULL,
    [EVT_DATA3] [nvarchar](255) NULL,
    [EVT_ID4] [int] NULL,
    [EVT_DATA4] [nvarchar](255) NULL,
    [EVT_ID5] [int] NULL,
    [EVT_DATA5] [nvarchar](255) NULL,
    [SERVER_TIME] [datetime] NULL,
    [MISC_DATA] [nvarchar](255) NULL
);


namespace ZENBEZA.Config
{
    /// <summary>
    /// Names of the family's localized texts that are looked up by enum member
    /// (CultureResources.GetString(TextResEnum)).
    /// </summary>
    public enum TextResEnum
    {
        ColumnData,
        ColumnDesc,
        ColumnEmployee,
        ColumnId,
        ColumnModule,
        ColumnSource,
        ColumnStatus,
        ColumnTime,
        ControlPanelEnum,
        EventLogClearEventLogMenu,
        EventLogClipboardEventLogMenu,
        EventLogEportExportedBy,
        EventLogExportAllEventLogMenu,
        EventLogExportDates,
        EventLogExportExportedOn,
        EventLogExportMsgClear,
        EventLogExportName,
        EventLogExportSearchCriteria,
        EventLogExportTheFilteredEventLogMenu,
        EventLogExportTimeZoneInfo,
        EventLogExportTitle,
        SimpleCommandError,
        ToolStipDateEndHint,
        ToolStripAccCodeBoxHint,
        ToolStripDateStartHint,
        ToolStripFilterCategory,
        ToolStripFilterCategoryAll,
        ToolStripFilterParamAll,
        ToolStripFilterType,
        ToolStripFilterTypeAll,
        ToolStripFilterTypeParam,
        ToolStripRefreshHint,
        ToolStripSmStatusBoxHint,
    }

    /// <summary>
    /// Card number presentations: ddddd is the basic ".site.card" form, HH_AAAAA the extended
    /// dotted-bytes form.
    /// </summary>
    public enum Format
    {
        ddddd = 0,
        HH_AAAAA = 1,
    }
}

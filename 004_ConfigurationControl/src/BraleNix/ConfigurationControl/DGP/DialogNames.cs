// Names BasePropertyForm uses that exist in no part, written from its calls: the culture-resource names of its two
// button captions and the statement that marks a panel type's table as changed by the user (SaveExpandedPanelType).

/// <summary>
/// Culture-resource names of BasePropertyForm's button captions: each value is its own name, looked up through
/// CultureResources.
/// </summary>
internal static class StringConstants
{
    internal const string BEDI0909 = "BEDI0909";
    internal const string BEDI0910 = "BEDI0910";
}

/// <summary>
/// The user-modification mark of a panel-type record ({0} the table, {1} the record id), after ZENBEZA 036's
/// WriteMLogData.
/// </summary>
internal static class ModifyDevices
{
    internal const string REPLICATION_STATEMENT_UPDATE_TABLE_VALUE = "UPDATE {0} SET last_user_modification = 4 WHERE id = {1}";
}

/// <summary>
/// The two panel-type tables BasePropertyForm writes its dependent values to (Num05 in the levels table, the
/// others in the passive table).
/// </summary>
internal static class ModifyProperty
{
    internal const string TABLE_TYPEDATA_SCALES = "panel_type_levels_2_8";
    internal const string EXPANDED_TYPEDATA_TABLE = "panel_type_passive";
}

/// <summary>
/// Names and statements of the panel event table (EVENT, as the event search reads it). The
/// column names double as the names of their enum definitions.
/// </summary>
internal static class EventLogTable
{
	internal static class LogTable
	{
		internal const string FullTableName = "EVENT";
	}

	internal static class LogColumns
	{
		internal const string Id = "Id";
		internal const string TypeId = "EventTypeId";
		internal const string Source = "Source";
		internal const string State = "State";
		internal const string DeviceId = "PanelId";
		internal const string EventTime = "Time";
	}

	/// <summary>
	/// Ids of a panel's events up to a time (the purge's optional export).
	/// </summary>
	internal const string FilterForIdAllEvents = "SELECT Id FROM EVENT WHERE PanelId = @PanelId AND Time <= @Time ORDER BY Time DESC";

	/// <summary>
	/// Deletes a panel's events up to a time.
	/// </summary>
	internal const string DeleteForTime = "DELETE FROM EVENT WHERE PanelId = @PanelId AND Time <= @Time";
}

/// <summary>
/// Queries on the panel configuration tables.
/// </summary>
internal static class GeneralQueries
{
	internal static class PanelConfig
	{
		/// <summary>
		/// The panel's time zone: offset, daylight-saving start month and week, end month and week,
		/// and whether the panel keeps UTC; {0} is the panel id (the setup script's panel table).
		/// </summary>
		internal const string SelectTime = "SELECT TimeOffset, DstStartMonth, DstStartWeek, DstEndMonth, DstEndWeek, IsUtc FROM [panel] WHERE panelid = {0}";
	}
}

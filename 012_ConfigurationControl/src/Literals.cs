using System.Resources;

/// <summary>
/// The door-group schedule's SQL texts and parameter names. Their resources are not in the tree:
/// an empty table is embedded, so every text reads as null and the schedule stops at its first
/// query.
/// </summary>
internal static class Literals
{
	private static readonly ResourceManager Texts = new ResourceManager("EvteTix.ConfigurationControl.Literals", typeof(Literals).Assembly);

	internal static class DbQuery
	{
		internal static string SelectFromDoorGroupsVW => Texts.GetString("SelectFromDoorGroupsVW");
		internal static string SelectDoorsCompanyDevices => Texts.GetString("SelectDoorsCompanyDevices");
	}

	internal static class Query
	{
		internal static string DeleteDoorGroupDoorsSchedules => Texts.GetString("DeleteDoorGroupDoorsSchedules");
		internal static string UpdateCommandTotalOperations => Texts.GetString("UpdateCommandTotalOperations");
		internal static string UpdateCommandRevalidateDoorGroups => Texts.GetString("UpdateCommandRevalidateDoorGroups");
	}

	internal static class DbParameter
	{
		internal static string IdCommand => Texts.GetString("IdCommand");
	}

	internal static class Param
	{
		internal static string IdDoor => Texts.GetString("IdDoor");
		internal static string IdDoorGroup => Texts.GetString("IdDoorGroup");
		internal static string ScheduleId => Texts.GetString("ScheduleId");
	}
}

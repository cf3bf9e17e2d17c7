namespace Scheduler.Config
{
	/// <summary>
	/// The writer's parameter names (the columns they fill, without the '@').
	/// </summary>
	internal static class ParameterNames
	{
		internal const string TaskID = "tskNumber";
		internal const string TaskName = "tskName";
		internal const string TaskDescription = "tskDescription";
		internal const string TaskDate = "dtterror";
		internal const string TaskEnabled = "tskEnabled";
		internal const string TaskSource = "tskSource";
		internal const string TaskAuthor = "tskAuthor";
		internal const string TaskVersion = "tskVersion";
		internal const string TaskType = "tskType";
		internal const string TaskPluginType = "tskPluginType";
		internal const string TaskDocumentation = "tskDocumentation";
		internal const string ActionID = "actNumber";
		internal const string PanelId = "prcPanelId";
		internal const string PanelType = "prcPanelType";
		internal const string DbId = "prcDbId";
		internal const string TaskTriggerID = "trgNumber";
		internal const string TaskTriggerStartDate = "trgStartDate";
		internal const string TaskTriggerEndDate = "trgEndDate";
		internal const string TaskTriggerEnabledEndDate = "trgEnabledEndDate";
		internal const string TaskTriggerDay = "trgDay";
	}
}

using UdPluginApi.Data;

namespace OperatorManager
{
    /// <summary>
    /// Activity log action types of the operator manager's operations, as <see cref="ActivityEvent"/>
    /// takes them (the <see cref="ActivityType"/> codes).
    /// </summary>
    internal static class ActivityCategory
    {
        internal const int EditOperator = (int)ActivityType.modifyOperator;
        internal const int AddOperator = (int)ActivityType.createOperator;
        internal const int DeleteOperator = (int)ActivityType.deleteOperator;
        internal const int ActivityLogCleanup = (int)ActivityType.activityCleanup;
        internal const int ClosingOperatorManager = (int)ActivityType.logOutOperator;
    }
}

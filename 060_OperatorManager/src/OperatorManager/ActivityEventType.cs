using UdPluginApi.Data;

namespace OperatorManager
{
    /// <summary>
    /// Activity log action types of the operator manager's sessions, as <see cref="ActivityEvent"/>
    /// takes them (the <see cref="ActivityType"/> codes).
    /// </summary>
    internal static class ActivityEventType
    {
        /// <summary>
        /// An operator started the operator manager.
        /// </summary>
        internal const int Usage = (int)ActivityType.loginToOperator;
    }
}

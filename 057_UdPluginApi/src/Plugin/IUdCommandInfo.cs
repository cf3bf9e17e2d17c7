/*
 * Describes a command: id, sync flag, text, hint, what it is enabled for, whether deactivation is
 * needed, and its simple and complex permissions.
 */
using UdPluginApi.Data;

namespace UdPluginApi.Plugin
{
    public interface IUdCommandInfo
    {
        int Identifier { get; }
        bool IsSync { get; }
        string Text { get; }
        string Hint { get; }
        bool Process { get; }
        bool IconEnabled { get; }
        bool SchedulerEnabled { get; }
        bool DeactivationRequired { get; }
        UdPermissionType Permission { get; }
        UdComplexPermission ComplexPermissions { get; }
    }
}

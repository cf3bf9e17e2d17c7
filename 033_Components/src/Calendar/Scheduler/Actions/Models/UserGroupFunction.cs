/*
 * Lists the user-group functions, with None as the default value.
 */
namespace Components.Calendar.Scheduler.Actions.Models
{
    public enum UserGroupFunction
    {
        None,
        PrivilegeControlPeriod,
        AreaAccessAllowedPeriod
    }
}

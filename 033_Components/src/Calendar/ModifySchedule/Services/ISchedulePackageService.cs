/*
 * Builds a SchedulePackage from a ModifyScheduleInteraction.
 */
namespace Components.Calendar.ModifySchedule.Services
{
    public interface ISchedulePackageService
    {
        SchedulePackage FromInteraction(ModifyScheduleInteraction interaction);
    }
}

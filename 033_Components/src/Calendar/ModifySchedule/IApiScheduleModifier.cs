/*
 * Contract for screens that load from and save into a SchedulePackage.
 */
namespace Components.Calendar.ModifySchedule
{
    public interface IApiScheduleModifier
    {
        void LoadFrom(SchedulePackage requestedSchedulePackage);

        void SaveTo(SchedulePackage schedulePackage);
    }
}

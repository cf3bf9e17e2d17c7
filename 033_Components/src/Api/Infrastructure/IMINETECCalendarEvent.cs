/*
 * Calendar backend contract that reads action metadata, schedule limits, int-keyed schedules and
 * special-day calendars, and inserts, modifies or deletes schedules and special days, with each
 * change returning a bool result.
 */
namespace Components.Api.Infrastructure
{
    using System.Collections.Generic;
    using Models;

    public interface IMINETECCalendarEvent
    {
        Dictionary<int, ActionInfo> GetActionInfo();

        ScheduleInfo GetScheduleInfo();

        Dictionary<int, Schedule> GetSchedules();

        bool DeleteSchedule(int key);

        bool InsertSchedule(Schedule schedule);

        bool ModifySchedule(int key, Schedule schedule);

        bool DeleteSpecialDay(int key);

        bool InsertSpecialDay(int index, string name);

        List<SpecialDayCalendar> GetSpecialDayCalendar();

        bool ModifySpecialDayCalendar(SpecialDayCalendar specialDay);
    }
}

/*
 * Wraps the external schedule API that the calendar components use. It exposes capacity limits,
 * special days, actions, filters and descriptions, and it can add, edit or remove schedules,
 * actions, special days and calendar entries. Some methods, such as BuildNewSchedule and
 * BuildNewAction, only build objects, while others, such as AddSchedule and EditSchedule, write
 * them.
 */
using Components.Api;
using Components.Api.Models;
using Components.Framework.AtsApiIntegration.Models;
using System.Collections.Generic;

namespace Components.Framework.AtsApiIntegration
{
    internal interface IMinetecApiService
    {
        /// <summary>
        /// These read-only maxima are fixed capacities that the implementation reports.
        /// </summary>
        int ScheduleMax { get; }
        int ActionMax { get; }
        int TimeFrameMax { get; }
        int SpecialDaysMax { get; }
        /// <summary>
        /// Pairs an int key with a string name for each special day.
        /// </summary>
        IEnumerable<KeyValuePair<int, string>> ExistingSpecialDays { get; }
        /// <summary>
        /// Check this before use, because the other members depend on a configured API.
        /// </summary>
        bool IsConfigured { get; }

        Schedule GetSchedule(int index);
        IEnumerable<SpecialDayCalendar> GetSpecialDayCalendar();
        string ActionTypeDescription(KnownActionTypes actionType);
        IEnumerable<ActionType> AllActionTypes();
        string FunctionDescription(int functionId);
        string Parameter1Description(int functionId, int parameterId);
        Schedule BuildNewSchedule();
        /// <summary>
        /// Mutating calls return a bool that reports their outcome and do not throw it to the
        /// caller.
        /// </summary>
        bool AddSchedule(Schedule schedule);
        bool EditSchedule(Schedule schedule);
        IEnumerable<Filter> GetFilters();
        IEnumerable<ActionInfo> AllActions();
        /// <summary>
        /// Takes the schedule the new action is built for.
        /// </summary>
        Action BuildNewAction(Schedule schedule);
        IEnumerable<Schedule> GetSchedules();
        /// <summary>
        /// Nullable result, so callers must handle the case where no index is returned.
        /// </summary>
        int? GetEmptyScheduleIndex();
        /// <summary>
        /// Nullable result, so an added special day may produce no index.
        /// </summary>
        int? AddSpecialDay(string name);
        string Parameter2Description(int functionId, int parameterId);
        bool RemoveActionFromSchedule(int scheduleId, int actionId);
        bool RemoveSpecialDayFromSchedule(int scheduleId, int specialDayId);
        int? GetEmptySpecialDayIndex();
        bool ModifySpecialDay(int index, string name);
        bool ModifySpecialDayCalendar(SpecialDayCalendar specialDayCalendar);
        /// <summary>
        /// The calendar methods work on a range given by fromDate and toDate.
        /// </summary>
        bool RemoveSpecialDaysFromCalendar(System.DateTime fromDate, System.DateTime toDate);
        bool SetSpecialDayInCalendar(int specialDayIndex, System.DateTime fromDate, System.DateTime toDate);
        bool ChangeRecurrencyOfSpecialDaysInCalendar(bool recurrency, System.DateTime fromDate, System.DateTime toDate);
        SpecialDayInSingleDay GetSpecialDayInCalendar(System.DateTime date);
        string GetSpecialDayName(int specialDay);
        IEnumerable<int> SpecialDaysInDates(System.DateTime fromDate, System.DateTime toDate);
        KnownActionTypes GetActionType(int functionId);
        bool RemoveSchedule(int index);
        bool RemoveSpecialDay(int index);
        int GetFunctionMaxParam(int functionId);
        int GetFunctionMaxSubParam(int functionId);

        /// <summary>
        /// Gives the parameter view type for a function id, which matches the ViewType that the
        /// object screen exposes.
        /// </summary>
        KnownParameterTypes GetFunctionViewType(int functionId);
    }
}

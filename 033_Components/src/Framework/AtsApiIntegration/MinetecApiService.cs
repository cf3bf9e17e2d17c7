/*
 * Wraps IMINETECCalendarEvent in a lazily filled, in-memory cache of schedules, schedule limits,
 * action info, special-day names and the special-day calendar. Each cache field starts null and is
 * loaded by its Ensure method on first use; reads are then answered from memory. Most write
 * methods call the backend first and update the cache and publish an event through eventAggregator
 * only when that call succeeds. Backend calls wrapped in IgnoreExceptions turn any exception into
 * null, false or 0, so a failed load leaves its field null and is tried again on the next access.
 * Action types and function descriptions are derived from the action info, and special-day names
 * share one dictionary instance with the schedule info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.Api;
using Components.Api.Infrastructure;
using Components.Api.Models;
using Components.Calendar;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.AtsApiIntegration.Models;
using Components.Framework.AtsApiIntegration.Notifications;
using Components.Framework.Extensions;
using Components.Framework.Infrastructure;
using Components.Framework.Notifications;

namespace Components.Framework.AtsApiIntegration
{
	internal sealed class MinetecApiService : IMinetecApiService
	{
		/// <summary>
		/// Backend for every read and write this class makes.
		/// </summary>
		private readonly IMINETECCalendarEvent minetecCalendarEvent;
		private readonly IEventAggregator eventAggregator;
		private readonly ITimeService timeService;

		/// <summary>
		/// Each cache field below stays null until loaded; a null field means not yet loaded or the
		/// last load threw.
		/// </summary>
		private Dictionary<int, Models.ActionType> actionTypes;
		/// <summary>
		/// Built from actionsInfo by FunctionDescription the first time action info is available.
		/// </summary>
		private Dictionary<int, string> functionTypes;
		private Dictionary<int, Schedule> schedules;
		private ScheduleInfo scheduleInfo;
		private Dictionary<int, ActionInfo> actionsInfo;
		private IList<Models.Filter> filters;
		/// <summary>
		/// The same dictionary instance as scheduleInfo.SpecialDays once EnsureSpecialDaysLoaded
		/// has run, so changes here are visible through both.
		/// </summary>
		private Dictionary<int, string> specialDays;
		/// <summary>
		/// Reset to null after a failed calendar write, so the next access reloads it from the
		/// backend.
		/// </summary>
		private List<SpecialDayCalendar> specialDayCalendar;

		public MinetecApiService(IMINETECCalendarEvent minetecCalendarEvent, IEventAggregator eventAggregator, ITimeService timeService)
		{
			this.minetecCalendarEvent = minetecCalendarEvent;
			this.eventAggregator = eventAggregator;
			this.timeService = timeService;
		}

		public bool IsConfigured
		{
			// If action info fails to load, calling Any on the null result throws inside the
			// lambda, and IgnoreExceptions turns that into false.
			get { return IgnoreExceptions(() => EnsureActionInfoLoaded().Any()); }
		}

		public int ScheduleMax
		{
			// If schedule info is null, the null dereference inside the lambda is caught, so this
			// and the next three limits read as 0.
			get { return IgnoreExceptions(() => EnsureScheduleInfoLoaded().ScheduleMax); }
		}

		public int ActionMax
		{
			get { return IgnoreExceptions(() => EnsureScheduleInfoLoaded().ActionMax); }
		}

		public int TimeFrameMax
		{
			get { return IgnoreExceptions(() => EnsureScheduleInfoLoaded().TimeFrameMax); }
		}

		public int SpecialDaysMax
		{
			get { return IgnoreExceptions(() => EnsureScheduleInfoLoaded().SpecialDaysMax); }
		}

		public IEnumerable<KeyValuePair<int, string>> ExistingSpecialDays => EnsureSpecialDaysLoaded().EmptyWhenNull();

		public IEnumerable<SpecialDayCalendar> GetSpecialDayCalendar()
		{
			return EnsureSpecialDayCalendarLoaded().EmptyWhenNull();
		}

		/// <summary>
		/// This backend call is not wrapped in IgnoreExceptions, so its exceptions reach the
		/// caller. On success the cached entry with the same Index is replaced by the given object.
		/// </summary>
		public bool ModifySpecialDayCalendar(SpecialDayCalendar specialDayCalendar)
		{
			var cache = EnsureSpecialDayCalendarLoaded();

			var result = minetecCalendarEvent.ModifySpecialDayCalendar(specialDayCalendar);
			if (result)
			{
				cache.RemoveAll(x => x.Index == specialDayCalendar.Index);
				cache.Add(specialDayCalendar);
				eventAggregator.Publish(new SpecialDayAddedOrModifiedEvent(specialDayCalendar.Index, SpecialDayAddedOrModifiedEvent.SpecialDayModificationType.Edited));
			}
			return result;
		}

		public string ActionTypeDescription(KnownActionTypes actionType)
		{
			var cachedActionTypes = EnsureActionTypesLoaded();
			if (cachedActionTypes == null || !cachedActionTypes.ContainsKey((int) actionType))
			{
				return string.Empty;
			}
			return cachedActionTypes[(int) actionType].DisplayName;
		}

		public IEnumerable<Models.ActionType> AllActionTypes()
		{
			return EnsureActionTypesLoaded().Values;
		}

		/// <summary>
		/// The index-to-description map is built only once action info has loaded; until then the
		/// method returns an empty string and tries again on the next call.
		/// </summary>
		public string FunctionDescription(int functionId)
		{
			if (functionTypes == null)
			{
				var cachedActions = EnsureActionInfoLoaded();
				if (cachedActions == null)
				{
					return string.Empty;
				}
				functionTypes = cachedActions
					.EmptyWhenNull()
					.ToDictionary(x => x.Key, x => x.Value.Description);
			}

			string result;
			if (functionTypes.TryGetValue(functionId, out result))
			{
				return result;
			}
			return string.Empty;
		}

		/// <summary>
		/// Looks up the function first and then the parameter in its Param1 map. A missing function
		/// or parameter gives an empty string. Parameter2Description does the same with Param2.
		/// </summary>
		public string Parameter1Description(int functionId, int parameterId)
		{
			var cachedActions = EnsureActionInfoLoaded();
			if (cachedActions == null)
			{
				return string.Empty;
			}
			ActionInfo functionFromActions;
			if (!cachedActions.TryGetValue(functionId, out functionFromActions))
			{
				return string.Empty;
			}
			string param1Description;
			if (functionFromActions.Param1.TryGetValue(parameterId, out param1Description))
			{
				return param1Description;
			}
			return string.Empty;
		}

		public string Parameter2Description(int functionId, int parameterId)
		{
			var cachedActions = EnsureActionInfoLoaded();
			if (cachedActions == null)
			{
				return string.Empty;
			}
			ActionInfo functionFromActions;
			if (!cachedActions.TryGetValue(functionId, out functionFromActions))
			{
				return string.Empty;
			}
			string param2Description;
			if (functionFromActions.Param2.TryGetValue(parameterId, out param2Description))
			{
				return param2Description;
			}
			return string.Empty;
		}

		public IEnumerable<Models.Filter> GetFilters()
		{
			// The filters are built once from scheduleInfo. If that failed to load, an empty list
			// is returned and building is tried again on the next call.
			if (filters == null)
			{
				var loadedScheduleInfo = EnsureScheduleInfoLoaded();
				if (loadedScheduleInfo == null)
				{
					return Enumerable.Empty<Models.Filter>();
				}
				filters = loadedScheduleInfo
					.Filters
					.EmptyWhenNull()
					.Select(s => new Models.Filter
					{
						Id = s.Key,
						Name = s.Value,
					})
					.ToList();
			}
			return filters;
		}

		public IEnumerable<Schedule> GetSchedules()
		{
			return EnsureSchedulesLoaded()
				.EmptyWhenNull()
				.Select(s => s.Value);
		}

		/// <summary>
		/// Takes the lowest free index from GetEmptySpecialDayIndex, stores the name through the
		/// backend, and only then caches it and publishes Added. It returns null when every index
		/// is taken or the insert fails or throws.
		/// </summary>
		public int? AddSpecialDay(string name)
		{
			//find empty index in special day list
			var freeIndex = GetEmptySpecialDayIndex();
			if(freeIndex == null)
			{
				return null;
			}
			var success = IgnoreExceptions(() => minetecCalendarEvent.InsertSpecialDay(freeIndex.Value, name));
			if (success)
			{
				// Not null here: a free index exists only when SpecialDaysMax is above 0, which
				// requires the schedule info and therefore the special-day map to have loaded.
				EnsureSpecialDaysLoaded()[freeIndex.Value] = name;

				var e = new SpecialDayAddedOrModifiedEvent(freeIndex.Value, SpecialDayAddedOrModifiedEvent.SpecialDayModificationType.Added);
				eventAggregator.Publish(e);
				return freeIndex.Value;
			}
			return null;
		}

		/// <summary>
		/// Only indexes already in the cache can be renamed. InsertSpecialDay overwrites the
		/// existing entry, its return value is ignored, and success means only that the call did
		/// not throw.
		/// </summary>
		public bool ModifySpecialDay(int index, string name)
		{
			var cachedSpecialDays = EnsureSpecialDaysLoaded();
			if (!cachedSpecialDays.ContainsKey(index))
			{
				return false;
			}
			var success = IgnoreExceptions(() =>
			{
				minetecCalendarEvent.InsertSpecialDay(index, name);
				return true;
			});

			if (!success)
			{
				return false;
			}
			cachedSpecialDays[index] = name;

			var e = new SpecialDayAddedOrModifiedEvent(index, SpecialDayAddedOrModifiedEvent.SpecialDayModificationType.Edited);
			eventAggregator.Publish(e);
			return true;
		}

		/// <summary>
		/// Indexes are 1-based up to and including SpecialDaysMax. Example: used {1,2,4} with a
		/// maximum of 5 gives 3. With a maximum of 0 the loop never runs, so the result is null.
		/// </summary>
		public int? GetEmptySpecialDayIndex()
		{
			var loadedSpecialDays = EnsureSpecialDaysLoaded();

			for (int i = 1; i <= SpecialDaysMax; i++)
			{
				if (!loadedSpecialDays.ContainsKey(i))
				{
					return i;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null when no cached schedule has this index.
		/// </summary>
		public Schedule GetSchedule(int index)
		{
			return EnsureSchedulesLoaded()
				.EmptyWhenNull()
				.Where(x => x.Key == index)
				.Select(s => s.Value)
				.FirstOrDefault();
		}

		public int? GetEmptyScheduleIndex()
		{
			//find empty index in schedule list

			var schedules = EnsureSchedulesLoaded();
			if (schedules == null)
			{
				return null;
			}

			// Range starts at 1, so FirstOrDefault returns 0 only when no index is free. Example:
			// ScheduleMax 3 with keys {1,3} gives 2, while keys {1,2,3} give 0.
			var freeIndex = Enumerable
				.Range(1, ScheduleMax)
				.FirstOrDefault(x => schedules.All(a => a.Key != x));

			// The 0 sentinel from FirstOrDefault is turned into null.
			return freeIndex == 0 ? (int?) null : freeIndex;
		}

		/// <summary>
		/// Builds a schedule in memory only; it is neither cached nor sent until AddSchedule is
		/// called. Start is the local current date, and the end date is fixed.
		/// </summary>
		public Schedule BuildNewSchedule()
		{
			EnsureSchedulesLoaded();
			var scheduleIndex = GetEmptyScheduleIndex();
			if (scheduleIndex == null)
			{
				return null;
			}
			return new Schedule
			{
				Index = scheduleIndex.Value,
				Name = string.Format(CalendarRes.ScheduleDefaultName, scheduleIndex.Value),
				Actions = new List<Api.Models.Action>(),
				Active = true,
				Start = DateTime.Now.Date,
				End = new DateTime(2099, 12, 31),
				SpecialDays = new List<SpecialDay>(),
				TimeFrames = new List<TimeFrame>()
			};
		}

		/// <summary>
		/// Picks the lowest index from 1 to ActionMax that the schedule does not use, and treats
		/// null Actions as empty. The new action is not added to the schedule. Returns null when
		/// all indexes are in use.
		/// </summary>
		public Api.Models.Action BuildNewAction(Schedule schedule)
		{
			for (int i = 1; i <= ActionMax; i++)
			{
				if (schedule.Actions == null ||
					schedule.Actions.All(scheduleAction => scheduleAction.Index != i))
				{
					return new Api.Models.Action
					{
						Name = string.Format(CalendarRes.ActionDefaultName, i),
						Index = i,
						SelectedParam1 = new List<int>(),
						SelectedParam2 = new List<int>(),
						Matrix = new List<IntPair>()
					};
				}
			}
			return null;
		}

		/// <summary>
		/// Rejects an index that is already cached. The schedule is cached and Added is published
		/// only after InsertSchedule succeeds.
		/// </summary>
		public bool AddSchedule(Schedule schedule)
		{
			if (EnsureSchedulesLoaded() == null)
			{
				return false;
			}
			// This reads the field directly. It is not null here, as loading succeeded.
			if (schedules.ContainsKey(schedule.Index))
			{
				return false;
			}
			var success = IgnoreExceptions(() => minetecCalendarEvent.InsertSchedule(schedule));
			if (!success)
			{
				return false;
			}
			schedules[schedule.Index] = schedule;

			var e = new ScheduleAddedOrModifiedEvent(schedule.Index, ScheduleAddedOrModifiedEvent.ScheduleModificationType.Added);
			eventAggregator.Publish(e);
			return true;
		}

		public IEnumerable<ActionInfo> AllActions()
		{
			return EnsureActionInfoLoaded()
				.EmptyWhenNull()
				.Select(s => s.Value);
		}

		/// <summary>
		/// The index must already be cached. ModifySchedule is not wrapped in IgnoreExceptions, so
		/// its exceptions reach the caller. The cache is updated only when it returns true.
		/// </summary>
		public bool EditSchedule(Schedule schedule)
		{
			var cachedSchedules = EnsureSchedulesLoaded();
			if (cachedSchedules.All(x => x.Key != schedule.Index))
			{
				return false;
			}
			var success = minetecCalendarEvent.ModifySchedule(schedule.Index, schedule);
			if (!success)
			{
				return false;
			}

			EditScheduleInCache(schedule);
			return true;
		}

		/// <summary>
		/// The action is removed from the value returned by Copy, and EditSchedule stores that
		/// value in the cache only if the backend accepts it.
		/// </summary>
		public bool RemoveActionFromSchedule(int scheduleId, int actionId)
		{
			var schedule = GetSchedule(scheduleId).Copy();
			if (schedule == null ||schedule.Actions == null || schedule.Actions.Count == 0)
			{
				return false;
			}
			var action = schedule.Actions.FirstOrDefault(x => x.Index == actionId);
			if (action == null)
			{
				return false;
			}
			schedule.Actions.Remove(action);
			return EditSchedule(schedule);
		}

		/// <summary>
		/// RemoveAll returning 0 means the schedule did not contain this special day, so nothing is
		/// sent.
		/// </summary>
		public bool RemoveSpecialDayFromSchedule(int scheduleId, int specialDayId)
		{
			var schedule = GetSchedule(scheduleId).Copy();
			if (schedule == null || schedule.SpecialDays == null || schedule.SpecialDays.Count == 0)
			{
				return false;
			}
			var result = schedule.SpecialDays.RemoveAll(x => x.Index == specialDayId);
			if (result == 0)
			{
				return false;
			}
			return EditSchedule(schedule);
		}

		/// <summary>
		/// Returns false when the calendar is empty. Matching days are removed from the cached
		/// entries in place before anything is sent to the backend.
		/// </summary>
		public bool RemoveSpecialDaysFromCalendar(DateTime fromDate, DateTime toDate)
		{
			var cachedSpecialDayCalendar = EnsureSpecialDayCalendarLoaded();
			if (cachedSpecialDayCalendar == null || cachedSpecialDayCalendar.Count == 0)
			{
				return false;
			}

			var modified = new HashSet<SpecialDayCalendar>();
			// DayIndexes yields day-of-year indexes, which can wrap across a year end.
			foreach (var day in DayIndexes(fromDate, toDate))
			{
				foreach (var item in cachedSpecialDayCalendar)
				{
					if (item.DaysRecurrent.ContainsKey(day))
					{
						item.DaysRecurrent.Remove(day);
						modified.Add(item);
					}
				}
			}

			// Sends entries one at a time and stops at the first failure. Entries sent earlier
			// stay changed, and the cache is dropped because it already holds unsent edits.
			foreach (var specialDay in modified)
			{
				var result = IgnoreExceptions(() => minetecCalendarEvent.ModifySpecialDayCalendar(specialDay));
				if (!result)
				{
					specialDayCalendar = null;
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Moves the date range to one special day: every day in the range is removed from all
		/// other special days' calendars and added to this one as recurrent. If the special day has
		/// no calendar entry yet, a new entry is created.
		/// </summary>
		public bool SetSpecialDayInCalendar(int specialDayIndex, DateTime fromDate, DateTime toDate)
		{
			var cachedSpecialDayCalendar = EnsureSpecialDayCalendarLoaded();

			// The filtered list is new, but its items are the cached entries, so removals below
			// change the cache directly.
			var modified = new HashSet<SpecialDayCalendar>();
			//remove old dates
			var calendarWhichDoesntContainIndex = cachedSpecialDayCalendar
				.Where(x => x.Index != specialDayIndex)
				.ToList();

			var specialDayWhichShouldBeSet =
				cachedSpecialDayCalendar.FirstOrDefault(x => x.Index == specialDayIndex);

			if (specialDayWhichShouldBeSet == null)
			{
				specialDayWhichShouldBeSet = new SpecialDayCalendar
				{
					Index = specialDayIndex,
					DaysRecurrent = new Dictionary<int, bool>()
				};
			}

			// Each day index is taken off every other special day and then set to true on the
			// target, so a day ends up in this calendar only.
			foreach (var day in DayIndexes(fromDate, toDate))
			{
				//remove calendar until date and add modified to dictionary list
				foreach (var item in calendarWhichDoesntContainIndex)
				{
					if (item.DaysRecurrent.ContainsKey(day))
					{
						item.DaysRecurrent.Remove(day);
						modified.Add(item);
					}
				}

				//add date to calendar
				specialDayWhichShouldBeSet.DaysRecurrent[day] = true;
			}

			// The other calendars are saved before the target. If any of those saves fails, the
			// cache is dropped and the target is not saved.
			foreach (var specialDay in modified)
			{
				var result = IgnoreExceptions(() => minetecCalendarEvent.ModifySpecialDayCalendar(specialDay));
				if (!result)
				{
					specialDayCalendar = null;
					return false;
				}
			}

			var shouldSetResult =
				IgnoreExceptions(() => minetecCalendarEvent.ModifySpecialDayCalendar(specialDayWhichShouldBeSet));
			// The target entry replaces any cached entry with the same Index only when its own
			// save succeeded.
			if (shouldSetResult)
			{
				cachedSpecialDayCalendar.RemoveAll(x => x.Index == specialDayIndex);
				cachedSpecialDayCalendar.Add(specialDayWhichShouldBeSet);
			}

			return shouldSetResult;
		}

		/// <summary>
		/// Uses real dates from EachDay rather than DayIndexes. For each date, only the first
		/// calendar containing that day's index gets the new recurrency flag, and dates with no
		/// special day are skipped.
		/// </summary>
		public bool ChangeRecurrencyOfSpecialDaysInCalendar(bool recurrency, DateTime fromDate, DateTime toDate)
		{
			var cachedSpecialDayCalendar = EnsureSpecialDayCalendarLoaded();

			var modified = new HashSet<SpecialDayCalendar>();

			foreach (var day in fromDate.EachDay(toDate))
			{
				var apiSpecialDay = day.ToSpecialDay();

				var calendar = cachedSpecialDayCalendar
					.FirstOrDefault(x => x.DaysRecurrent.ContainsKey(apiSpecialDay));
				if (calendar != null)
				{
					calendar.DaysRecurrent[apiSpecialDay] = recurrency;
					modified.Add(calendar);
				}
			}

			foreach (var specialDay in modified)
			{
				var result = IgnoreExceptions(() => minetecCalendarEvent.ModifySpecialDayCalendar(specialDay));
				if (!result)
				{
					specialDayCalendar = null;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the first calendar containing the date's day index. A non-recurrent entry counts
		/// only when CanSetNonRecurrentSpecialDay against timeService.CurrentDay is true. Returns
		/// null when nothing matches.
		/// </summary>
		public SpecialDayInSingleDay GetSpecialDayInCalendar(DateTime date)
		{
			var cachedSpecialDayCalendar = EnsureSpecialDayCalendarLoaded();

			var apiSpecialDay = date.ToSpecialDay();
			var currentDay = timeService.CurrentDay;
			var dayIsInFuture = date.CanSetNonRecurrentSpecialDay(currentDay);

			foreach (var calendar in cachedSpecialDayCalendar)
			{
				if (calendar.DaysRecurrent.ContainsKey(apiSpecialDay))
				{
					var recurrent = calendar.DaysRecurrent[apiSpecialDay];
					if (recurrent || dayIsInFuture)
					{
						return new SpecialDayInSingleDay
						{
							Index = calendar.Index,
							IsRecurrent = recurrent,
							Name = GetSpecialDayName(calendar.Index),
						};
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Reads the field directly after the Ensure call, and returns null for an unknown index.
		/// </summary>
		public string GetSpecialDayName(int specialDay)
		{
			if (EnsureSpecialDaysLoaded().ContainsKey(specialDay))
			{
				return specialDays[specialDay];
			}
			return null;
		}

		/// <summary>
		/// Applies the same recurrent-or-settable rule as GetSpecialDayInCalendar for each date.
		/// The HashSet ensures each special-day index is returned once, however many dates it
		/// covers.
		/// </summary>
		public IEnumerable<int> SpecialDaysInDates(DateTime fromDate, DateTime toDate)
		{
			var result = new HashSet<int>();
			var currentDay = timeService.CurrentDay;
			var cachedSpecialDayCalendar = EnsureSpecialDayCalendarLoaded();

			foreach (var i in fromDate.EachDay(toDate))
			{
				var canSetNonRecurrentSpecialDay = i.CanSetNonRecurrentSpecialDay(currentDay);
				var apiSpecialDay = i.ToSpecialDay();
				var specialDayCalendar = cachedSpecialDayCalendar
					.FirstOrDefault(x => x.DaysRecurrent.ContainsKey(apiSpecialDay));

				if (specialDayCalendar != null)
				{
					if (specialDayCalendar.DaysRecurrent[apiSpecialDay] || canSetNonRecurrentSpecialDay)
					{
						result.Add(specialDayCalendar.Index);
					}
				}
			}
			return result;
		}

		public KnownActionTypes GetActionType(int functionId)
		{
			var cachedActionInfos = EnsureActionInfoLoaded();
			// If the action info failed to load, the dictionary is null and Unknown is returned.
			if (cachedActionInfos != null && cachedActionInfos.ContainsKey(functionId))
			{
				return (KnownActionTypes) cachedActionInfos[functionId].ActionTypeId;
			}
			return KnownActionTypes.Unknown;
		}

		/// <summary>
		/// Index 1 is never removed by this method. The cache entry is removed and Removed is
		/// published only after DeleteSchedule succeeds.
		/// </summary>
		public bool RemoveSchedule(int index)
		{
			var cachedSchedule = EnsureSchedulesLoaded();
			if (cachedSchedule == null)
			{
				return false;
			}
			if (schedules.ContainsKey(index) && index != 1)
			{
				var result = IgnoreExceptions(() => minetecCalendarEvent.DeleteSchedule(index));
				if (result)
				{
					schedules.Remove(index);

					var e = new ScheduleAddedOrModifiedEvent(index, ScheduleAddedOrModifiedEvent.ScheduleModificationType.Removed);
					eventAggregator.Publish(e);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Loads all three caches first because the cleanup after deletion changes each of them.
		/// Any load returning null makes this return false before the backend is called.
		/// </summary>
		public bool RemoveSpecialDay(int index)
		{
			var cachedSchedule = EnsureSchedulesLoaded();
			if (cachedSchedule == null)
			{
				return false;
			}
			var cachedSpecialDays = EnsureSpecialDaysLoaded();
			if (cachedSpecialDays == null)
			{
				return false;
			}
			var cachedSpecialDayCalendar = EnsureSpecialDayCalendarLoaded();
			if (cachedSpecialDayCalendar == null)
			{
				return false;
			}

			if (specialDays.ContainsKey(index))
			{
				var result = IgnoreExceptions(() => minetecCalendarEvent.DeleteSpecialDay(index));
				if (result)
				{
					//do cleanup
					specialDays.Remove(index);
					// Drops the special day's calendar entries from the cache; the backend
					// deletion above is the only call made.
					specialDayCalendar.RemoveAll(x => x.Index == index);

					//remove from schedules
					var modifiedSchedules = schedules
						.Where(x =>
							 x.Value.SpecialDays.EmptyWhenNull().Any(a => a.Index == index))
						.ToList();

					// The matching schedules are collected into a list first, so the loop does not
					// enumerate schedules while EditScheduleInCache writes to it. These schedule
					// edits stay in the cache and are not sent through ModifySchedule.
					foreach (var schedule in modifiedSchedules)
					{
						schedule.Value.SpecialDays.RemoveAll(x => x.Index == index);
						EditScheduleInCache(schedule.Value);
					}

					var e = new SpecialDayAddedOrModifiedEvent(index, SpecialDayAddedOrModifiedEvent.SpecialDayModificationType.Removed);
					eventAggregator.Publish(e);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns 0 when action info is missing or the function is unknown. GetFunctionMaxSubParam
		/// does the same for the second parameter.
		/// </summary>
		public int GetFunctionMaxParam(int functionId)
		{
			var cachedActionInfos = EnsureActionInfoLoaded();
			if (cachedActionInfos == null)
			{
				return 0;
			}
			if (cachedActionInfos.ContainsKey(functionId))
			{
				return cachedActionInfos[functionId].SelectedParam1Max;
			}
			return 0;
		}

		public int GetFunctionMaxSubParam(int functionId)
		{
			var cachedActionInfos = EnsureActionInfoLoaded();
			if (cachedActionInfos == null)
			{
				return 0;
			}
			if (cachedActionInfos.ContainsKey(functionId))
			{
				return cachedActionInfos[functionId].SelectedParam2Max;
			}
			return 0;
		}

		/// <summary>
		/// Falls back to KnownParameterTypes.Default when action info is missing or the function is
		/// unknown.
		/// </summary>
		public KnownParameterTypes GetFunctionViewType(int functionId)
		{
			var cachedActionInfos = EnsureActionInfoLoaded();
			if (cachedActionInfos == null)
			{
				return KnownParameterTypes.Default;
			}
			if (cachedActionInfos.ContainsKey(functionId))
			{
				return (KnownParameterTypes) cachedActionInfos[functionId].ActionViewType;
			}
			return KnownParameterTypes.Default;
		}

		/// <summary>
		/// Any exception becomes default(T): null for the cache loaders, false for the bool backend
		/// calls and 0 for the limits.
		/// </summary>
		private static T IgnoreExceptions<T>(Func<T> apiCall)
		{
			try
			{
				return apiCall();
			}
			catch
			{
				return default(T);
			}
		}

		/// <summary>
		/// A null result from the backend is cached as an empty dictionary. An exception leaves the
		/// field null, so the load is retried.
		/// </summary>
		private IEnumerable<KeyValuePair<int, Schedule>> EnsureSchedulesLoaded()
		{
			if (schedules == null)
			{
				schedules = IgnoreExceptions(() => minetecCalendarEvent.GetSchedules() ?? new Dictionary<int, Schedule>());
			}
			return schedules;
		}

		/// <summary>
		/// Follows the same pattern: null becomes an empty ScheduleInfo, and an exception leaves
		/// the field null for a retry.
		/// </summary>
		private ScheduleInfo EnsureScheduleInfoLoaded()
		{
			if (scheduleInfo == null)
			{
				scheduleInfo = IgnoreExceptions(() => minetecCalendarEvent.GetScheduleInfo() ?? new ScheduleInfo());
			}
			return scheduleInfo;
		}

		private Dictionary<int, ActionInfo> EnsureActionInfoLoaded()
		{
			if (actionsInfo == null)
			{
				actionsInfo = IgnoreExceptions(() => minetecCalendarEvent.GetActionInfo() ?? new Dictionary<int, ActionInfo>());
			}
			return actionsInfo;
		}

		/// <summary>
		/// Keeps one entry per ActionTypeId, using the description of the first function found with
		/// that type. Example: functions 10 and 11 both of type 2 give a single key 2. If action
		/// info is missing, a new empty dictionary is returned but not cached, so the next call
		/// retries.
		/// </summary>
		private Dictionary<int, Models.ActionType> EnsureActionTypesLoaded()
		{
			if (actionTypes == null)
			{
				var loadedActionInfo = EnsureActionInfoLoaded();
				if (loadedActionInfo == null)
				{
					return new Dictionary<int, Models.ActionType>();
				}
				actionTypes = loadedActionInfo
					.EmptyWhenNull()
					.GroupBy(x => x.Value.ActionTypeId)
					.Select(x => x.First())
					.ToDictionary(x => x.Value.ActionTypeId, x => new Models.ActionType((KnownActionTypes) x.Value.ActionTypeId)
					{
						DisplayName = x.Value.ActionTypeDescription
					});
			}
			return actionTypes;
		}

		/// <summary>
		/// Returns null only when schedule info failed to load.
		/// </summary>
		private Dictionary<int, string> EnsureSpecialDaysLoaded()
		{
			if (specialDays == null)
			{
				var loadedScheduleInfo = EnsureScheduleInfoLoaded();
				if (loadedScheduleInfo == null)
				{
					return null;
				}

				// When SpecialDays is null, a new dictionary is assigned to both the field and the
				// schedule info, so the two keep sharing one instance.
				specialDays = loadedScheduleInfo.SpecialDays;
				if (specialDays == null)
				{
					specialDays = new Dictionary<int, string>();
					loadedScheduleInfo.SpecialDays = specialDays;
				}
			}
			return specialDays;
		}

		/// <summary>
		/// Both an exception and a null result are cached as an empty list. Unlike the other
		/// loaders, it reloads only after a failed write resets the field to null.
		/// </summary>
		private List<SpecialDayCalendar> EnsureSpecialDayCalendarLoaded()
		{
			if (specialDayCalendar == null)
			{
				specialDayCalendar = IgnoreExceptions(() => minetecCalendarEvent.GetSpecialDayCalendar()) ??
					new List<SpecialDayCalendar>();
			}
			return specialDayCalendar;
		}

		/// <summary>
		/// Makes no backend call, so callers must already have saved the schedule or choose to keep
		/// the change local.
		/// </summary>
		private void EditScheduleInCache(Schedule schedule)
		{
			schedules[schedule.Index] = schedule;
			var e = new ScheduleAddedOrModifiedEvent(schedule.Index, ScheduleAddedOrModifiedEvent.ScheduleModificationType.Edited);
			eventAggregator.Publish(e);
		}

		/// <summary>
		/// When toDate falls in a later year, the range wraps: startIndex up to 366, then 1 up to
		/// lastDayIndex. Example: 360 to 5 yields 360–366 and then 1–5. Within one year, a start
		/// after the end yields nothing.
		/// </summary>
		private IEnumerable<int> DayIndexes(DateTime fromDate, DateTime toDate)
		{
			var lastDayIndex = toDate.ToSpecialDay();
			var startIndex = fromDate.ToSpecialDay();

			if (fromDate.Year < toDate.Year)
			{
				for (int i = startIndex; i <= 366; i++)
				{
					yield return i;
				}
				for (int i = 1; i <= lastDayIndex; i++)
				{
					yield return i;
				}
			}
			else
			{
				for (int i = startIndex; i <= lastDayIndex; i++)
				{
					yield return i;
				}
			}
		}
	}
}

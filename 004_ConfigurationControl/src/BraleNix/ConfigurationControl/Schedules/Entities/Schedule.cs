// Joined from EvteTix 012 (Schedules/Entities/Schedule.cs) into the BraleNix family: the schedule row ScheduleRepository
// loads and AtsDeviceConfigurator's schedule checks read; its defaults come from BraleNix's ScheduleRepository.FillActions.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvaRel.Configuration;


namespace BraleNix.ConfigurationControl.Schedules.Entities
{
    /// <summary>
    /// Maps to the SCHEDULES table. Time frames, actions and special days are not columns and are
    /// set through the SetX methods.
    /// </summary>
    [DbTable("SCHEDULES")]
    public class Schedule : ICloneable
    {
        [DbColumn("ID_SCHEDULE")]
        [DbPrimaryKey]
        public int IdSchedule { get; set; }

        [DbColumn("ID_PANEL")]
        public int IdPanel { get; set; }

        [DbColumn("ID_INDEX")]
        public int IdIndex { get; set; }

        [DbColumn("SCHEDULE_NAME")]
        public string Name { get; set; }

        [DbColumn("EXTRA_INFO")]
        public string Description { get; set; }

        [DbColumn("FILTER")]
        public int? Filter { get; set; }

        [DbColumn("STARTDT")]
        public DateTime StartDate { get; set; }

        [DbColumn("ENDDT")]
        public DateTime EndDate { get; set; }

        [DbColumn("ACTIVE")]
        public bool Active { get; set; }

        /// <summary>
        /// Not mapped to a column. It is null until a SetTimeFrames overload runs, and the lookups
        /// below then throw.
        /// </summary>
        [DbNotMapped]
        public List<TimeFrame> TimeFrames { get; private set; }

        private void SetTimeFrames(List<TimeFrame> e)
        {
            TimeFrames = e;
        }

        [DbNotMapped]
        public List<Action> Actions { get; private set; }

        private void SetActions(List<Action> e)
        {
            Actions = e;
        }

        [DbNotMapped]
        public List<SpecialDay> SpecialDays { get; private set; }

        private void SetSpecialDays(List<SpecialDay> e)
        {
            SpecialDays = e;
        }

        /// <summary>
        /// The changes apply to a clone, so this instance stays unmodified. A null delegate checks
        /// this instance as it is.
        /// </summary>
        public bool IsOneDaySchedule(Func<Schedule,Schedule> scheduleChanges)
        {
            Schedule schedule = CloneModify(scheduleChanges);

            // Exact DateTime equality, so a time-of-day difference on the same date counts as not
            // one day.
            return schedule.StartDate.Equals(schedule.EndDate);
        }

        /// <summary>
        /// True only when the dates differ and no active frame has all weekdays disabled.
        /// </summary>
        public bool IsRecurrent(Func<Schedule,Schedule> scheduleChanges)
        {
            Schedule schedule = CloneModify(scheduleChanges);

            // Null is passed because the clone already holds the changes.
            return !schedule.IsOneDaySchedule( null ) && !schedule.FindFirstEmptyActiveTimeFrameIndex().HasValue;
        }

        /// <summary>
        /// Returns the smallest TimeFrameId among active frames with no weekday set.
        /// Returns null when there are none or the list is empty.
        /// </summary>
        public int? FindFirstEmptyActiveTimeFrameIndex()
        {
            return TimeFrames.Where( tf => tf.Active && tf.AreAllDaysDisabledInTimeFrame(null) )
                             .Min( tf => (int?) tf.TimeFrameId );
        }

        public int? FindFirstActiveTimeFrameIndex()
        {
            return TimeFrames.Where( tf => tf.Active ).Min( tf => (int?) tf.TimeFrameId );
        }

        /// <summary>
        /// Two active frames clash only when their times intersect and they share a weekday. Each
        /// pair is checked once.
        /// </summary>
        public bool AreDaysOverlap(Func<Schedule, Schedule> scheduleChanges)
        {
            List<TimeFrame> tmpTimeFrames = CloneModify(scheduleChanges).TimeFrames;
            
            for (int i = 0; i < tmpTimeFrames.Count; i++)
            {
                TimeFrame tf1 = tmpTimeFrames[i];

                if (!tf1.Active) continue; // ignore disabled time frames

                for (int j = i + 1; j < tmpTimeFrames.Count; j++)
                {
                    TimeFrame tf2 = tmpTimeFrames[j];

                    if (!tf2.Active) continue; // ignore disabled time frames

                    // Times are treated as half-open ranges, so 8–12 and 12–14 do not overlap, but
                    // 8–12 and 11–14 do.
                    bool isIndexOverlapping = tf2.StartTime >= tf1.StartTime && tf2.StartTime < tf1.EndTime || 
                                              tf2.EndTime > tf1.StartTime && tf2.EndTime <= tf1.EndTime || 
                                              tf1.StartTime >= tf2.StartTime && tf1.StartTime < tf2.EndTime ||
                                              tf1.EndTime > tf2.StartTime && tf1.EndTime <= tf2.EndTime;

                    bool isDayOverlapping = tf1.Monday && tf2.Monday ||
                                            tf1.Tuesday && tf2.Tuesday ||
                                            tf1.Wednesday && tf2.Wednesday ||
                                            tf1.Thursday && tf2.Thursday ||
                                            tf1.Friday && tf2.Friday ||
                                            tf1.Saturday && tf2.Saturday ||
                                            tf1.Sunday && tf2.Sunday;

                    if (isIndexOverlapping && isDayOverlapping)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The schedule's default span: the single day it starts on.
        /// </summary>
        public void ResetToDefault()
        {
            EndDate = StartDate;
        }

        /// <summary>
        /// Enables frame <paramref name="id"/> on every day with the hours of the first active frame.
        /// </summary>
        public void AddFirstTimeFrameHoursAllDaysToStartAt(int id)
        {
            TimeFrame frame = GetTimeFrameById(id);
            if (frame == null) return;
            TimeFrame first = TimeFrames.Where(tf => tf.Active).OrderBy(tf => tf.TimeFrameId).FirstOrDefault();
            if (first != null && first != frame)
            {
                frame.StartTime = first.StartTime;
                frame.EndTime = first.EndTime;
            }
            frame.Active = true;
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                frame.SetDay(day, true);
        }

        /// <summary>
        /// Enables <paramref name="day"/> in frame <paramref name="id"/>.
        /// </summary>
        public void AddTimeFrameFromStartTime(int id, DayOfWeek day)
        {
            TimeFrame frame = GetTimeFrameById(id);
            if (frame != null) frame.SetDay(day, true);
        }

        /// <summary>
        /// Takes frame <paramref name="id"/> into the active frames, with the hours it holds.
        /// </summary>
        public void AddTimeFrameToStopAt(int id)
        {
            TimeFrame frame = GetTimeFrameById(id);
            if (frame != null) frame.Active = true;
        }

        public TimeFrame GetTimeFrameById(int id)
        {
            // SingleOrDefault returns null when nothing matches and throws if two frames share the
            // id.
            return TimeFrames.Where( tf => tf.TimeFrameId == id ).SingleOrDefault();
        }

        public void SetTimeFrames(List<TimeFrame> timeFrames, bool addDefaults)
        {
            SetTimeFrames(addDefaults ? ScheduleRepository.FillActions(timeFrames) : timeFrames);
        }

        public void SetActions(List<Action> actions, bool addDefaults)
        {
            SetActions( addDefaults ? ScheduleRepository.FillActions( actions ) : actions );
        }

        public void SetSpecialDays(List<SpecialDay> specialDays, bool addDefaults)
        {
            SetSpecialDays(addDefaults ? ScheduleRepository.FillActions( specialDays ) : specialDays);
        }

        /// <summary>
        /// The delegate may return a different Schedule than the clone it receives, and that result
        /// is what gets checked.
        /// </summary>
        Schedule CloneModify(Func<Schedule, Schedule> scheduleChanges)
        {
            Schedule schedule;

            if (scheduleChanges != null)
            {
                schedule = (Schedule) Clone();
                schedule = scheduleChanges(schedule);
            }
            else
            {
                schedule = this;
            }

            return schedule;
        }

        public object Clone()
        {
            // MemberwiseClone is shallow. Actions and SpecialDays stay shared with the original,
            // and only TimeFrames is deep-copied below.
            Schedule schedule = (Schedule) MemberwiseClone();
            schedule.SetTimeFrames(TimeFrames.Select(tm => (TimeFrame) tm.Clone()) .ToList());
        
            return schedule;
        }
    }
}

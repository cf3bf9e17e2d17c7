/*
 * Models for the week mode. Action carries only a name. ScheduleViewModel bundles one schedule's
 * date, brush, id, time frames and its API Schedule object. IsVisible alone assigns through the
 * base class Set helper.
 */
using System;
using System.Collections.Generic;
using Components.Api.Models;
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Week.Models
{
    public class Action
    {
        public string Name { get; set; }
    }
    public class ScheduleViewModel:ViewModelBase
    {
        bool isVisible;
        public DateTime Date { get; set; }
        public System.Windows.Media.Brush ScheduleColor { get; set; }
        public int ScheduleId { get; set; }
        public bool IsVisible { get=>isVisible;
            set => Set(ref isVisible,value); }
        public List<TimeFrameViewModel> TimeFrames { get; set; }
        public Schedule Schedule { get; set; }

        bool active;

        public bool IsNonRecurrent { get; set; }
    }
}

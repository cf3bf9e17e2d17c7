/*
 * Builds the weekly view of a recurrent schedule. For each day abbreviation supplied by the
 * schedule service, a DayBar lists a coloured RectangleModel for every time frame that includes
 * that day. CreateDayBars replaces the whole DayBars list, and the constructor starts with no
 * frames so the bars exist before any schedule is loaded.
 */
using Components.Api.Models;
using Components.Calendar.ModifySchedule.Services;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.Extensions;
using Components.Framework.Mvvm;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Components.Calendar.ModifySchedule.Timetable
{
    internal class RecurrentTimetableViewModel : ScreenBase, IRecurrentTimetableViewModel
    {
        private readonly IModifyScheduleService modifyScheduleService;
        private List<DayBar> dayBars;
        private bool isCorrectTimeSpan;

        public RecurrentTimetableViewModel(IModifyScheduleService modifyScheduleService)
        {
            this.modifyScheduleService = modifyScheduleService;
            CreateDayBars(new List<TimeFrame>());

            IsCorrectTimeSpan = true;
        }

        public List<DayBar> DayBars
        {
            get => dayBars;
            set => Set(ref dayBars, value);
        }

        public bool IsCorrectTimeSpan
        {
            get => isCorrectTimeSpan;
            set
            {
                Set(ref isCorrectTimeSpan, value);
            }
        }

        public void CreateDayBars(List<TimeFrame> timeFrames)
        {
            // One bar is built per abbreviation, in the order the service returns them.
            DayBars = modifyScheduleService.GetDayOfWeekAbbreviations().Select(x => CreateDayBar(x, timeFrames)).ToList();
        }

        protected override void OnActivateScreen()
        {
        }

        protected override void OnDeactivateScreen()
        {
        }

        protected override void OnDisposeScreen()
        {
        }

        private DayBar CreateDayBar(DayOfWeekAbbreviation dayOfWeekAbbreviation, List<TimeFrame> timeFrames)
        {
            // A null list is treated as no frames, which gives a bar with no rectangles.
            if (timeFrames == null)
            {
                timeFrames = new List<TimeFrame>();
            }

            List<RectangleModel> rectangles = new List<RectangleModel>();

            for (int i = 0; i < timeFrames.Count; i++)
            {
                TimeFrame item = timeFrames[i];
                // Frames whose start is after their end are left out unless the end is 0. For
                // example, start 1320 with end 120 is skipped, while start 600 with end 0 is
                // drawn.
                bool isEndDateBeforeStartDate = item.StartTime > item.EndTime && item.EndTime != 0;

                if (item.Days.Contains(dayOfWeekAbbreviation.DayOfWeek.ToApiDayOfWeek()) && !isEndDateBeforeStartDate)
                {
                    // The colour comes from the frame's position in the list, so one frame has the
                    // same colour on every day. An end of 0 marks the rectangle as a single point
                    // in time.
                    RectangleModel model = new RectangleModel
                    {
                        Color = modifyScheduleService.GetColor(i),
                        StartTime = item.StartTime,
                        EndTime = item.EndTime,
                        PointInTime = item.EndTime == 0
                    };

                    rectangles.Add(model);
                }
            }

            return new DayBar
            {
                Name = dayOfWeekAbbreviation.Name,
                Rectangles = rectangles
            };
        }
    }

    internal class DayBar
    {
        public string Name
        {
            get; set;
        }
        public List<RectangleModel> Rectangles
        {
            get; set;
        }
    }

    /// <summary>
    /// The start and end are copied unchanged from the TimeFrame.
    /// </summary>
    internal class RectangleModel
    {
        public Brush Color
        {
            get; set;
        }
        public double StartTime
        {
            get; set;
        }
        public double EndTime
        {
            get; set;
        }
        public bool PointInTime
        {
            get; set;
        }
    }
}

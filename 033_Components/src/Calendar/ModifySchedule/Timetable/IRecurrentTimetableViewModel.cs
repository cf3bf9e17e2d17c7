/*
 * Declares the recurrent timetable screen, which builds its day bars from API time frames.
 */
using Components.Api.Models;
using Components.Framework.Mvvm;
using System.Collections.Generic;

namespace Components.Calendar.ModifySchedule.Timetable
{
    public interface IRecurrentTimetableViewModel : IScreen
    {
        bool IsCorrectTimeSpan { get; set; }

        /// <summary>
        /// Callers pass the time frames, and the screen turns them into day bars.
        /// </summary>
        void CreateDayBars(List<TimeFrame> timeFrames);
    }
}

/*
 * Declares the view model for a non-recurrent calendar with a nullable start and end date and a
 * flag for showing labels.
 */
using Components.Framework.Mvvm;
using System;

namespace Components.Calendar.ModifySchedule.NonRecurrentCalendar
{
    /// <summary>
    /// Names three kinds of value to display: the start value, the end value or the span between
    /// them.
    /// </summary>
    internal enum DisplayType
    {
        StartValue,
        EndValue,
        TimeSpan
    }

    internal interface INonRecurrentCalendarViewModel : IScreen
    {
        DateTime? StartDate { get; set; }
        DateTime? EndDate { get; set; }
        bool ShowLabels { get; set; }
    }
}

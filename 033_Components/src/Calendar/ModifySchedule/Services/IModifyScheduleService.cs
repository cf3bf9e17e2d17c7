/*
 * Supplies a brush for an integer index and a list of weekday abbreviations.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Components.Calendar.ModifySchedule.Services
{
    public interface IModifyScheduleService
    {
        Brush GetColor(int index);

        List<DayOfWeekAbbreviation> GetDayOfWeekAbbreviations();
    }
}

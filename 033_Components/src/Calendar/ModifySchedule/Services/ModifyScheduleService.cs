/*
 * Supplies brushes for timeframe indexes and a Monday-to-Sunday list of weekday abbreviations in
 * the current culture. Colours live in a static dictionary shared by all instances. The
 * abbreviation list is a static property filled only by the constructor, so it stays null until an
 * instance has been created.
 */
namespace Components.Calendar.ModifySchedule.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media;

    internal sealed class ModifyScheduleService : IModifyScheduleService
    {
        /// <summary>
        /// Indexes 0 to 3 have fixed shades of blue; GetColor adds an entry for any other index the
        /// first time it is asked for.
        /// </summary>
        private static readonly Dictionary<int, Brush> TimeframesColors = new Dictionary<int, Brush>
                                                                              {
                                                                                  {0, new SolidColorBrush(Color.FromRgb(160, 207, 255))},
                                                                                  {1, new SolidColorBrush(Color.FromRgb(60, 157, 255))},
                                                                                  {2, new SolidColorBrush(Color.FromRgb(0, 113, 255))},
                                                                                  {3, new SolidColorBrush(Color.FromRgb(0, 68, 136))},
                                                                              };

        public static List<DayOfWeekAbbreviation> DayOfWeekAbbreviations { get; private set; }

        public ModifyScheduleService()
        {
            // Days 1 to 7 of January in year 1 begin on a Monday, so the list runs Monday to
            // Sunday. Each new instance replaces the list.
            DayOfWeekAbbreviations = Enumerable.Range(1, 7)
                .Select(s =>
                            {
                                var date = new DateTime(DateTime.MinValue.Year, DateTime.MinValue.Month, s);

                                return new DayOfWeekAbbreviation
                                           {
                                               DayOfWeek = date.DayOfWeek,
                                               Name = date.ToString("ddd"),
                                           };
                            }).ToList();
        }

        public Brush GetColor(int index)
        {
            // An unknown index gets a random colour with components from 0 to 254. It is stored,
            // so later calls with the same index return the same brush.
            if (!TimeframesColors.ContainsKey(index))
            {
                var r = new Random();

                var color = new SolidColorBrush(Color.FromRgb((byte)r.Next(255), (byte)r.Next(255), (byte)r.Next(255)));

                TimeframesColors[index] = color;
            }

            return TimeframesColors[index];
        }

        public List<DayOfWeekAbbreviation> GetDayOfWeekAbbreviations()
        {
            return DayOfWeekAbbreviations;
        }
    }
}

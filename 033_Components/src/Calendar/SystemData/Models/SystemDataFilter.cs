/*
 * Criteria for GetSystemData: an empty list or a null flag or date leaves that criterion unused.
 * The lists are read through Count, so they must not be null.
 */
using System;
using System.Collections.Generic;

namespace Components.Calendar.SystemData.Models
{
    public class SystemDataFilter
    {
        public List<int> SelectedSchedules { get; set; }
        public List<int> SelectedObjectTypes { get; set; }
        public List<int> SelectedFunctions { get; set; }
        public List<SytemDataFilterItem> SelectedParameters { get; set; }
        public List<SytemDataFilterItem> SelectedSubParameters { get; set; }
        public bool? Recurrent { get; set; }
        public bool? Active { get; set; }
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
    }
}

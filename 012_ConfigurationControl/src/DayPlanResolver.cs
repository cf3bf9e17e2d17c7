/*
 * Declares a delegate that takes a date, an index and a mode and returns lists of DayTimeEntry
 * keyed by int.
 */
using System;
using System.Collections.Generic;

internal delegate Dictionary<int, List<DayTimeEntry>> DayPlanResolver(DateTime date, int index, ScheduleMode mode);

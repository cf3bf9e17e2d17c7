/*
 * Builds the option list for a schedule field from zone devices, zone records and a zone range
 * read through the given command. A ConflictChecker over the devices and records decides which
 * intervals are offered. Second mode yields a fixed option 0 and at most one record-based option.
 * Other modes yield an empty option first, then either matching devices or the allowed intervals 1
 * to 16.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvaRel.Configuration;
using ZENBEZA.Config;
using ZENBEZA.Utilities;

internal abstract partial class OptionListConverter : StringConverterValidate
{
	IEnumerable<KeyValuePair<int?, String>> QueryOptions(int occurrence, int kindCode, IDbCommand command)
	{
		var state = new OptionQueryState();
		state.Owner = this;

		var zoneScheme = GetZoneScheme(kindCode, command);

		var devices = ZoneDevice.LoadEntries(command, kindCode, zoneScheme);

		var records = ZoneRecord.Load(command, kindCode);

		state.Checker = new ConflictChecker(devices, records);

		// A missing zone range is not an error. GetZoneRange signals it with
		// InvalidOperationException, and the method then returns only the leading fixed option.
		bool hasRange = false;
		state.Range = default(KeyValuePair<int, int>);
		try
		{
			state.Range = GetZoneRange(command, occurrence);
			hasRange = true;
		}
		catch (InvalidOperationException)
		{
			hasRange = false;
		}

		if (kind == ScheduleMode.Second)
		{
			// Add the always interval.
			yield return new KeyValuePair<int?, String>(0, CultureResources.GetString(StringTable.GetString2(908982540)));

			if (!hasRange || !state.Checker.CanPlaceAfter(state.Range.Key))
				yield break;

			// Single throws unless exactly one record matches the range. For example, a record
			// with index 2 produces option text built with 3.
			var record = records.Single(new Func<ZoneRecord, bool>(state.Matches));
			yield return new KeyValuePair<int?, String>(1, BuildOptionText(devices, state.Range.Value, record.GetIndex() + 1));
			yield break;
		}

		yield return new KeyValuePair<Nullable<int>, String>(null, String.Empty);

		if (!hasRange)
			yield break;

		// A range value of 0 lists the matching devices instead of numbered intervals.
		if (state.Range.Value == 0)
		{
			foreach (var each in devices.Where(new Func<ZoneDevice, bool>(state.Matches)))
			{
				yield return new KeyValuePair<int?, String>(each.GetId(), each.GetText());
			}
			yield break;
		}

		for (int interval = 1; interval <= 16; interval++)
		{
			// Intervals the checker rejects for this range key and kind are skipped, so the list
			// can have gaps.
			if (state.Checker.CanAssignKind(state.Range.Key, interval, kind) == false)
				continue;

			var finalName = BuildOptionText(devices, state.Range.Value, interval);

			yield return new KeyValuePair<Nullable<int>, String>(interval, finalName);
		}
	}
}

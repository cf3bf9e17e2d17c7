/*
 * Builds and runs a query that returns event ids, newest first, using filter values held in
 * mutable fields. Callers set filters through the getter and setter pairs, then call
 * QueryEventIds, which passes a fresh command to BuildCommand. BuildCommand adds one SQL clause
 * per set filter, turning name filters into id lists through the type resolver or the
 * classification map. If any lookup yields no ids, it returns false and no query runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZENBEZA.Log;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class EnumNameMatchers
{
	private readonly TypeMaker typeResolver;
	private readonly ZENBEZA.Log.Api.IEventClassificationMap classificationMap;
	/// <summary>
	/// The constructor sets MinValue and MaxValue here, meaning no time bound; BuildCommand adds a
	/// time clause only when a value differs from these.
	/// </summary>
	private DateTime fromTime;
	private DateTime toTime;
	private string classFilter;
	private string methodFilter;
	private string categoryFilter;
	private string sourceFilter;
	/// <summary>
	/// Zero means unset; otherwise it becomes the minimum EP_EVENT_TYPE.Level.
	/// </summary>
	private int threadId;
	private string extraFilter;
	/// <summary>
	/// Zero means unset; otherwise it is matched against TIMEZONE.Id.
	/// </summary>
	private int processId;

	internal EnumNameMatchers(TypeMaker typeMaker, ZENBEZA.Log.Api.IEventClassificationMap eventClassificationMap)
	{
		typeResolver = typeMaker;
		classificationMap = eventClassificationMap;

		SetFromTime(DateTime.MinValue);
		SetToTime(DateTime.MaxValue);
	}

	#region Search data
	internal DateTime GetFromTime()
	{
		return fromTime;
	}

	internal void SetFromTime(DateTime value)
	{
		fromTime = value;
	}

	internal DateTime GetToTime()
	{
		return toTime;
	}

	internal void SetToTime(DateTime value)
	{
		toTime = value;
	}

	internal string GetClassFilter()
	{
		return classFilter;
	}

	internal void SetClassFilter(string value)
	{
		classFilter = value;
	}

	internal string GetMethodFilter()
	{
		return methodFilter;
	}

	internal void SetMethodFilter(string value)
	{
		methodFilter = value;
	}

	internal string GetCategoryFilter()
	{
		return categoryFilter;
	}

	internal void SetCategoryFilter(string value)
	{
		categoryFilter = value;
	}

	internal string GetSourceFilter()
	{
		return sourceFilter;
	}

	internal void SetSourceFilter(string value)
	{
		sourceFilter = value;
	}

	internal int GetThreadId()
	{
		return threadId;
	}

	internal void SetThreadId(int value)
	{
		threadId = value;
	}

	internal string GetExtraFilter()
	{
		return extraFilter;
	}

	internal void SetExtraFilter(string value)
	{
		extraFilter = value;
	}

	internal int GetProcessId()
	{
		return processId;
	}

	internal void SetProcessId(int value)
	{
		processId = value;
	}
	#endregion

	/// <summary>
	/// Returns at most count ids read from the first column. When BuildCommand returns false, the
	/// command never executes and an empty read-only list comes back; the connection and command
	/// are disposed on every path.
	/// </summary>
	internal IReadOnlyList<int> QueryEventIds(IUdDbConnectionFactory connectionFactory, int count)
	{
		List<int> result = new List<int>();

		using (IDbConnection connection = connectionFactory.CreateConnection())
		using (IDbCommand command = connection.CreateCommand())
		{
			if (BuildCommand(command, count))
			{
				using (IDataReader reader = command.ExecuteReader())
				while (reader.Read())
					result.Add(reader.GetInt32(0));
			}
		}

		return result.AsReadOnly();
	}

	/// <summary>
	/// For TransitKind.Panel the value is parsed as the id itself, and int.Parse throws if it is
	/// not numeric; other types are looked up by name, case-insensitively.
	/// </summary>
	private static IEnumerable<int> TypeMemberIds(Type type, string value)
	{
		return TransitKind.Panel.Equals(type) ?
			((IEnumerable<int>)new int[]{int.Parse(value)}) :
			type.GetIdsOf(StringComparerExtension.InvariantCultureInsensitive, value);
	}

	/// <summary>
	/// The name lookup comes first, and the numeric reading is only a fallback. For example, "12"
	/// yields {12} when no name matches, while an unmatched "abc" yields an empty sequence.
	/// </summary>
	private static IEnumerable<int> TypeFieldIds(Type type, string value)
	{
		IEnumerable<int> ids = type.GetIdsOf(StringComparerExtension.InvariantCultureInsensitive, value);

		if (!ids.Any())
		{
			int id;
			return int.TryParse(value, out id) ? new[]{id} : Enumerable.Empty<int>();
		}
		return ids;
	}

	/// <summary>
	/// Null entries stand for unset filters and are skipped, so the result is null only when every
	/// entry is null. For example, {1,2,3} and {2,5} give {2}, while disjoint sets give an empty
	/// set.
	/// </summary>
	private static IEnumerable<int> IntersectIds(IEnumerable<int>[] idsArray)
	{
		HashSet<int> result = null;

		foreach (IEnumerable<int> ids in idsArray)
		{
			if (ids != null)
			{
				if (result == null)
					result = new HashSet<int>(ids);
				else
					result.IntersectWith(ids);
			}
		}

		return result;
	}

	private bool BuildCommand(IDbCommand command, int count)
	{
		command.Parameters.Clear();

		StringBuilder queryBuilder = new StringBuilder(@"
select		EVENT.Id
from		EVENT
inner join	EP_EVENT_TYPE on EVENT.EventTypeId = EP_EVENT_TYPE.Id
inner join	PANEL on EVENT.PanelId = PANEL.Id
inner join	TIMEZONE on PANEL.ZoneId = TIMEZONE.Id");
		// @Count feeds the closing limit clause, so it is added whichever filters apply.
		command.AddParameter("@Count", DbType.Int32).Value = count;

		if (GetFromTime() > DateTime.MinValue)
		{
			queryBuilder.Append(@"
where		EVENT.Time >= @DateFrom");
			command.AddParameter("@DateFrom", DbType.DateTime).Value = GetFromTime();
		}

		if (GetToTime() < DateTime.MaxValue)
		{
			queryBuilder.Append(@"
and			EVENT.Time <= @DateTo");
			command.AddParameter("@DateTo", DbType.DateTime).Value = GetToTime();
		}

		IEnumerable<int> transitIds = GetCandidateIds();
		if (transitIds != null)
		{
			// An empty candidate set means no panel can match, so BuildCommand returns false and
			// the query is not sent.
			if (!transitIds.Any()) return false;
			// Ids are written inline as a comma-separated list; for example, {4,9} becomes "4,9".
			string transitFilter = string.Join("," , transitIds.Select(x => x.ToString()).ToArray());
			queryBuilder.Append(@"
and			PANEL.Id in (").Append(transitFilter).Append(")");
		}

		// Only an exactly empty category filter excludes every event type that has a category. A
		// null or whitespace-only filter skips both this clause and the next, so no category
		// restriction applies.
		if (Equals(GetCategoryFilter(), string.Empty))
		{
			string eventsFilter = string.Join("," , classificationMap.GetAllEventsWithCategory().Select(x => x.ToString()).ToArray());
			queryBuilder.Append(@"
and			EVENT.EventTypeId not in (").Append(eventsFilter).Append(")");
		}

		if (!string.IsNullOrWhiteSpace(GetCategoryFilter()))
		{
			IEnumerable<int> eventTypeIds = classificationMap.GetEventsWithCategory(GetCategoryFilter());
			if (!eventTypeIds.Any()) return false;
			string eventTypeFilter = string.Join("," , eventTypeIds.Select(x => x.ToString()).ToArray());
			queryBuilder.Append(@"
and			EVENT.EventTypeId in (").Append(eventTypeFilter).Append(")");
		}

		if (!string.IsNullOrWhiteSpace(GetExtraFilter()))
		{
			IEnumerable<int> panelIds = TypeFieldIds(typeResolver.GetDefType("DBPanel"), GetExtraFilter());
			if (!panelIds.Any()) return false;
			string panelFilter = string.Join("," , panelIds.Select(x => x.ToString()).ToArray());
			queryBuilder.Append(@"
and			PANEL.Id in (").Append(panelFilter).Append(")");
		}

		if (GetProcessId() != 0)
		{
			queryBuilder.Append(@"
and			TIMEZONE.Id = @TimezoneId");
			command.AddParameter("@TimezoneId", DbType.Int32).Value = GetProcessId();
		}

		if (GetThreadId() != 0)
		{
			queryBuilder.Append(@"
and			EP_EVENT_TYPE.Level >= @LevMin");
			command.AddParameter("@LevMin", DbType.Int32).Value = GetThreadId();
		}

		if (!string.IsNullOrWhiteSpace(GetSourceFilter()))
		{
			IEnumerable<int> panelIds = TypeFieldIds(typeResolver.GetDefType("DBPanel"), GetSourceFilter());
			if (!panelIds.Any()) return false;
			string panelFilter = string.Join("," , panelIds.Select(x => x.ToString()).ToArray());
			queryBuilder.Append(@"
and			PANEL.Id in (").Append(panelFilter).Append(")");
		}

		queryBuilder.Append(@"
order by	EVENT.Time desc
limit		@Count");

		command.CommandText = queryBuilder.ToString();
		command.Prepare();

		return true;
	}

	private IEnumerable<int> GetCandidateIds()
	{
		// The Lazy wrapper means GetDefType is called only when the class or method filter is set.
		Lazy<Type> type = new Lazy<Type>(()=>typeResolver.GetDefType("DBPanel"));
		return IntersectIds(new[]
			{
				!string.IsNullOrWhiteSpace(GetClassFilter()) ? TypeMemberIds(type.Value, GetClassFilter()) : null,
				!string.IsNullOrWhiteSpace(GetMethodFilter()) ? TypeFieldIds(type.Value, GetMethodFilter()) : null,
			});
	}
}

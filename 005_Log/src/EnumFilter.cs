/*
 * Builds and runs a prepared query that returns LOG_ID values from LOG, narrowed by whichever
 * filter properties are set. QueryIds creates a command, and BuildCommand appends one INNER JOIN
 * per active filter. Date and number filters are bound as parameters, while filters on enum names
 * are turned into integer lists and written straight into the SQL text. If a set filter matches no
 * enum or event values, BuildCommand returns false and QueryIds returns an empty list without
 * executing anything.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class EnumFilter
{
    readonly TypeMaker typeMaker;
    DateTime fromDate;
    DateTime toDate;
    string   nameFilter;
    string   codeFilter;
    string   idFilter;
    string   tagFilter;
    int      priorityLevel;
    string   scopeFilter;
    int      ownerId;

    internal EnumFilter(TypeMaker typeMaker)
    {
        this.typeMaker = typeMaker;
        // MinValue and MaxValue mean "no bound"; BuildCommand adds a date join only when a bound
        // differs from these.
        FromDate = DateTime.MinValue;
        ToDate = DateTime.MaxValue;
    }

    internal DateTime FromDate      { get => fromDate;      set => fromDate      = value; }
    internal DateTime ToDate        { get => toDate;        set => toDate        = value; }
    internal string   NameFilter    { get => nameFilter;    set => nameFilter    = value; }
    internal string   CodeFilter    { get => codeFilter;    set => codeFilter    = value; }
    internal string   IdFilter      { get => idFilter;      set => idFilter      = value; }
    internal string   TagFilter     { get => tagFilter;     set => tagFilter     = value; }
    internal int      PriorityLevel { get => priorityLevel; set => priorityLevel = value; }
    internal string   ScopeFilter   { get => scopeFilter;   set => scopeFilter   = value; }
    internal int      OwnerId       { get => ownerId;       set => ownerId       = value; }

    [SuppressMessage("Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "<Pending>")]
    internal IReadOnlyList<int> QueryIds(IDbConnection connection, int topCount)
    {
        // Stays empty when BuildCommand reports that nothing can match.
        var list = new List<int>();

        using (var cmd = connection.CreateCommand())
        {
            if (BuildCommand(cmd, topCount))
            {
                using (var reader = cmd.ExecuteReader())
                {
                    // Reads only the first column, as Int32.
                    while (reader.Read())
                        list.Add(reader.GetInt32(0));
                }
            }
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Yields the values of <paramref name="enumType"/> whose names contain <paramref name="name"/>.
    /// </summary>
    private static IEnumerable<int> MatchByName(Type enumType, string name)
    {
        foreach (string enumName in Enum.GetNames(enumType))
        {
            // Case-insensitive substring test; for example "ser" matches both "User" and "Server".
            if (enumName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                yield return Convert.ToInt32(Enum.Parse(enumType, enumName));
        }
    }

    /// <summary>
    /// Yields the values of <paramref name="enumType"/> whose names equal <paramref name="code"/>.
    /// </summary>
    private static IEnumerable<int> MatchByCode(Type enumType, string code)
    {
        foreach (string enumName in Enum.GetNames(enumType))
        {
            // Whole-name, case-insensitive test; "user" matches "User" but not "UserGroup".
            if (string.Equals(enumName, code, StringComparison.OrdinalIgnoreCase))
                yield return Convert.ToInt32(Enum.Parse(enumType, enumName));
        }
    }

    /// <summary>
    /// Intersects the given sequences, skipping null ones.
    /// </summary>
    /// <returns>null if every sequence is null.</returns>
    private static IEnumerable<int> IntersectAll(IEnumerable<int>[] sequences)
    {
        // Null means no filter was given, which differs from an empty set meaning filters were
        // given but nothing matched.
        HashSet<int> result = null;

        foreach (var sequence in sequences)
        {
            if (sequence == null)
                continue;

            // The first non-null sequence seeds the set, and each later one narrows it; {1,2,3}
            // and then {2,3,4} leave {2,3}.
            if (result == null)
                result = new HashSet<int>(sequence);
            else
                result.IntersectWith(sequence);
        }

        return result;
    }

    /// <summary>
    /// Builds the SQL; also parameterizes the SQL command object.
    /// </summary>
    /// <returns>false if no records would match.</returns>
    [SuppressMessage("Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "<Pending>")]
    private bool BuildCommand(IDbCommand cmd, int topCount)
    {
        // Clearing first lets the same command be rebuilt without piling up earlier parameters.
        cmd.Parameters.Clear();

        var sb = new System.Text.StringBuilder(
            @"SELECT Q0.LOG_ID FROM LOG Q0
              INNER JOIN (SELECT CAST(NULL AS ULONGType) AS LOG_ID)Q1 ON(Q0.LOG_ID = Q1.LOG_ID)");

        cmd.AddParameter("LOG_ID", DbType.Int32).Value = topCount;

        if (FromDate > DateTime.MinValue)
        {
            // Inclusive lower bound on LOG_TIME.
            sb.Append(@" INNER JOIN (SELECT CAST(NULL AS DATETIME) AS BEGIN_TIME)Q2 ON(Q0.LOG_TIME >= Q2.BEGIN_TIME)");
            cmd.AddParameter("BEGIN_TIME", DbType.DateTime).Value = FromDate;
        }

        if (ToDate < DateTime.MaxValue)
        {
            // Inclusive upper bound on LOG_TIME.
            sb.Append(@" INNER JOIN (SELECT CAST(NULL AS DATETIME) AS END_TIME)Q3 ON(Q0.LOG_TIME <= Q3.END_TIME)");
            cmd.AddParameter("END_TIME", DbType.DateTime).Value = ToDate;
        }

        IEnumerable<int> objIds = BuildFilterIds();

        // Null means no name, code or id filter is set. An empty result means those filters rule
        // out every row; for example, a name filter giving {1,2} and an id filter giving {3}
        // intersect to nothing.
        if (objIds != null)
        {
            if (!objIds.Any())
                return false;

            // The ids are integers, so they are formatted into the SQL text, and the IN list grows
            // with the number of matches.
            string inList = string.Join(", ", objIds.Select(it => it.ToString()).ToArray());
            sb.Append(@" INNER JOIN (SELECT CAST(NULL AS ULONGType) AS OBJECT_ID)Q4 ON(Q0.OBJECT_ID IN(")
              .Append(inList).Append(@"))");
        }

        // Only an exactly empty IdFilter adds this exclusion; a null IdFilter does not, so null
        // and "" give different queries.
        if (string.Equals(IdFilter, string.Empty))
        {
            string inList = string.Join(", ", EventTextCatalog.GetClassifiedEventIds().Select(it => it.ToString()).ToArray());
            sb.Append(@" INNER JOIN (SELECT CAST(NULL AS VarChar(256)) AS COMPUTER_IP)Q5 ON(Q0.COMPUTER_IP NOT IN(")
              .Append(inList).Append(@"))");
        }

        if (!string.IsNullOrWhiteSpace(ScopeFilter))
        {
            // A scope filter must equal a DETAIL_TYPE member name in full; a blank value skips
            // this join.
            objIds = MatchByCode(typeMaker.GetDefType("DETAIL_TYPE"), ScopeFilter);

            if (!objIds.Any())
                return false;

            string inList = string.Join(", ", objIds.Select(it => it.ToString()).ToArray());
            sb.Append(@" INNER JOIN (SELECT CAST(NULL AS ULONGType) AS DETAIL_TYPE)Q6 ON(Q0.DETAIL_TYPE IN(")
              .Append(inList).Append(@"))");
        }

        // A nonzero OwnerId acts as a minimum SEVERITY (>=), not an exact match.
        if (OwnerId != 0)
        {
            sb.Append(@" INNER JOIN (SELECT CAST(NULL AS INTEGER) AS SEVERITY)Q7 ON(Q0.SEVERITY >= Q7.SEVERITY)");
            cmd.AddParameter("SEVERITY", DbType.Int32).Value = OwnerId;
        }

        // A nonzero PriorityLevel must equal CATEGORY exactly.
        if (PriorityLevel != 0)
        {
            sb.Append(@" INNER JOIN (SELECT CAST(NULL AS INTEGER) AS CATEGORY)Q8 ON(Q0.CATEGORY = Q8.CATEGORY)");
            cmd.AddParameter("CATEGORY", DbType.Int32).Value = PriorityLevel;
        }

        if (!string.IsNullOrWhiteSpace(TagFilter))
        {
            // Same whole-name rule as the scope filter, checked against ACTIVITY_TYPE names.
            objIds = MatchByCode(typeMaker.GetDefType("ACTIVITY_TYPE"), TagFilter);

            if (!objIds.Any())
                return false;

            string inList = string.Join(", ", objIds.Select(it => it.ToString()).ToArray());
            sb.Append(@" INNER JOIN (SELECT CAST(NULL AS ULONGType) AS ACTIVITY_TYPE)Q9 ON(Q0.ACTIVITY_TYPE IN(")
              .Append(inList).Append(@"))");
        }

        // Newest rows come first, and LOG_ID breaks ties between rows with the same EVENT_TIME.
        sb.Append(@" ORDER BY Q0.EVENT_TIME DESC, LOG_ID DESC FETCH FIRST Q0.LOG_ID ROWS ONLY;");
        cmd.CommandText = sb.ToString();
        // Prepare runs after the text and all parameters are in place.
        cmd.Prepare();

        return true;
    }

    IEnumerable<int> BuildFilterIds()
    {
        // The OBJECT_USER type is resolved only when the name or code filter is non-blank, because
        // lazy.Value is read only in those branches. The id filter uses EventTextCatalog instead
        // of this type.
        var lazy = new Lazy<Type>(ResolveDefType);

        return IntersectAll( new IEnumerable<int>[]
            {
                string.IsNullOrWhiteSpace(NameFilter) ? null : MatchByName(lazy.Value, NameFilter),
                string.IsNullOrWhiteSpace(CodeFilter) ? null : MatchByCode(lazy.Value, CodeFilter),
                string.IsNullOrWhiteSpace(IdFilter)   ? null : EventTextCatalog.FindEventIds(IdFilter)
            } );
    }

    Type ResolveDefType() => typeMaker.GetDefType("OBJECT_USER");
}

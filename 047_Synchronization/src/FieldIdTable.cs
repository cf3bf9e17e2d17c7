// Joined from EvteTix 014 (FieldIdTable.cs) into the IXRIREL family for PanelConnection's upload, panel-master synchronization and log upload.
// Its hidden strings (EvteTix's StringLookup numbers) are asked of 047's own string table, ResourceLookup ("#" + n).
using System.Collections.Generic;

/// <summary>
/// Maps known field names to numeric ids; names not in the map are ignored when registering.
/// </summary>
internal sealed class FieldIdTable {
    private static readonly IDictionary<string, int> fieldIds = new Dictionary<string, int> {
        { ResourceLookup.GetString(1514094772), 8 },
        { ResourceLookup.GetString(1514094777), 1 },
        { ResourceLookup.GetString(1514094796), 3 },
        { ResourceLookup.GetString(1514094806), 9 },
        { ResourceLookup.GetString(1514094808), 0 },
        { ResourceLookup.GetString(1514094819), 15 },
        { ResourceLookup.GetString(1514094844), 14 },
        { ResourceLookup.GetString(1514095361), 10 },
        { ResourceLookup.GetString(1514095370), 11 },
        { ResourceLookup.GetString(1514095388), 5 },
        { ResourceLookup.GetString(1514095397), 13 },
        { ResourceLookup.GetString(1514095413), 19 },
        { ResourceLookup.GetString(1514095419), 21 },
        { ResourceLookup.GetString(1514095441), 22 },
        { ResourceLookup.GetString(1514095476), 23 },
        { ResourceLookup.GetString(1514095501), 20 },
        { ResourceLookup.GetString(1514095516), 16 },
        { ResourceLookup.GetString(1514095527), 2 },
        { ResourceLookup.GetString(1514095536), 25 },
        { ResourceLookup.GetString(1514095546), 26 },
        { ResourceLookup.GetString(1514095567), 30 },
        { ResourceLookup.GetString(1514095577), 32 },
        { ResourceLookup.GetString(1514095594), 36 },
        { ResourceLookup.GetString(1514095613), 38 },
        { ResourceLookup.GetString(1514095105), 37 },
        { ResourceLookup.GetString(1514095122), 35 },
        { ResourceLookup.GetString(1514095143), 39 },
        { ResourceLookup.GetString(1514095153), 40 },
        { ResourceLookup.GetString(1514095163), 41 },
        { ResourceLookup.GetString(1514095176), 42 },
        { ResourceLookup.GetString(1514095186), 43 }
    };

    private readonly IDictionary<int, int> values = new Dictionary<int, int>();

    /// <summary>
    /// Throws KeyNotFoundException if field 16 was never registered, unlike TryGetField30.
    /// </summary>
    internal int GetField16() { return this.values[16]; }

    internal int GetField2() { return this.values[2]; }

    /// <summary>
    /// Returns 0 when field 30 is absent, so a missing field and a stored 0 look the same.
    /// </summary>
    internal int TryGetField30() {
        int value;
        if (!this.values.TryGetValue(30, out value)) return 0;
        return value;
    }

    internal static IEnumerable<string> GetNames() { return fieldIds.Keys; }

    internal void Register(string name, int value) {
        int id;
        // Dictionary.Add throws if the same known name, or two names with the same id, are
        // registered twice on one instance.
        if (fieldIds.TryGetValue(name, out id)) this.values.Add(id, value);
    }

    internal bool TryGetField(int id, out int value) { return this.values.TryGetValue(id, out value); }
}

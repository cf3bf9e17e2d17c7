// Joined from EvteTix 014 (FieldIdTable.cs) into the BraleNix family.
using System.Collections.Generic;

/// <summary>
/// Maps known field names to numeric ids; names not in the map are ignored when registering.
/// </summary>
internal sealed class FieldIdTable {
    private static readonly IDictionary<string, int> fieldIds = new Dictionary<string, int> {
        { StringLookup.abh(1514094772), 8 },
        { StringLookup.abh(1514094777), 1 },
        { StringLookup.abh(1514094796), 3 },
        { StringLookup.abh(1514094806), 9 },
        { StringLookup.abh(1514094808), 0 },
        { StringLookup.abh(1514094819), 15 },
        { StringLookup.abh(1514094844), 14 },
        { StringLookup.abh(1514095361), 10 },
        { StringLookup.abh(1514095370), 11 },
        { StringLookup.abh(1514095388), 5 },
        { StringLookup.abh(1514095397), 13 },
        { StringLookup.abh(1514095413), 19 },
        { StringLookup.abh(1514095419), 21 },
        { StringLookup.abh(1514095441), 22 },
        { StringLookup.abh(1514095476), 23 },
        { StringLookup.abh(1514095501), 20 },
        { StringLookup.abh(1514095516), 16 },
        { StringLookup.abh(1514095527), 2 },
        { StringLookup.abh(1514095536), 25 },
        { StringLookup.abh(1514095546), 26 },
        { StringLookup.abh(1514095567), 30 },
        { StringLookup.abh(1514095577), 32 },
        { StringLookup.abh(1514095594), 36 },
        { StringLookup.abh(1514095613), 38 },
        { StringLookup.abh(1514095105), 37 },
        { StringLookup.abh(1514095122), 35 },
        { StringLookup.abh(1514095143), 39 },
        { StringLookup.abh(1514095153), 40 },
        { StringLookup.abh(1514095163), 41 },
        { StringLookup.abh(1514095176), 42 },
        { StringLookup.abh(1514095186), 43 }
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

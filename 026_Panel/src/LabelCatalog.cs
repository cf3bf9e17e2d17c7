/*
 * Holds fixed tables that map small integer codes to display labels and finds a label by table
 * name and code. The constructor builds the label tables and registers each one under a name in
 * LabelTables, which is the only map the lookup methods read. Several tables reuse the same
 * resolved strings, so one label text can appear under different codes in different tables.
 * Unknown table names or codes give an empty string rather than an error.
 */
using System.Collections.Generic;

internal sealed class LabelCatalog
{
    #region Fields
    /// <summary>
    /// Codes 0 and 1 map to the same two strings as codes 1 and 0 of ReversedLabels, in swapped
    /// order.
    /// </summary>
    protected Dictionary<int, string> AlternateLabels;
    protected Dictionary<int, string> ReversedLabels;
    /// <summary>
    /// The widest table, covering codes 0 through 7.
    /// </summary>
    protected Dictionary<int, string> StatusCodeLabels;
    protected Dictionary<int, string> ThreeStateLabels;
    protected Dictionary<int, string> LevelLabels;
    protected Dictionary<int, string> SixStateLabels;
    protected Dictionary<int, string> DirectionLabels;
    protected Dictionary<int, string> ShortLabels;
    protected Dictionary<int, string> BinaryLabels;
    /// <summary>
    /// Name-to-table index; each table is added once here, and a duplicate name would make the
    /// constructor throw.
    /// </summary>
    protected Dictionary<string, Dictionary<int, string>> LabelTables;
    #endregion

    #region Constructors
    public LabelCatalog()
    {
        this.BinaryLabels = new Dictionary<int, string>();
        this.BinaryLabels.Add(0, StringResolver.ResolveString(-296967054));
        this.BinaryLabels.Add(1, StringResolver.ResolveString(-296967074));

        this.AlternateLabels = new Dictionary<int, string>();
        this.AlternateLabels.Add(0, StringResolver.ResolveString(-296966228));
        this.AlternateLabels.Add(1, StringResolver.ResolveString(-296967074));

        this.ReversedLabels = new Dictionary<int, string>();
        this.ReversedLabels.Add(0, StringResolver.ResolveString(-296967074));
        this.ReversedLabels.Add(1, StringResolver.ResolveString(-296966228));

        this.StatusCodeLabels = new Dictionary<int, string>();
        this.StatusCodeLabels.Add(0, StringResolver.ResolveString(-296966228));
        this.StatusCodeLabels.Add(1, StringResolver.ResolveString(-296967074));
        this.StatusCodeLabels.Add(2, StringResolver.ResolveString(-296966214));
        this.StatusCodeLabels.Add(3, StringResolver.ResolveString(-296966263));
        this.StatusCodeLabels.Add(4, StringResolver.ResolveString(-296966164));
        this.StatusCodeLabels.Add(5, StringResolver.ResolveString(-296966153));
        this.StatusCodeLabels.Add(6, StringResolver.ResolveString(-296966208));
        this.StatusCodeLabels.Add(7, StringResolver.ResolveString(-296966355));

        this.ThreeStateLabels = new Dictionary<int, string>();
        this.ThreeStateLabels.Add(0, StringResolver.ResolveString(-296966228));
        this.ThreeStateLabels.Add(1, StringResolver.ResolveString(-296967074));
        this.ThreeStateLabels.Add(2, StringResolver.ResolveString(-296966214));

        this.SixStateLabels = new Dictionary<int, string>();
        this.SixStateLabels.Add(0, StringResolver.ResolveString(-296966228));
        this.SixStateLabels.Add(1, StringResolver.ResolveString(-296967074));
        this.SixStateLabels.Add(2, StringResolver.ResolveString(-296966345));
        this.SixStateLabels.Add(3, StringResolver.ResolveString(-296966393));
        this.SixStateLabels.Add(4, StringResolver.ResolveString(-296966384));
        this.SixStateLabels.Add(5, StringResolver.ResolveString(-296966276));

        this.DirectionLabels = new Dictionary<int, string>();
        this.DirectionLabels.Add(0, StringResolver.ResolveString(-296966324));
        this.DirectionLabels.Add(1, StringResolver.ResolveString(-296966310));

        this.LevelLabels = new Dictionary<int, string>();
        this.LevelLabels.Add(0, StringResolver.ResolveString(-296966485));
        this.LevelLabels.Add(1, StringResolver.ResolveString(-296966473));

        this.ShortLabels = new Dictionary<int, string>();
        this.ShortLabels.Add(0, StringResolver.ResolveString(-296966228));
        this.ShortLabels.Add(1, StringResolver.ResolveString(-296966497));

        this.LabelTables = new Dictionary<string, Dictionary<int, string>>();
        this.LabelTables.Add(StringResolver.ResolveString(-296966429), this.AlternateLabels);
        this.LabelTables.Add(StringResolver.ResolveString(-296966416), this.ReversedLabels);
        this.LabelTables.Add(StringResolver.ResolveString(-296966442), this.StatusCodeLabels);
        this.LabelTables.Add(StringResolver.ResolveString(-296966617), this.ThreeStateLabels);
        this.LabelTables.Add(StringResolver.ResolveString(-296966604), this.LevelLabels);
        this.LabelTables.Add(StringResolver.ResolveString(-296966654), this.SixStateLabels);
        this.LabelTables.Add(StringResolver.ResolveString(-296966640), this.DirectionLabels);
        this.LabelTables.Add(StringResolver.ResolveString(-296966529), this.BinaryLabels);
        this.LabelTables.Add(StringResolver.ResolveString(-296966584), this.ShortLabels);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Returns an empty string for an unknown table name or a code not in that table; a null key
    /// throws from ContainsKey.
    /// </summary>
    public string LookupLabel(string key, int index)
    {
        if (this.LabelTables.ContainsKey(key))
        {
            Dictionary<int, string> values = this.LabelTables[key];
            if (values.ContainsKey(index))
            {
                return values[index];
            }
        }

        return string.Empty;
    }

    public string LookupLabelByKey(string key)
    {
        // Expects exactly one dot, as in name.3, which looks up code 3 in the table called name;
        // none or more than one dot gives an empty string.
        string[] splits = key.Split(new char[] { '.' });
        if (splits.Length != 2)
        {
            return string.Empty;
        }

        // A non-numeric code part gives an empty string; a negative number parses but then matches
        // no table entry.
        if (!int.TryParse(splits[1], out var index))
        {
            return string.Empty;
        }

        return this.LookupLabel(splits[0], index);
    }
    #endregion
}

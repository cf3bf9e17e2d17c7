/*
 * Converts integer choice keys to display strings and back for a property grid, offering only the
 * entries that GetEntries returns for the panel held in the context's PropBag. GetEntries loads
 * those entries once through QueryEntries and caches them, so every later conversion on the same
 * converter instance reuses the first result. The nested ChoiceGroup and ChoiceItem types read a
 * panel's slots and numbered locations from the database, and ChoiceLookup combines both to decide
 * whether a position can be taken by a given ChoiceKind. Each nested converter subclass only fixes
 * the ChoiceKind stored in state.
 */
using System;
using System.ComponentModel;
using System.Data;
using ZalvaRel.Configuration;
using System.Linq;
using ZalvaRel.Extensions;
using ZENBEZA.Config;
using System.Collections.Generic;

abstract partial class ChoiceConverter : StringConverterValidate
{
    /// <summary>
    /// Set once from the kind that each nested subclass passes to the constructor.
    /// </summary>
    readonly ChoiceKind state;
    /// <summary>
    /// Null until the first GetEntries call, then reused, so later calls ignore the bag they are
    /// given.
    /// </summary>
    KeyValuePair<int?, string>[] entries;
    /// <summary>
    /// Private, so only the nested subclasses below can create converters.
    /// </summary>
    ChoiceConverter(ChoiceKind eType)
    {
        this.state = eType;
    }

    /// <summary>
    /// get a value indicating that custom values should be presented.
    /// </summary>
    public override bool GetStandardValuesSupported(ITypeDescriptorContext pTran)
    {
        return true;
    }
    /// <summary>
    /// Retrieves a value indicating if custom values can be contained or if the collection 
    /// returned by GetStandardValues is exhaustive.
    /// </summary>
    /// <returns>true, if the collection returned by GetStandardValues is exhaustive, Otherwise false.</returns>
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext pTran)
    {
        return true;
    }
    /// <summary>
    /// Always returns a collection with JUST used strings.
    /// </summary>
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext pTran)
    {
        // The context must be non-null with a PropBag instance, because GetEntries reads that
        // bag's data on its first call.
        PropBag bag = pTran.Instance as PropBag;
        PropertySpecDescriptor desc = pTran.PropertyDescriptor as PropertySpecDescriptor;
        // The grid is offered display strings, not keys; ConvertFrom maps a chosen string back to
        // its key.
        var collection = this.GetEntries(bag, desc).Select(y => y.Value).ToArray();
        return new StandardValuesCollection(collection);
    }

    public override bool CanConvertTo(ITypeDescriptorContext pTran, Type pDestType)
    {
        // Conversion needs a context because the entries are found through the context's instance.
        return pTran != null && pDestType == typeof(string);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext pTran, Type pSourceType)
    {
        return pTran != null && pSourceType == typeof(string);
    }

    public override object ConvertFrom(ITypeDescriptorContext pTran, System.Globalization.CultureInfo pCulture, object pValue)
    {
        // Null or empty text gives a null key, which AcceptNull allows.
        if (pValue == null)
        {
            return null;
        }
        string text = (string)pValue;
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        PropBag bag = pTran.Instance as PropBag;
        PropertySpecDescriptor desc = pTran.PropertyDescriptor as PropertySpecDescriptor;
        // First an exact, case-sensitive match on a display string returns that entry's key, which
        // may itself be null.
        foreach (var entry in this.GetEntries(bag, desc))
        {
            if (StringComparer.Ordinal.Equals((string)pValue, entry.Value))
            {
                return entry.Key;
            }
        }
        // Otherwise the text must parse as an int that is also an entry key: "7" returns 7 only if
        // some entry has key 7, else the second exception is thrown.
        int number;
        if (!int.TryParse(text, out number))
        {
            // Text that is neither a display string nor an integer is rejected here.
            throw new ArgumentOutOfRangeException(StringTable.GetString2(908981097), pValue, string.Empty);
        }
        foreach (var entry in this.GetEntries(bag, desc))
        {
            if (entry.Key == number)
            {
                return number;
            }
        }
        throw new ArgumentOutOfRangeException(StringTable.GetString2(908981118), pValue, string.Empty);
    }

    public override object ConvertTo(ITypeDescriptorContext pTran, System.Globalization.CultureInfo pCulture, object pValue, Type pDestType)
    {
        // Strings pass through unchanged, so text already shown is not looked up again.
        if (pValue is string && pDestType == typeof(string))
        {
            return pValue;
        }
        // DBNull and null both display as an empty string.
        if (pValue is DBNull || pValue == null)
        {
            return string.Empty;
        }
        PropBag bag = pTran.Instance as PropBag;
        PropertySpecDescriptor desc = pTran.PropertyDescriptor as PropertySpecDescriptor;
        // A bool maps to 1 or 0 so it can be looked up as a key; any other value must be a boxed
        // int, or the cast throws InvalidCastException.
        int number = pValue.GetType() == typeof(bool) ? ((bool)pValue ? 1 : 0) : (int)pValue;
        foreach (var entry in this.GetEntries(bag, desc))
        {
            if (entry.Key == number)
            {
                return entry.Value;
            }
        }
        // A key with no matching entry is shown as its number, so 42 displays as "42".
        return number.ToString();
    }

    /// <summary>
    /// This accepts null to a NULL
    /// </summary>
    public override bool AcceptNull(PropBag bag)
    {
        return true;
    }

    public override bool Validate(PropBag bag, string value)
    {
        // Any text passes here; text that matches no entry is rejected when ConvertFrom throws.
        return true;
    }

    /// <summary>
    /// Builds and disposes its own command on the given connection and does not touch the entries
    /// cache, reporting whether any queried entry key equals thisPanelID.
    /// </summary>
    internal bool HasEntry(int currentOuput, int currentInput, int thisPanelID, IDbConnection connection)
    {
        using (var command = connection.CreateCommand())
        {
            return this.QueryEntries(currentInput, currentOuput, command)
                .Any(y => y.Key == thisPanelID);
        }
    }

    IEnumerable<KeyValuePair<int?, string>> GetEntries(PropBag bag, PropertySpecDescriptor desc)
    {
        if (null == this.entries)
        {
            // On the first call only, the first item of the bag's keyValuesList, cast to int,
            // becomes the output argument, or 0 when that list is null or empty; the bag must be
            // non-null.
            TTableData inputData = bag.AdditionlData;
            int output = 0;
            if (inputData.keyValuesList != null && inputData.keyValuesList.Count > 0)
            {
                output = (int)inputData.keyValuesList[0];
            }

            // ToArray runs the query once so the cached array holds its results.
            this.entries = this.QueryEntries(output, bag.PanelID, bag.DBCommand).ToArray();
        }
        return this.entries;
    }

    /// <summary>
    /// Returns the Arcid and Status of the panel's single 'Status' row; no row, or more than one
    /// row, throws InvalidOperationException.
    /// </summary>
    KeyValuePair<int, int> ReadPair(IDbCommand command, int panelID)
    {
        // Clearing first lets a reused command be rebound without parameters left over from an
        // earlier query.
        command.Parameters.Clear();
        // The placeholder is bound by name to the parameter added below.
        command.CommandText = "SELECT Arcid, Status FROM dbo.SystemStatuses WHERE PanelID = @PANEL_ID AND Property = 'Status'";
        command.AddParameter("@PANEL_ID", DbType.Int32).Value = panelID;
        using (var reader = command.ExecuteReader())
        {
            if (!reader.Read())
            {
                throw new InvalidOperationException("status and alarm on the system panel does not exist");
            }
            int arcid = reader.GetInt32(0);
            int status = reader.GetInt32(1);
            // A second successful Read means the panel has more than one matching row.
            if (reader.Read())
            {
                throw new InvalidOperationException("more than one panel found, this is not allowed!");
            }
            return new KeyValuePair<int, int>(arcid, status);
        }
    }

    /// <summary>
    /// Each nested converter only picks the ChoiceKind handed to the base constructor.
    /// </summary>
    internal sealed class Door4Converter : ChoiceConverter
    {
        public Door4Converter() : base(ChoiceKind.Door4) { }
    }

    internal sealed class SecondConverter : ChoiceConverter
    {
        public SecondConverter() : base(ChoiceKind.Second) { }
    }

    internal sealed class WarningConverter : ChoiceConverter
    {
        public WarningConverter() : base(ChoiceKind.Warning) { }
    }

    internal sealed class ForcedConverter : ChoiceConverter
    {
        public ForcedConverter() : base(ChoiceKind.Forced) { }
    }

    internal sealed class DotlConverter : ChoiceConverter
    {
        public DotlConverter() : base(ChoiceKind.Dotl) { }
    }

    internal sealed class AlarmConverter : ChoiceConverter
    {
        public AlarmConverter() : base(ChoiceKind.Alarm) { }
    }

    internal sealed class Door3Converter : ChoiceConverter
    {
        public Door3Converter() : base(ChoiceKind.Door3) { }
    }

    /// <summary>
    /// specify panel output point types we care about
    /// </summary>
    enum ChoiceKind { None, Door3, Door4, Dotl, Warning, Forced, Alarm, Second };

    /// <summary>
    /// One slot row of a panel; its setters are private, so its values come only from LoadSlots.
    /// </summary>
    sealed class ChoiceGroup
    {
        /// <summary>
        /// Reads every row into a new ChoiceGroup, taking columns 0 to 9 in order as channel,
        /// group, count, rank, number, left, right, top, bottom and enabled.
        /// </summary>
        internal static IList<ChoiceGroup> LoadSlots(IDbCommand command, int panelID)
        {
            var result = new List<ChoiceGroup>();
            command.Parameters.Clear();
            command.CommandText = ChoiceGroup.configurationSqlQuery;
            command.AddParameter("@PANEL_ID", DbType.Int32).Value = panelID;
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    ChoiceGroup retVal = new ChoiceGroup();
                    retVal.SetChannelId(reader.GetInt32(0));
                    retVal.SetGroupId(reader.GetInt32(1));
                    retVal.SetCount(reader.GetInt32(2));
                    retVal.SetRank(reader.GetInt32(3));
                    retVal.SetNumber(reader.GetInt32(4));
                    retVal.SetLeft(reader.GetInt32(5));
                    retVal.SetRight(reader.GetInt32(6));
                    retVal.SetTop(reader.GetInt32(7));
                    retVal.SetBottom(reader.GetInt32(8));
                    retVal.SetEnabled(reader.GetBoolean(9));
                    result.Add(retVal);
                }
            }
            return result;
        }

        /// <summary>
        /// return the channel offset so that the first valid channel number is 1.
        /// </summary>
        internal static int GetBandIndex(int value)
        {
            // Positions count in blocks of 32 from 17: 17 gives 1, 48 gives 32 and 49 gives 1
            // again; below 17 the result is zero or negative because the C# remainder keeps the
            // sign, so 16 gives 0 and 1 gives -15.
            return ((value - ChoiceGroup.FirstValidPosition) % ChoiceGroup.ItemsPerBlock) + 1;
        }

        internal int NextNumber()
        {
            int band = ChoiceGroup.GetBandIndex(this.Number());
            // Only an enabled slot with a positive count whose band is 1 to 15 has a following
            // position: Number 31 (band 15) gives 32, while Number 32 (band 16) gives 0, meaning
            // none.
            if (!this.IsEnabled() || this.Count() <= 0 || band <= 0 || band >= 16)
            {
                return 0;
            }
            return this.Number() + 1;
        }

        internal int ChannelId() { return this.channelId; }
        void SetChannelId(int value) { this.channelId = value; }
        internal int GroupId() { return this.groupId; }
        void SetGroupId(int value) { this.groupId = value; }
        internal int Count() { return this.count; }
        void SetCount(int value) { this.count = value; }
        internal int Rank() { return this.rank; }
        void SetRank(int value) { this.rank = value; }
        internal int Number() { return this.number; }
        void SetNumber(int value) { this.number = value; }
        internal int Left() { return this.left; }
        void SetLeft(int value) { this.left = value; }
        internal int Right() { return this.right; }
        void SetRight(int value) { this.right = value; }
        internal int Top() { return this.top; }
        void SetTop(int value) { this.top = value; }
        internal int Bottom() { return this.bottom; }
        void SetBottom(int value) { this.bottom = value; }
        internal bool IsEnabled() { return this.enabled; }
        void SetEnabled(bool value) { this.enabled = value; }

        int channelId;
        int groupId;
        int count;
        int rank;
        int number;
        int left;
        int right;
        int top;
        int bottom;
        bool enabled;

        /// <summary>
        /// These match ChoiceItem's expansion numbering, whose first row covers 17 to 48 in 32
        /// columns.
        /// </summary>
        const int FirstValidPosition = 17;
        const int ItemsPerBlock = 32;
        const string configurationSqlQuery = @"SELECT PositionID, OutputID, OutputStatus FROM dbo.PanelOutputInfo WHERE PanelID = @PANEL_ID";
    }

    /// <summary>
    /// Answers placement questions against the locations and slots the caller supplies; it runs no
    /// queries itself.
    /// </summary>
    sealed class ChoiceLookup
    {
        readonly ICollection<ChoiceItem> locations = new List<ChoiceItem>();
        readonly ICollection<ChoiceGroup> slots = new List<ChoiceGroup>();

        internal ChoiceLookup(ICollection<ChoiceItem> locations, ICollection<ChoiceGroup> slots)
        {
            this.locations = locations;
            this.slots = slots;
        }

        /// <summary>
        /// Decides whether position may be taken in group for kind; Single throws
        /// InvalidOperationException unless exactly one slot has that group id.
        /// </summary>
        internal bool CanPlace(int group, int position, ChoiceKind kind)
        {
            ChoiceGroup current = this.slots.Single(y => y.GroupId() == group);
            // Kinds other than Door3, Door4 and Second only require that no slot already has this
            // position as its Number.
            if (kind != ChoiceKind.Door4 && kind != ChoiceKind.Door3 && kind != ChoiceKind.Second)
            {
                return !this.slots.Where(y => y.Number() == position).Any();
            }
            bool isEmpty = current.Count() == 0;
            // For the pairing kinds the position must match exactly one location, or Single
            // throws.
            bool isOccupied = this.locations.Single(y => y.GetNumber() == position).IsOccupied();
            bool isDoor3 = kind == ChoiceKind.Door3;
            // Rejects an empty group at a free location, and Door3 into a non-empty group at an
            // occupied location.
            if ((isEmpty && !isOccupied) || (!isEmpty && isOccupied && isDoor3))
            {
                return false;
            }
            int adjacent = 0;
            // Only an enabled group with a positive count claims a second position: Door3 and
            // Door4 take the next one, Second the previous one, and it must stay in the same band.
            if (current.IsEnabled() && current.Count() > 0)
            {
                int band = ChoiceGroup.GetBandIndex(position);
                if (kind == ChoiceKind.Door3 || kind == ChoiceKind.Door4)
                {
                    // Position 32 is band 16, so a door cannot pair there, while position 31 pairs
                    // with 32.
                    if (band + 1 > 16)
                    {
                        return false;
                    }
                    adjacent = position + 1;
                }
                else if (kind == ChoiceKind.Second)
                {
                    // Position 17 is band 1 and has no previous position within its band.
                    if (band - 1 <= 0)
                    {
                        return false;
                    }
                    adjacent = position - 1;
                }
                else
                {
                    return false;
                }
            }
            // Each other group blocks both the position and its adjacent position if either equals
            // its number, its following number, or any of its four sides.
            foreach (ChoiceGroup other in this.slots.Where(y => y.GroupId() != group))
            {
                if (other.Number() == position || other.NextNumber() == position || other.Left() == position
                    || other.Right() == position || other.Top() == position || other.Bottom() == position)
                {
                    return false;
                }
                if (adjacent > 0)
                {
                    if (other.Number() == adjacent || other.NextNumber() == adjacent || other.Left() == adjacent
                        || other.Right() == adjacent || other.Top() == adjacent || other.Bottom() == adjacent)
                    {
                        return false;
                    }
                }
            }
            // The group's own sides also block both positions, though its own Number does not.
            if (adjacent > 0)
            {
                if (adjacent == current.Left() || adjacent == current.Right() || adjacent == current.Top() || adjacent == current.Bottom())
                {
                    return false;
                }
            }
            if (position == current.Left() || position == current.Right() || position == current.Top() || position == current.Bottom())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks whether a channel's slot can advance one position: it needs a positive count and
        /// a non-zero number, must stay in band 16 or below, and must pass CanPlace as Second at
        /// Number + 1; Single throws unless exactly one slot has that channel id.
        /// </summary>
        internal bool CanShift(int channel)
        {
            ChoiceGroup current = this.slots.Single(y => y.ChannelId() == channel);
            if (current.Count() == 0)
            {
                return false;
            }
            if (current.Number() == 0)
            {
                return false;
            }
            // Number 32 is band 16, so there is no position after it in its band; Number 31 may
            // move on to 32.
            if (ChoiceGroup.GetBandIndex(current.Number()) + 1 > 16)
            {
                return false;
            }
            // The channel's group id is passed, as CanPlace expects.
            return this.CanPlace(current.GroupId(), current.Number() + 1, ChoiceKind.Second);
        }
    }

    /// <summary>
    /// One numbered location built by LoadLocations, with its kind, row and column, plus a name
    /// once it is marked occupied.
    /// </summary>
    sealed class ChoiceItem
    {
        int number;
        bool occupied;
        string text;
        ELocation kind;
        int row;
        int column;

        internal int GetNumber() { return this.number; }
        void SetNumber(int value) { this.number = value; }
        internal bool IsOccupied() { return this.occupied; }
        void SetOccupied(bool value) { this.occupied = value; }
        internal string GetText() { return this.text; }
        void SetText(string value) { this.text = value; }
        internal ELocation GetKind() { return this.kind; }
        void SetKind(ELocation value) { this.kind = value; }
        internal int GetRow() { return this.row; }
        void SetRow(int value) { this.row = value; }
        internal int GetColumn() { return this.column; }
        void SetColumn(int value) { this.column = value; }

        /// <summary>
        /// Builds expansion, relay and panel locations from the first two queries and a local
        /// count, then marks the ones returned by the third query as occupied.
        /// </summary>
        internal static ICollection<ChoiceItem> LoadLocations(IDbCommand command, int panelID)
        {
            var result = new List<ChoiceItem>();
            bool hasFirstRow = false;
            command.Parameters.Clear();
            command.CommandText = StringTable.GetString2(908980960);
            command.AddParameter("@PANEL_ID", DbType.Int32).Value = panelID;
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    int row = reader.GetInt32(0);
                    if (row == 1)
                    {
                        hasFirstRow = true;
                    }
                    // Expansion row r covers the 32 numbers after 16 + 32 * (r - 1): row 1 is 17
                    // to 48, row 2 is 49 to 80.
                    int offset = 16 + 32 * (row - 1);
                    for (int column = 1; column <= 32; column++)
                    {
                        ChoiceItem item = new ChoiceItem();
                        item.SetNumber(offset + column);
                        item.SetKind(ELocation.Expansion);
                        item.SetRow(row);
                        item.SetColumn(column);
                        result.Add(item);
                    }
                }
            }
            command.Parameters.Clear();
            command.CommandText = StringTable.GetString2(908980900);
            command.AddParameter("@PANEL_ID", DbType.Int32).Value = panelID;
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    int row = reader.GetInt32(0);
                    // Relay row r covers the 8 numbers after 1000 + 8 * (r - 1): row 1 is 1001 to
                    // 1008, row 2 is 1009 to 1016.
                    int offset = 1000 + 8 * (row - 1);
                    for (int column = 1; column <= 8; column++)
                    {
                        ChoiceItem item = new ChoiceItem();
                        item.SetNumber(offset + column);
                        item.SetKind(ELocation.Relay);
                        item.SetRow(row);
                        item.SetColumn(column);
                        result.Add(item);
                    }
                }
            }
            // With expansion row 1 present, panel numbers stop at 16; with 24 they would repeat 17
            // to 24 and make the SingleOrDefault lookup below throw.
            int localCount = hasFirstRow ? 16 : 24;
            for (int i = 1; i <= localCount; i++)
            {
                ChoiceItem item = new ChoiceItem();
                item.SetNumber(i);
                item.SetKind(ELocation.Panel);
                result.Add(item);
            }
            command.Parameters.Clear();
            command.CommandText = StringTable.GetString2(908980839);
            command.AddParameter("@PANEL_ID", DbType.Int32).Value = panelID;
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    int index = reader.GetInt32(0);
                    string name = reader.GetString(1);
                    // An index with no location is skipped, and two locations sharing a number
                    // would throw; a match takes the name from column 1.
                    ChoiceItem item = result.SingleOrDefault(y => y.GetNumber() == index);
                    if (item != null)
                    {
                        item.SetOccupied(true);
                        item.SetText(name);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Picks one of six formats by occupancy and kind: expansion and relay show column and row,
        /// other kinds show the number, and occupied locations add their text.
        /// </summary>
        public override string ToString()
        {
            if (this.IsOccupied())
            {
                switch (this.GetKind())
                {
                    case ELocation.Expansion:
                        return CultureResources.Format(StringTable.GetString2(908980779), new object[] { this.GetColumn(), this.GetRow(), this.GetText() });
                    case ELocation.Relay:
                        return CultureResources.Format(StringTable.GetString2(908981207), new object[] { this.GetColumn(), this.GetRow(), this.GetText() });
                    default:
                        return CultureResources.Format(StringTable.GetString2(908981237), new object[] { this.GetNumber(), this.GetText() });
                }
            }
            switch (this.GetKind())
            {
                case ELocation.Expansion:
                    return CultureResources.Format(StringTable.GetString2(908981140), new object[] { this.GetColumn(), this.GetRow() });
                case ELocation.Relay:
                    return CultureResources.Format(StringTable.GetString2(908981172), new object[] { this.GetColumn(), this.GetRow() });
                default:
                    return CultureResources.Format(StringTable.GetString2(908981078), new object[] { this.GetNumber() });
            }
        }
    }
}

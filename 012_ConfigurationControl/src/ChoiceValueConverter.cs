/*
 * Maps location numbers to display labels and back for a property grid, offering only the
 * locations that one door record may still take. Each nested subclass fixes a ChoiceSlot. On first
 * use the converter reads the panel's allowed number range, its locations and its door rows
 * through the PropBag's command. It filters the locations with ChoiceContext.CanPlace and caches
 * the result. ConvertFrom and ConvertTo then translate against that cached list, while
 * ExistsInDatabase runs the same filtering without the cache. All queries share one command, so
 * each loader clears its parameters and replaces its text before running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

        /// <summary>
        /// The constructor is private, so only the nested subclasses at the end can derive from
        /// this class; each one passes the ChoiceSlot that picks the branch CanPlace takes.
        /// </summary>
        internal abstract class ChoiceValueConverter : StringConverterValidate 
    {
        /// <summary>
        /// Selects the placement rule. Door3, Door4 and Second get the paired-number checks in
        /// CanPlace; every other value only checks clashes with other doors. None is not passed by
        /// any nested subclass.
        /// </summary>
        private enum ChoiceSlot
        {
            None = 0,
            Door3,
            Door4,
            Dotl,
            Warning,
            Forced,
            Alarm,
            Second
        }

        private readonly ChoiceSlot kind;

        /// <summary>
        /// Number and label pairs, filled on the first GetEntries call and kept for the life of
        /// this converter instance; nothing resets it.
        /// </summary>
        private KeyValuePair<int?, string>[] cache;

        private ChoiceValueConverter(ChoiceSlot kind)
        {
            this.kind = kind;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// The standard values are the labels, not the numbers, so the grid shows labels and relies
        /// on ConvertFrom to map a chosen label back to its number.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var prop = context.Instance as PropBag;
            var propDesc = context.PropertyDescriptor as PropertySpecDescriptor;

            return new StandardValuesCollection(GetEntries(prop, propDesc).Select(kv => kv.Value).ToArray());
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Both directions need a context, because every conversion reads the PropBag and the
            // descriptor from it.
            return context != null && destinationType == typeof(string);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return context != null && sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Null and empty text both clear the value, which AcceptNull permits.
            if (value == null)
            {
                return null;
            }

            var sValue = (string)value;
            if (string.IsNullOrEmpty(sValue))
            {
                return null;
            }

            var prop = context.Instance as PropBag;
            var propDesc = context.PropertyDescriptor as PropertySpecDescriptor;

            // The label match is tried first with ordinal comparison, so a label that looks like a
            // number resolves to its own key before any parsing.
            foreach (var item in GetEntries(prop, propDesc))
            {
                if (StringComparer.Ordinal.Equals((string)value, item.Value))
                    return item.Key;
            }

            // Numeric text is accepted only if that number is one of the listed keys. For example,
            // "18" returns 18 when location 18 is listed; anything else throws
            // ArgumentOutOfRangeException.
            int val;
            if (!int.TryParse(sValue, out val))
            {
                throw new ArgumentOutOfRangeException("value", value, string.Empty);
            }

            foreach (var item in GetEntries(prop, propDesc))
            {
                if (val == item.Key)
                    return val;
            }

            throw new ArgumentOutOfRangeException("value", value, string.Empty);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Text passes through unchanged, so a label the grid already holds is not looked up
            // again.
            if (value is string && destinationType == typeof(string))
            {
                return value;
            }

            if (value is DBNull || value == null)
            {
                return string.Empty;
            }

            var prop = context.Instance as PropBag;
            var propDesc = context.PropertyDescriptor as PropertySpecDescriptor;

            // A bool maps to 1 or 0, and any other value is unboxed as int, so a boxed value of
            // another type makes this cast throw. For example, true becomes 1 and then the label
            // of location 1, if listed.
            var ival = (value.GetType() == typeof(bool)) ? (bool)value ? 1 : 0 : (int)value;

            foreach (var item in GetEntries(prop, propDesc))
            {
                if (ival == item.Key)
                    return item.Value;
            }

            // A number that is not in the list, such as one another door now holds, still shows as
            // its plain digits.
            return ival.ToString();
        }

        /// <summary>
        /// Both checks always succeed; the allowed values are enforced by the exclusive standard
        /// list and by ConvertFrom throwing on non-members.
        /// </summary>
        public override bool AcceptNull(PropBag prop)
        {
            return true;
        }

        public override bool Validate(PropBag prop, string saAgainst)
        {
            return true;
        }

        /// <summary>
        /// Runs the filtering for doorId directly, bypassing the cache, and reports whether
        /// expectedId is among the places that door may take. QueryEntries is lazy and runs its
        /// queries only while Any enumerates, which happens inside the using block before the
        /// command is disposed.
        /// </summary>
        internal bool ExistsInDatabase(int panelId, int doorId, int expectedId, IDbConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                return QueryEntries(doorId, panelId, cmd).Any(kv => kv.Key == expectedId);
            }
        }

        /// <summary>
        /// On the first call, the door id comes from the first element of
        /// prop.AdditionlData.keyValuesList, or is 0 if that list is null or empty. Later calls
        /// return the cached array whatever prop is passed, and d is not read.
        /// </summary>
        private System.Collections.Generic.IEnumerable<KeyValuePair<int?, string>> GetEntries(PropBag prop, PropertySpecDescriptor d)
        {
            if (cache == null)
            {
                var keyVal = prop.AdditionlData;
                var def = 0;
                if (keyVal.keyValuesList != null && keyVal.keyValuesList.Count > 0)
                    def = (int)keyVal.keyValuesList[0];

                // ToArray forces the lazy query to run now, against prop.DBCommand, and stores a
                // fixed snapshot.
                cache = QueryEntries(def, prop.PanelID, prop.DBCommand).ToArray();
            }

            return cache;
        }

        /// <summary>
        /// This is an iterator, so no query runs until the result is enumerated. Each run loads the
        /// range, places and doors. For each door whose Id equals def, it yields the places whose
        /// Number lies in the inclusive range and that CanPlace allows, ordered by Number. If no
        /// door has that Id, the sequence is empty.
        /// </summary>
        private System.Collections.Generic.IEnumerable<KeyValuePair<int?, string>> QueryEntries(int def, int panelId, IDbCommand cmd)
        {
            var pair = ReadLocationPair(cmd, panelId);

            var places = ChoiceItem.LoadLocations(cmd, panelId);
            var doors = ChoiceItemFilter.LoadDoors(cmd, panelId);
            // The context gets the full place and door lists, so CanPlace sees every door,
            // including the one being edited.
            var checker = new ChoiceContext(places, doors);

            foreach (var door in doors)
            {
                if (door.Id != def)
                    continue;

                var choices = places
                    .Where(p => pair.Key <= p.Number && p.Number <= pair.Value)
                    .Where(p => checker.CanPlace(door.Id, p.Number, kind))
                    .OrderBy(p => p.Number);

                foreach (var place in choices)
                {
                    yield return new KeyValuePair<int?, string>(place.Number, place.ToString());
                }
            }
        }

        /// <summary>
        /// Reads the inclusive lower and upper number bounds from the panel's panel type. Exactly
        /// one row must come back; no row or a second row throws InvalidOperationException with a
        /// looked-up message.
        /// </summary>
        private KeyValuePair<int, int> ReadLocationPair(IDbCommand cmd, int panelId)
        {
            cmd.Parameters.Clear();
            cmd.CommandText = @"SELECT I_O_CONF_MIN_UNIT, I_O_CONF_MAX_UNIT FROM PANEL_TYPE, PANEL WHERE PANEL_TYPE.PANEL_TYPE_ID = PANEL.PANEL_TYPE_ID AND PANEL.PANEL_ID=@panelId";
            cmd.AddParameter("@panelId", DbType.Int32).Value = panelId;

            using (var reader = cmd.ExecuteReader())
            {
                if (!reader.Read())
                    throw new InvalidOperationException(StringLookup.Lookup(653556327));

                var minIZone = reader.GetInt32(0);
                var maxIZone = reader.GetInt32(1);

                if (reader.Read())
                    throw new InvalidOperationException(StringLookup.Lookup(653556398));

                return new KeyValuePair<int, int>(minIZone, maxIZone);
            }
        }

        /// <summary>
        /// One row of the door query, read by column position. Slot, NextSlot, Zone, Mode, Level
        /// and Code are the location numbers this door occupies, and CanPlace checks candidates
        /// against them.
        /// </summary>
        private sealed class ChoiceItemFilter
        {
            private int id;
            private int panel;
            private int address;
            private int group;
            private int slot;
            private int zone;
            private int mode;
            private int level;
            private int code;
            private bool enabled;

            internal int Id
            {
                get { return id; }
                private set { id = value; }
            }

            internal int Panel
            {
                get { return panel; }
                private set { panel = value; }
            }

            internal int Address
            {
                get { return address; }
                private set { address = value; }
            }

            internal int Group
            {
                get { return group; }
                private set { group = value; }
            }

            internal int Slot
            {
                get { return slot; }
                private set { slot = value; }
            }

            internal int Zone
            {
                get { return zone; }
                private set { zone = value; }
            }

            internal int Mode
            {
                get { return mode; }
                private set { mode = value; }
            }

            internal int Level
            {
                get { return level; }
                private set { level = value; }
            }

            internal int Code
            {
                get { return code; }
                private set { code = value; }
            }

            internal bool IsEnabled
            {
                get { return enabled; }
                private set { enabled = value; }
            }

            /// <summary>
            /// Returns the number after Slot only when the door is enabled, has a positive Address
            /// and Slot's index in its 32-number block is 1 to 15; otherwise it returns 0, which
            /// matches no place. For example, Slot 17 has index 1 and gives 18, while Slot 32 has
            /// index 16 and gives 0.
            /// </summary>
            internal int NextSlot()
            {
                var index = GetSlotIndex(Slot);
                if (!IsEnabled || Address <= 0 || index <= 0 || index >= 16)
                    return 0;

                return Slot + 1;
            }

            /// <summary>
            /// The command text comes from StringLookup. The columns must come back in the order
            /// read below, and none may be DBNull, since GetInt32 and GetBoolean throw on it.
            /// </summary>
            internal static IList<ChoiceItemFilter> LoadDoors(IDbCommand cmd, int panelId)
            {
                var list = new List<ChoiceItemFilter>();

                cmd.Parameters.Clear();
                cmd.CommandText = StringLookup.Lookup(653550946);
                cmd.AddParameter("@panelId", DbType.Int32).Value = panelId;

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var door = new ChoiceItemFilter
                        {
                            Id = reader.GetInt32(0),
                            Panel = reader.GetInt32(1),
                            Address = reader.GetInt32(2),
                            Group = reader.GetInt32(3),
                            Slot = reader.GetInt32(4),
                            Zone = reader.GetInt32(5),
                            Mode = reader.GetInt32(6),
                            Level = reader.GetInt32(7),
                            Code = reader.GetInt32(8),
                            IsEnabled = reader.GetBoolean(9)
                        };
                        list.Add(door);
                    }
                }

                return list;
            }

            /// <summary>
            /// Gives a number's position in its 32-number block starting at 17, matching how
            /// LoadLocations numbers zone places: 17 gives 1, 48 gives 32 and 49 gives 1 again.
            /// With C# remainder, numbers below 17 give zero or less (16 gives 0, 1 gives -15), and
            /// callers treat that as out of range.
            /// </summary>
            internal static int GetSlotIndex(int slot)
            {
                return (slot - 17) % 32 + 1;
            }
        }

        private sealed class ChoiceContext
        {
            /// <summary>
            /// The initial empty lists are replaced by the constructor arguments, so the context
            /// holds references to the caller's collections.
            /// </summary>
            private readonly ICollection<ChoiceItem> places = new List<ChoiceItem>();
            private readonly ICollection<ChoiceItemFilter> doors = new List<ChoiceItemFilter>();

            internal ChoiceContext(ICollection<ChoiceItem> places, ICollection<ChoiceItemFilter> doors)
            {
                this.places = places;
                this.doors = doors;
            }

            /// <summary>
            /// panel is a door Id; Single throws unless exactly one door has it.
            /// </summary>
            internal bool CanPlace(int panel, int slot, ChoiceSlot kind)
            {
                var door = doors.Single(d => d.Id == panel);

                // For kinds other than Door3, Door4 and Second, a place is allowed when no other
                // door uses it as Slot, NextSlot, Zone, Mode, Level or Code. The door's own
                // numbers are not checked on this path.
                if (kind != ChoiceSlot.Door4 && kind != ChoiceSlot.Door3 && kind != ChoiceSlot.Second)
                {
                    return !doors.Where(d => d.Id != panel && (d.Slot == slot || d.NextSlot() == slot || d.Zone == slot || d.Mode == slot || d.Level == slot || d.Code == slot)).Any();
                }

                var noAddress = door.Address == 0;
                // The slot must appear exactly once among places, or Single throws.
                var hasName = places.Single(p => p.Number == slot).HasName;
                var isDoor3 = kind == ChoiceSlot.Door3;

                // && binds tighter than ||, so this rejects two cases: a door with no Address
                // choosing an unnamed place, and a door with an Address choosing a named place as
                // Door3.
                if (noAddress && !hasName || !noAddress && hasName && isDoor3)
                    return false;

                var next = 0;
                // For an enabled door with a positive Address, the choice occupies two numbers:
                // Door3 and Door4 also take the next one, and Second also takes the previous one.
                // For example, Door4 at 17 (index 1) pairs with 18, and 32 (index 16) is refused.
                // Second at 17 is refused, while Second at 18 pairs with 17. Otherwise next stays
                // 0 and only slot is checked.
                if (door.IsEnabled && door.Address > 0)
                {
                    var index = ChoiceItemFilter.GetSlotIndex(slot);
                    if (kind == ChoiceSlot.Door3 || kind == ChoiceSlot.Door4)
                    {
                        if (index + 1 > 16)
                            return false;

                        next = slot + 1;
                    }
                    else if (kind == ChoiceSlot.Second)
                    {
                        if (index - 1 <= 0)
                            return false;

                        next = slot - 1;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Both the chosen number and its partner must be free of every other door's
                // occupied numbers, including that door's NextSlot.
                foreach (var other in doors.Where(d => d.Id != panel))
                {
                    if (other.Slot == slot || other.NextSlot() == slot || other.Zone == slot || other.Mode == slot || other.Level == slot || other.Code == slot)
                        return false;

                    if (next > 0)
                    {
                        if (other.Slot == next || other.NextSlot() == next || other.Zone == next || other.Mode == next || other.Level == next || other.Code == next)
                            return false;
                    }
                }

                // Against its own door, only Zone, Mode, Level and Code are compared, not Slot, so
                // choosing the door's current Slot again is not refused on that account.
                if (next > 0)
                {
                    if (next == door.Zone || next == door.Mode || next == door.Level || next == door.Code)
                        return false;
                }

                if (slot == door.Zone || slot == door.Mode || slot == door.Level || slot == door.Code)
                    return false;

                return true;
            }

            /// <summary>
            /// Tests whether the number after the door's current Slot can be taken as a Second
            /// place. This needs a nonzero Address and Slot, and Slot's index at most 15. CanPlace
            /// then checks Slot + 1 and, for an enabled door with a positive Address, its partner
            /// Slot.
            /// </summary>
            internal bool CanPlaceSecond(int panel)
            {
                var door = doors.Single(d => d.Id == panel);

                if (door.Address == 0)
                    return false;

                if (door.Slot == 0)
                    return false;

                if (ChoiceItemFilter.GetSlotIndex(door.Slot) + 1 > 16)
                    return false;

                return CanPlace(panel, door.Slot + 1, ChoiceSlot.Second);
            }
        }

        /// <summary>
        /// One selectable place. Number is the value stored; Panel and Index locate it in its zone
        /// or side block and are used only in labels.
        /// </summary>
        private sealed class ChoiceItem
        {
            private int number;
            private bool hasName;
            private string name;
            private ELocation location;
            private int panel;
            private int index;

            internal int Number
            {
                get { return number; }
                private set { number = value; }
            }

            internal bool HasName
            {
                get { return hasName; }
                private set { hasName = value; }
            }

            internal string Name
            {
                get { return name; }
                private set { name = value; }
            }

            internal ELocation Location
            {
                get { return location; }
                private set { location = value; }
            }

            internal int Panel
            {
                get { return panel; }
                private set { panel = value; }
            }

            internal int Index
            {
                get { return index; }
                private set { index = value; }
            }

            /// <summary>
            /// Builds every candidate place for the panel in three groups (zone places, side places
            /// and plain numbers), then attaches labels from a fourth query.
            /// </summary>
            internal static ICollection<ChoiceItem> LoadLocations(IDbCommand cmd, int panelId)
            {
                var list = new List<ChoiceItem>();
                var hasFirstZone = false;

                cmd.Parameters.Clear();
                cmd.CommandText = "SELECT ALARM_ZONE_NUM FROM MAX_ALARM_ZONE WHERE PANEL_ID=@panelId ORDER BY ALARM_ZONE_NUM";
                cmd.AddParameter("@panelId", DbType.Int32).Value = panelId;

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var zone = reader.GetInt32(0);
                        if (zone == 1)
                        {
                            hasFirstZone = true;
                        }

                        // Each zone z gives 32 places numbered 16 + 32(z-1) + i for i from 1 to
                        // 32, with Index set to i. Zone 1 gives 17..48 and zone 2 gives 49..80.
                        var start = 16 + 32 * (zone - 1);
                        for (int i = 1; i <= 32; i++)
                        {
                            var item = new ChoiceItem
                            {
                                Number = start + i,
                                Location = ELocation.FDU,
                                Panel = zone,
                                Index = i
                            };
                            list.Add(item);
                        }
                    }
                }

                cmd.Parameters.Clear();
                cmd.CommandText = "SELECT MAX_SIDE FROM MAX_I WHERE PANEL_ID=@panelId";
                cmd.AddParameter("@panelId", DbType.Int32).Value = panelId;

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var side = reader.GetInt32(0);
                        // Each side s gives 8 places numbered 1000 + 8(s-1) + i: side 1 gives
                        // 1001..1008 and side 2 gives 1009..1016.
                        var start = 1000 + 8 * (side - 1);
                        for (int i = 1; i <= 8; i++)
                        {
                            var item = new ChoiceItem
                            {
                                Number = start + i,
                                Location = ELocation.E5U1112A,
                                Panel = side,
                                Index = i
                            };
                            list.Add(item);
                        }
                    }
                }

                // Plain places run 1..16 when zone 1 exists and 1..24 otherwise, so no plain
                // number overlaps zone 1's 17..48.
                var count = hasFirstZone ? 16 : 24;
                for (int j = 1; j <= count; j++)
                {
                    var item = new ChoiceItem
                    {
                        Number = j,
                        Location = ELocation.Unknown
                    };
                    list.Add(item);
                }

                cmd.Parameters.Clear();
                cmd.CommandText = "SELECT U_NUM, ALARM_ZONE_LABEL FROM UNIVERSAL_INPUT_ZONE INNER JOIN ALARM_ZONE ON ALARM_ZONE.ALARM_ZONE_NUM = UNIVERSAL_INPUT_ZONE.ALARM_ZONE_NUM INNER JOIN MAX_ALARM_ZONE ON MAX_ALARM_ZONE.ALARM_ZONE_NUM = ALARM_ZONE.ALARM_ZONE_NUM AND MAX_ALARM_ZONE.PANEL_ID=@panelId";
                cmd.AddParameter("@panelId", DbType.Int32).Value = panelId;

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var number = reader.GetInt32(0);
                        var label = reader.GetString(1);
                        // Labels are matched by Number; a U_NUM with no place is ignored, and
                        // SingleOrDefault throws if two places share a number. HasName feeds the
                        // Door3, Door4 and Second rules in CanPlace.
                        var item = list.SingleOrDefault(p => p.Number == number);
                        if (item != null)
                        {
                            item.HasName = true;
                            item.Name = label;
                        }
                    }
                }

                return list;
            }

            /// <summary>
            /// Builds the label from culture resource formats. Zone and side places are described
            /// by Index and Panel, plain places by Number, and the named variants also take Name as
            /// an argument.
            /// </summary>
            public override string ToString()
            {
                if (HasName)
                {
                    switch (Location)
                    {
                        case ELocation.FDU:
                            return EvteTix.Config.CultureResources.Format("UI_CONFIGCOMMON_PANEL_FDU", new object[] { Index, Panel, Name });
                        case ELocation.E5U1112A:
                            return EvteTix.Config.CultureResources.Format("UI_CONFIGCOMMON_PANEL_E1112A", new object[] { Index, Panel, Name });
                        default:
                            return EvteTix.Config.CultureResources.Format("UI_CONFIGRC_PANEL_ZONE_LABEL_1", new object[] { Number, Name });
                    }
                }

                switch (Location)
                {
                    case ELocation.FDU:
                        return EvteTix.Config.CultureResources.Format("UI_CONFIGCOMMON_PANEL_FDU_U", new object[] { Index, Panel });
                    case ELocation.E5U1112A:
                        return EvteTix.Config.CultureResources.Format("UI_CONFIGCOMMON_PANEL_E1112A_U", new object[] { Index, Panel });
                    default:
                        return EvteTix.Config.CultureResources.Format("UI_CONFIGRC_PANEL_ZONE_LABEL", new object[] { Number });
                }
            }
        }


        #region inner class

        /// <summary>
        /// Each subclass only fixes the ChoiceSlot passed to the private base constructor; all
        /// behavior lives in the base class.
        /// </summary>
        internal sealed class DotLockConverter : ChoiceValueConverter
        {
            public DotLockConverter() : base(ChoiceSlot.Dotl) { }
        }
        internal sealed class DoorThreeConverter : ChoiceValueConverter
        {
            public DoorThreeConverter() : base(ChoiceSlot.Door3) { }
        }
        internal sealed class DoorFourConverter : ChoiceValueConverter
        {
            public DoorFourConverter() : base(ChoiceSlot.Door4) { }
        }
        internal sealed class WarningConverter : ChoiceValueConverter
        {
            public WarningConverter() : base(ChoiceSlot.Warning) { }
        }
        internal sealed class ForcedConverter : ChoiceValueConverter
        {
            public ForcedConverter() : base(ChoiceSlot.Forced) { }
        }
        internal sealed class AlarmConverter : ChoiceValueConverter
        {
            public AlarmConverter() : base(ChoiceSlot.Alarm) { }
        }
        internal sealed class SecondConverter : ChoiceValueConverter
        {
            public SecondConverter() : base(ChoiceSlot.Second) { }
        }

        #endregion
    }

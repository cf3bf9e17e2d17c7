/*
 * A property grid converter that offers a fixed list of labelled integer choices, turning a stored
 * number into its label and a typed label or number back into the number. The choices come from
 * CreateEntryQuery, given the PropBag's panel id and a local number taken from its additional
 * data. They are cached on the converter after the first request. Nested subclasses each pick a
 * ConverterKind, which decides whether null is accepted. RangeChoiceContext checks whether a slot
 * may be taken, using groups read from HW_LIFT_DECLARATION and device entries read from
 * VDS_DEV_CONFIG; there the kind decides which clashes are tolerated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal abstract partial class RangeChoiceConverter : StringConverterValidate
{
    /// <summary>
    /// Set once by the constructor; only Second turns null acceptance off.
    /// </summary>
    private readonly ConverterKind kind;

    /// <summary>
    /// Filled on the first GetEntries call and reused afterwards, so later changes to the PropBag
    /// or the database do not reach this converter instance.
    /// </summary>
    private KeyValuePair<int?, string>[] cachedEntries;

    /// <summary>
    /// Runs the entry query on a fresh command from the given connection, disposed afterwards,
    /// without using the cache; true when any entry's key equals value.
    /// </summary>
    internal bool HasMatchingEntry(int panelId, int local, int value, IDbConnection connection)
    {
        using (var c = connection.CreateCommand())
        {
            return CreateEntryQuery(local, panelId, c).Any(va => va.Key == value);
        }
    }

    /// <summary>
    /// Private, so only the nested converter classes can derive from this one, and each must name
    /// its kind.
    /// </summary>
    private RangeChoiceConverter(ConverterKind converterKind)
        => kind = converterKind;

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        => true;

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        var pb = context.Instance as PropBag;
        var sp = context.PropertyDescriptor as PropertySpecDescriptor;
        // Only the labels reach the grid, in ascending key order from the cache; ConvertFrom maps
        // a chosen label back to its key.
        return new StandardValuesCollection(GetEntries(pb, sp).Select(va => va.Value).ToArray());
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        return context != null && destinationType == typeof(string);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return context != null && sourceType == typeof(string);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        // Null and empty text both mean no value and yield null.
        if (value == null)
            return null;

        var str = (string)value;
        if (string.IsNullOrEmpty(str))
            return null;

        var pb = context.Instance as PropBag;
        var sp = context.PropertyDescriptor as PropertySpecDescriptor;
        int number;

        // Labels are matched first, ordinally, and return the entry's key, which may itself be
        // null. With entries {1: "A"}, "A" gives 1, "1" gives 1 through the number check below,
        // and "2" or "x" throw.
        foreach (var va in GetEntries(pb, sp))
        {
            if (StringComparer.Ordinal.Equals((string)value, va.Value))
                return va.Key;
        }

        if (!int.TryParse(str, out number))
            throw new ArgumentOutOfRangeException(nameof(value), value, string.Empty);

        foreach (var va in GetEntries(pb, sp))
        {
            if (number == va.Key)
                return number;
        }
        throw new ArgumentOutOfRangeException(nameof(value), value, string.Empty);
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        if (value is string && destinationType == typeof(string))
            return value;

        if (value is DBNull || value == null)
            return string.Empty;

        var pb = context.Instance as PropBag;
        var sp = context.PropertyDescriptor as PropertySpecDescriptor;

        // A bool becomes 1 or 0; any other value must be a boxed int, since unboxing to int fails
        // for other types.
        var val = value.GetType() == typeof(bool) ? ((bool)value ? 1 : 0) : (int)value;
        foreach (var va in GetEntries(pb, sp))
        {
            if (val == va.Key)
                return va.Value;
        }
        // A number with no entry is shown as its decimal text rather than rejected.
        return val.ToString();
    }

    public override bool AcceptNull(PropBag propBag)
    {
        return kind != ConverterKind.Second;
    }

    public override bool Validate(PropBag propBag, string value)
    {
        return true;
    }

    private IEnumerable<KeyValuePair<int?, string>> GetEntries(PropBag pb, PropertySpecDescriptor sp)
    {
        if (cachedEntries == null)
        {
            var tableData = pb.AdditionlData;

            // The local number is the first key value in the bag's additional data, or 0 when that
            // list is null or empty.
            var local = 0;
            if (tableData.keyValuesList != null && tableData.keyValuesList.Count > 0)
                local = (int)tableData.keyValuesList[0];

            // Sorted by key, so the standard values appear in ascending number order.
            cachedEntries = CreateEntryQuery(local, pb.PanelID, pb.DBCommand).OrderBy(va => va.Key).ToArray();
        }
        return cachedEntries;
    }

    private static string BuildLabel(IList<RangeChoiceItem> devConfigs, int boardId, int devId)
    {
        // SingleOrDefault throws if two entries share the board and index.
        var config = devConfigs.SingleOrDefault(va => va.Group() == boardId && va.Index() == devId);
        var type = config != null ? config.Label() : null;
        // An entry with an empty label counts as not configured.
        if (!string.IsNullOrEmpty(type))
        {
            return EvteTix.Config.CultureResources.Format("DeviceCfg.srtPeripheralIsAlreadyConfigured", devId, boardId, type);
        }

        return EvteTix.Config.CultureResources.Format("DeviceCfg.srtPeripheralIsNotConfigured", devId, boardId);
    }

    private static int QueryCount(int local, IDbCommand command)
    {
        command.Parameters.Clear();
        command.CommandText = "SELECT ld.number_of_cars FROM LIFT_DECLARATION ld where ld.local = @local";
        command.AddParameter("@local", DbType.Int32).Value = local;
        // ExecuteScalar returns null when no row matches, and Convert.ToInt32 turns that into 0.
        return Convert.ToInt32(command.ExecuteScalar());
    }

    private KeyValuePair<int, int> ReadRange(IDbCommand command, int local)
    {
        // The same command is reused across these queries, so it is cleared first to drop
        // parameters from earlier ones.
        command.Parameters.Clear();
        command.CommandText = "SELECT hld.car_num, hld.door_num FROM HW_LIFT_DECLARATION hld where hld.local = @local";
        command.AddParameter("@local", DbType.Int32).Value = local;
        using (var reader = command.ExecuteReader())
        {
            // Exactly one row must match: none throws here and a second throws below. The pair
            // holds car_num as key and door_num as value.
            if (!reader.Read())
                throw new InvalidOperationException("Row not found");

            var carNum = reader.GetInt32(0);
            var doorNum = reader.GetInt32(1);
            if (reader.Read())
                throw new InvalidOperationException("Only one row is expected");
            return new KeyValuePair<int, int>(carNum, doorNum);
        }
    }

    #region Classes

    /// <summary>
    /// Decides whether a slot can be taken in a column, given the groups and device entries passed
    /// to the constructor; this class does not modify either collection.
    /// </summary>
    private sealed class RangeChoiceContext
    {
        private readonly ICollection<RangeChoiceItem> slotEntries = new List<RangeChoiceItem>();

        private readonly ICollection<RangeChoiceGroup> slotStates = new List<RangeChoiceGroup>();

        internal RangeChoiceContext(ICollection<RangeChoiceItem> entries, ICollection<RangeChoiceGroup> states)
        {
            slotEntries = entries;
            slotStates = states;
        }

        internal bool IsPlacementValid(int column, int slot, ConverterKind converterKind)
        {
            string.Format("LiftCarDoor-01-{0:00}-{1} door-{2}", column, slot, converterKind);
            // Single throws unless exactly one group has a parent equal to column.
            var c = slotStates.Single(va => va.HasParent(column));

            // The group's own parent slot is refused unless the kind is Door or Dotl: parent 3,
            // slot 3 and kind RouteKind return false.
            if (c.ParentId() == slot && converterKind != ConverterKind.Door && converterKind != ConverterKind.Dotl)
                return false;

            // Only groups with a nonzero owner are checked against their child, their left and the
            // slot right after a locked parent.
            if (c.OwnerId() > 0)
            {
                if (c.ChildId() == slot && converterKind != ConverterKind.Door && converterKind != ConverterKind.Dotl)
                    return false;

                if (c.LeftId() == slot && converterKind != ConverterKind.RouteKind)
                    return false;

                if (c.ParentId() > 0 && c.ParentId() + 1 == slot && c.IsLocked())
                    return false;
            }

            // With an owner, the slot must not be the position of an unowned group's device on
            // that owner's board. Without one, no other group may have a parent equal to the slot.
            if (c.OwnerId() > 0)
            {
                if (HasNeighborAt(c.OwnerId(), slot))
                    return false;
            }
            else
            {
                foreach (var other in slotStates.Where(va => !va.HasParent(column)))
                {
                    if (other.ParentId() == slot)
                        return false;
                }
            }

            // HasConflictInLine receives the owner as its second argument, so it checks the groups
            // whose parent equals either the column or the owner.
            if (c.OwnerId() > 0 && HasConflictInLine(column, c.OwnerId(), slot))
                return false;
            return true;
        }

        internal bool IsExtensionValid(int slot)
        {
            // The group is found by a parent equal to slot; an unowned group, or one with parent
            // 0, cannot be extended.
            var group = slotStates.Single(va => va.HasParent(slot));

            if (group.OwnerId() == 0)
                return false;

            if (group.ParentId() == 0)
                return false;

            // Extension takes the slot after the parent, which may not exceed 16: parent 16 gives
            // 17 and fails.
            int next = group.ParentId() + 1;
            if (next > 16)
                return false;

            if (group.ChildId() == next)
                return false;

            if (group.LeftId() == next)
                return false;

            if (HasNeighborAt(group.OwnerId(), next))
                return false;

            if (HasConflictInLine(slot, group.OwnerId(), next))
                return false;

            return true;
        }

        private bool HasNeighborAt(int board, int position)
        {
            // For each unowned group, the device entry whose Id equals the group's parent is
            // looked up; a match on both board and position means the position is taken.
            foreach (var state in slotStates.Where(group => group.OwnerId() == 0))
            {
                var x = slotEntries.SingleOrDefault(c => state.HasParent(c.Id()));
                if (x != null && x.Group() == board && x.Index() == position)
                {
                    return true;
                }
            }
            return false;
        }

        private bool HasConflictInLine(int row, int column, int slot)
        {
            foreach (var va in slotStates.Where(state => state.HasParent(row) || state.HasParent(column)))
            {
                // A slot conflicts if it equals a group's parent, child or left, or directly
                // follows a locked parent.
                if (va.ParentId() == slot || (va.ParentId() > 0 && va.ParentId() + 1 == slot && va.IsLocked()) || va.ChildId() == slot || va.LeftId() == slot)
                {
                    return true;
                }
            }
            return false;
        }
    }

    internal sealed class DotlConverter : RangeChoiceConverter
    {
        public DotlConverter() : base(ConverterKind.Dotl)
        {
        }
    }

    /// <summary>
    /// A device entry from VDS_DEV_CONFIG, holding its Id, a label, and a board (Group) and
    /// position (Index) derived in LoadEntries.
    /// </summary>
    private sealed class RangeChoiceItem
    {
        private int entryId;
        private string entryLabel;
        private int entryGroup;
        private int entryIndex;

        internal int Id()
        {
            return entryId;
        }

        private void SetId(int value)
        {
            entryId = value;
        }

        internal string Label()
        {
            return entryLabel;
        }

        private void SetLabel(string value)
        {
            entryLabel = value;
        }

        internal int Group()
        {
            return entryGroup;
        }

        private void SetGroup(int value)
        {
            entryGroup = value;
        }

        internal int Index()
        {
            return entryIndex;
        }

        private void SetIndex(int value)
        {
            entryIndex = value;
        }

        internal static IList<RangeChoiceItem> LoadEntries(IDbCommand command, int panelId, int mode)
        {
            List<RangeChoiceItem> by = new List<RangeChoiceItem>();

            command.Parameters.Clear();
            command.CommandText = "SELECT Id, Type, llinked_board, llinked_device, logical_id FROM VDS_DEV_CONFIG where type != 0";
            command.AddParameter("@panel_id", DbType.Int32).Value = panelId;

            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    RangeChoiceItem config = new RangeChoiceItem();
                    config.SetId(reader.GetInt32(0));
                    // The label joins the Id and the Type column with a space.
                    config.SetLabel(string.Format("{0} {1}", config.Id(), reader.GetString(1)));
                    switch (mode)
                    {
                        case 0:
                            // Mode 0 derives board and position from the Id alone, in blocks of 32
                            // starting at 17. Id 50 gives board 33/32+1 = 2 and position 33%32+1 =
                            // 2; Id 976 gives board 30 and position 32. Ids outside 17 to 976 get
                            // board 0 and keep the Id as their position.
                            config.SetGroup(config.Id() >= 17 && config.Id() <= 976 ? ((config.Id() - 17) / 32) + 1 : 0);
                            config.SetIndex(config.Group() == 0 ? config.Id() : ((config.Id() - 17) % 32) + 1);
                            break;

                        case 1:
                            // Mode 1 takes the board from llinked_device only when llinked_board
                            // equals 4, and then the position from logical_id; otherwise the board
                            // is 0 and the position is the Id. Any other mode throws.
                            config.SetGroup(reader.GetInt32(2) == 4 ? reader.GetInt32(3) : 0);
                            config.SetIndex(config.Group() == 0 ? config.Id() : reader.GetInt32(4));
                            break;

                        default:
                            throw new NotSupportedException();
                    }
                    by.Add(config);
                }
            }
            return by;
        }
    }

    internal sealed class SecondConverter : RangeChoiceConverter
    {
        public SecondConverter() : base(ConverterKind.Second)
        {
        }
    }

    internal sealed class RouteConverter : RangeChoiceConverter
    {
        public RouteConverter() : base(ConverterKind.RouteKind)
        {
        }
    }

    internal sealed class DoorConverter : RangeChoiceConverter
    {
        public DoorConverter() : base(ConverterKind.Door)
        {
        }
    }

    /// <summary>
    /// Only parent, slot and owner are ever assigned, by Load; child, left and lock stay 0 or
    /// false, so those checks never match a nonzero slot.
    /// </summary>
    private sealed class RangeChoiceGroup
    {
        private int ownerId;
        private int parentId;
        private int childId;
        private int leftId;
        private int rightId;
        private int depth;
        private int groupId;
        private bool isLocked;

        /// <summary>
        /// The slot (car) the group stands for.
        /// </summary>
        public int Slot
        {
            get { return groupId; }
        }

        /// <summary>
        /// Zero-based channel of the group in its slot.
        /// </summary>
        public int GetIndex()
        {
            return depth;
        }

        /// <summary>
        /// The groups of the lifts, one per car the family's lift table declares (HW_LIFT_DECLARATION,
        /// which names no panel): the car (its parent and slot) on its board (its owner); the table
        /// holds no other placements of a car, so they stay 0.
        /// </summary>
        internal static IList<RangeChoiceGroup> Load(IDbCommand command, int local)
        {
            var groups = new List<RangeChoiceGroup>();
            command.Parameters.Clear();
            command.CommandText = "SELECT car_num, door_num FROM HW_LIFT_DECLARATION";
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    groups.Add(new RangeChoiceGroup
                    {
                        parentId = reader.GetInt32(0),
                        groupId = reader.GetInt32(0),
                        ownerId = reader.GetInt32(1)
                    });
                }
            }
            return groups;
        }

        public bool HasParent(int value)
        {
            return parentId == value;
        }

        public int OwnerId()
        {
            return ownerId;
        }

        public int ParentId()
        {
            return parentId;
        }

        public int ChildId()
        {
            return childId;
        }

        public int LeftId()
        {
            return leftId;
        }

        public bool IsLocked()
        {
            return isLocked;
        }
    }

    /// <summary>
    /// Plain sequential values, not bit flags; each nested converter passes one to the constructor,
    /// and none of them passes None.
    /// </summary>
    private enum ConverterKind
    {
        None = 0x0,
        Door = 0x1,
        Dotl = 0x2,
        RouteKind = 0x3,
        Second = 0x4,
    }

    #endregion Classes
}

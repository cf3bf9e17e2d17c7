/*
 * Turns an integer option code into display text and back for a property grid, offering the
 * options as an exclusive drop-down list. Options come from QueryOptions, using the PanelID,
 * DBCommand and first key value of the PropBag being edited. They are cached on first use for the
 * life of the converter. The nested ConflictChecker tests, over lists of ZoneDevice and ZoneRecord
 * objects, whether a slot can take a target. ZoneDevice.LoadEntries reads device rows and derives
 * a zone and slot for each, and each nested subclass fixes a ScheduleMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using ZENBEZA.Config;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using MZoneScheme = ZENBEZA.Utilities.ZoneScheme;

internal abstract partial class OptionListConverter : StringConverterValidate
{
    /// <summary>
    /// Set by the nested subclass through the private constructor; AcceptNull reads it.
    /// </summary>
    private readonly ScheduleMode kind;
    /// <summary>
    /// Filled once by GetOptions and returned on every later call, even for another bag or
    /// property. Options added to the database after the first call are therefore not seen by this
    /// instance.
    /// </summary>
    private KeyValuePair<int?, string>[] cachedOptions;

    /// <summary>
    /// Being private, this constructor can be called only from classes nested inside
    /// OptionListConverter, such as the mode subclasses below.
    /// </summary>
    private OptionListConverter(ScheduleMode kind)
    {
        this.kind = kind;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
        // Exclusive standard values keep the grid from accepting text that is not in the list.
        return true;
    }

    /// <summary>
    /// The list holds option texts, not codes; ConvertFrom maps the chosen text back to its key.
    /// While the cache is empty, context.Instance must be a PropBag, because GetOptions reads its
    /// table data, panel id and command.
    /// </summary>
    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        PropBag bag = context.Instance as PropBag;
        PropertySpecDescriptor descriptor = context.PropertyDescriptor as PropertySpecDescriptor;

        return new TypeConverter.StandardValuesCollection(
            this.GetOptions(bag, descriptor).Select(c => c.Value).ToArray());
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        // Conversions are offered only with a context, because the option list comes from the
        // context's PropBag.
        return (context != null) && (destinationType == typeof(string));
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return (context != null) && (sourceType == typeof(string));
    }

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        // Null or empty text clears the value to null.
        if (value == null)
        {
            return null;
        }

        string text = (string)value;

        if (string.IsNullOrEmpty(text))
        {
            return null;
        }

        PropBag bag = context.Instance as PropBag;
        PropertySpecDescriptor descriptor = context.PropertyDescriptor as PropertySpecDescriptor;

        // The first pass matches the exact display text, ordinal and case-sensitive, and returns
        // that option's key, which may itself be null.
        foreach (var option in this.GetOptions(bag, descriptor))
        {
            if (StringComparer.Ordinal.Equals((string)value, option.Value))
            {
                return option.Key;
            }
        }

        // The second pass accepts a bare number only when it equals an option key: with keys 1, 2
        // and 5, "5" gives 5 and "3" throws.
        int number;

        if (!(int.TryParse(text, out number)))
        {
            throw new ArgumentOutOfRangeException("s", value, string.Empty);
        }

        foreach (var option in this.GetOptions(bag, descriptor))
        {
            if (number == option.Key)
            {
                return number;
            }
        }

        throw new ArgumentOutOfRangeException("s", value, string.Empty);
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        // Strings pass through untouched, so text already shown in the grid is not looked up
        // again.
        if ((value is string) && (destinationType == typeof(string)))
        {
            return value;
        }
        else if ((value is DBNull) || (value == null))
        {
            return string.Empty;
        }

        PropBag bag = context.Instance as PropBag;
        PropertySpecDescriptor descriptor = context.PropertyDescriptor as PropertySpecDescriptor;
        // A bool maps to 1 or 0; any other value is unboxed as int, so it must be a boxed int or
        // bool.
        int id = (value.GetType() == typeof(bool)) ? (((bool)value) ? 1 : 0) : (int)value;

        foreach (var option in this.GetOptions(bag, descriptor))
        {
            if (id == option.Key)
            {
                return option.Value;
            }
        }

        // A code with no matching option is shown as its digits, for example 7 as "7".
        return id.ToString();
    }

    /// <summary>
    /// Only the Second mode refuses null; every other mode lets the option be cleared.
    /// </summary>
    public override bool AcceptNull(PropBag bag)
    {
        return kind != ScheduleMode.Second;
    }

    public override bool Validate(PropBag bag, string text)
    {
        return true;
    }

    /// <summary>
    /// Queries the options afresh on a command created from the given connection, bypassing the
    /// cache, and disposes the command afterwards. Returns true when any option has the given code.
    /// </summary>
    internal bool IsOptionInUse(int panelId, int keyValue, int optionCode, IDbConnection connection)
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            return this.QueryOptions(keyValue, panelId, command).Any(a => a.Key == optionCode);
        }
    }

    /// <summary>
    /// The key value is the first item of the bag's keyValuesList, or 0 when that list is null or
    /// empty. Options are sorted by key, and OrderBy puts a null key first.
    /// </summary>
    private IEnumerable<KeyValuePair<int?, string>> GetOptions(PropBag bag, PropertySpecDescriptor descriptor)
    {
        if (this.cachedOptions == null)
        {
            TTableData tableData = bag.AdditionlData;
            int keyValue = 0;

            if ((tableData.keyValuesList != null) && (tableData.keyValuesList.Count > 0))
            {
                keyValue = (int)tableData.keyValuesList[0];
            }

            this.cachedOptions = this.QueryOptions(keyValue, bag.PanelID, bag.DBCommand).OrderBy(o => o.Key).ToArray();
        }

        return this.cachedOptions;

    }

    /// <summary>
    /// SingleOrDefault throws if more than one device has this zone and slot. With slot 3, zone 2
    /// and device text "North" the result is "#3/2 - North"; with no device or no text it is
    /// "#3/2".
    /// </summary>
    private static string BuildOptionText(IList<ZoneDevice> devices, int zone, int slot)
    {
        var device = devices.SingleOrDefault(ae => ae.GetZone() == zone && ae.GetSlot() == slot);
        string text = (device != null) ? device.GetText() : null;

        if (!(string.IsNullOrEmpty(text)))
        {
            return CultureResources.Format("#{0}/{1} - {2}", new object[] { slot, zone, text });
        }

        return CultureResources.Format("#{0}/{1}", new object[] { slot, zone });
    }

    /// <summary>
    /// Reads the panel's zone scheme as an integer and casts it to the scheme enum. Parameters are
    /// cleared first because one command object serves several queries here, and a leftover
    /// parameter would be sent again.
    /// </summary>
    private static MZoneScheme GetZoneScheme(int panelId, IDbCommand command)
    {
        command.Parameters.Clear();
        command.CommandText = "select ZONE_SCHEME from TBL_PANEL where PANEL_ID=@panelId";
        command.AddParameter("@panelId", DbType.Int32).Value = panelId;

        return (MZoneScheme)Convert.ToInt32(command.ExecuteScalar());
    }

    /// <summary>
    /// Returns the row's two columns as key and value. The query must yield exactly one row; none,
    /// or more than one, throws InvalidOperationException.
    /// </summary>
    private KeyValuePair<int, int> GetZoneRange(IDbCommand command, int id)
    {
        command.Parameters.Clear();
        command.CommandText = "select LPDC_LP_ID, LPDC_DPE_ID from TBL_LPDC_LP where LPDC_LP_ID=@id";
        command.AddParameter("@id", DbType.Int32).Value = id;

        using (IDataReader reader = command.ExecuteReader())
        {
            if (!(reader.Read()))
            {
                throw new InvalidOperationException(
                    "Query 'select LPDC_LP_ID, LPDC_DPE_ID from TBL_LPDC_LP where LPDC_LP_ID=@id' returned empty record set.");
            }

            int first = reader.GetInt32(0);
            int second = reader.GetInt32(1);

            if (reader.Read())
            {
                throw new InvalidOperationException(
                    "Query 'select LPDC_LP_ID, LPDC_DPE_ID from TBL_LPDC_LP where LPDC_LP_ID=@id' was expected to return single record.");
            }

            return new KeyValuePair<int, int>(first, second);
        }
    }

    /// <summary>
    /// The constructor stores the collections it receives, replacing the initializers' empty lists.
    /// Later changes to those collections are therefore seen by the checks.
    /// </summary>
    private sealed class ConflictChecker
    {
        private readonly ICollection<ZoneDevice> entries = new List<ZoneDevice>();
        private readonly ICollection<ZoneRecord> records = new List<ZoneRecord>();

        internal ConflictChecker(ICollection<ZoneDevice> entries, ICollection<ZoneRecord> records)
        {
            this.entries = entries;
            this.records = records;
        }

        /// <summary>
        /// Returns false as soon as one rule rejects the target; Door and Dotl modes may reuse
        /// GetNextSlot/GetChildId, and only Rte may reuse GetPreviousSlot.
        /// </summary>
        internal bool CanAssignKind(int slot, int target, ScheduleMode kind)
        {
            // Single throws unless exactly one record has this id.
            var record = records.Single(ae => ae.GetId() == slot);

            if ((record.GetNextSlot() == target) && (kind != ScheduleMode.Door) && (kind != ScheduleMode.Dotl))
            {
                return false;
            }

            // The child, previous-slot and locked-neighbour rules apply only to records with a
            // nonzero zone.
            if (record.GetZone() > 0)
            {
                if ((record.GetChildId() == target) && (kind != ScheduleMode.Door) && (kind != ScheduleMode.Dotl))
                {
                    return false;
                }

                if ((record.GetPreviousSlot() == target) && (kind != ScheduleMode.Rte))
                {
                    return false;
                }

                // A locked record (IsLocked) also takes the position right after its GetNextSlot, so GetNextSlot+1 is
                // blocked as well.
                if ((record.GetNextSlot() > 0) && (record.GetNextSlot() + 1 == target) && (record.IsLocked()))
                {
                    return false;
                }
            }

            if (record.GetZone() > 0)
            {
                if (this.HasEntry(record.GetZone(), target))
                {
                    return false;
                }
            }
            else
            {
                // A record without a zone is instead blocked when any record whose child id equals
                // this slot already uses the target as its next slot.
                foreach (var other in records.Where(candidate => candidate.GetChildId() == slot))
                {
                    if (other.GetNextSlot() == target)
                    {
                        return false;
                    }
                }
            }

            if ((record.GetZone() > 0) && (this.HasConflict(slot, record.GetZone(), target)))
            {
                return false;
            }

            return true;
        }

        internal bool CanPlaceAfter(int zone)
        {
            // This looks the record up by GetZone, not by GetId, and Single throws unless exactly one
            // record matches.
            var record = records.Single(ae => ae.GetZone() == zone);

            // A record without a zone, or without a next slot, has no position to place after.
            if (record.GetZone() == 0)
            {
                return false;
            }

            if (record.GetNextSlot() == 0)
            {
                return false;
            }

            // Example: a next slot of 15 proposes 16, which may pass; a next slot of 16 proposes
            // 17, which the limit rejects.
            int next = record.GetNextSlot() + 1;

            if (next > 16)
            {
                return false;
            }

            // The candidate then goes through the same child, previous-slot, device and conflict
            // tests that CanAssignKind applies to a target.
            if (record.GetChildId() == next)
            {
                return false;
            }

            if (record.GetPreviousSlot() == next)
            {
                return false;
            }

            if (this.HasEntry(record.GetZone(), next))
            {
                return false;
            }

            if (this.HasConflict(zone, record.GetZone(), next))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when any record with a child id points to a device in this zone and slot. A child
        /// id with no matching device is skipped, and SingleOrDefault throws if two devices share
        /// that id.
        /// </summary>
        private bool HasEntry(int zone, int slot)
        {
            foreach (var record in records.Where(al => al.GetChildId() > 0))
            {
                var entry = entries.SingleOrDefault(ae => ae.GetId() == record.GetChildId());

                if (entry != null && entry.GetZone() == zone && entry.GetSlot() == slot)
                {
                    return true;
                }
            }

            return false;
        }

        private bool HasConflict(int zone, int slot, int target)
        {
            // Any record that shares the zone through GetNextSlot, or the slot through GetChildId, can block the
            // target.
            foreach (var record in records.Where(al => al.GetNextSlot() == zone || al.GetChildId() == slot))
            {
                // These four tests mirror the ones CanAssignKind applies to the record itself.
                if (record.GetNextSlot() == target)
                {
                    return true;
                }
                else if ((record.GetNextSlot() > 0) && (record.GetNextSlot() + 1 == target) && (record.IsLocked()))
                {
                    return true;
                }
                else if (record.GetChildId() == target)
                {
                    return true;
                }
                else if (record.GetPreviousSlot() == target)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Each nested subclass only chooses the ScheduleMode passed to the base constructor.
    /// </summary>
    internal sealed class DotlOptionConverter : OptionListConverter
    {
        public DotlOptionConverter() : base(ScheduleMode.Dotl)
        {
        }
    }

    /// <summary>
    /// Holds one device row with a zone and slot derived from its id or columns; the setters are
    /// private, so only LoadEntries fills it.
    /// </summary>
    private sealed class ZoneDevice
    {
        private int id;
        private string text;
        private int zone;
        private int slot;

        internal int GetId()
        {
            return id;
        }

        private void SetId(int value)
        {
            id = value;
        }

        internal string GetText()
        {
            return text;
        }

        private void SetText(string value)
        {
            text = value;
        }

        internal int GetZone()
        {
            return zone;
        }

        private void SetZone(int value)
        {
            zone = value;
        }

        internal int GetSlot()
        {
            return slot;
        }

        private void SetSlot(int value)
        {
            slot = value;
        }

        /// <summary>
        /// Reads the panel's non-deleted devices with a nonzero area and an inner area of zero or
        /// less, in id order. Each row becomes a ZoneDevice whose text is "#", the id and the
        /// description.
        /// </summary>
        internal static IList<ZoneDevice> LoadEntries(IDbCommand command, int panelId, MZoneScheme scheme)
        {
            IList<ZoneDevice> devices = new List<ZoneDevice>();

            command.Parameters.Clear();
            command.CommandText =
                "select GT_ID, GT_DESC_STRING, GT_AREA, GT_INNER_AREA " +
                "from TBL_GATE_TYPE " +
                "where GT_PANEL_ID=@panelId and GT_DELETED=0 and GT_AREA<>0 and GT_INNER_AREA<=0 order by GT_ID";
            command.AddParameter("@panelId", DbType.Int32).Value = panelId;

            using (IDataReader reader = command.ExecuteReader())
            {
                {
                    while (reader.Read())
                    {
                        ZoneDevice device = new ZoneDevice();

                        device.SetId(reader.GetInt32(0));
                        device.SetText(string.Format("#{0} {1}", device.GetId(), reader.GetString(1)));

                        // An unsupported scheme throws only once a row is read, so an empty result
                        // still returns an empty list.
                        switch (scheme)
                        {
                            default:
                                throw new NotSupportedException(
                                    "Query 'select GT_ID, GT_DESC_STRING, GT_AREA, GT_INNER_AREA from TBL_GATE_TYPE where GT_PANEL_ID=@panelId and GT_DELETED=0 and GT_AREA<>0 and GT_INNER_AREA>0 order by GT_ID' returned panel with unsupported zone scheme.");

                            case MZoneScheme.ELECTRICAL:
                            case MZoneScheme.VIRTUAL:

                                // Ids 17 to 976 fall into 30 zones of 32 slots. Id 50 gives zone
                                // (50-17)/32+1 = 2 and slot (50-17)%32+1 = 2, and id 976 gives
                                // zone 30, slot 32. Any other id gets zone 0 and keeps its id as
                                // its slot.
                                device.SetZone(device.GetId() >= 17 && device.GetId() <= 976
                                    ? (device.GetId() - 17) / 32 + 1
                                    : 0);

                                device.SetSlot(device.GetZone() != 0
                                    ? (device.GetId() - 17) % 32 + 1
                                    : device.GetId());

                                break;

                            case MZoneScheme.AREA:
                                // The zone is the fourth column when the third column equals 4,
                                // otherwise 0; with zone 0 the id is again kept as the slot.
                                device.SetZone(reader.GetInt32(2) == 4
                                    ? reader.GetInt32(3)
                                    : 0);

                                device.SetSlot(device.GetZone() != 0
                                    ? reader.GetInt32(4)
                                    : device.GetId());

                                break;
                        }

                        devices.Add(device);
                    }
                }
            }

            return devices;
        }
    }

    internal sealed class SecondOptionConverter : OptionListConverter
    {
        public SecondOptionConverter() : base(ScheduleMode.Second)
        {
        }
    }

    internal sealed class RteOptionConverter : OptionListConverter
    {
        public RteOptionConverter() : base(ScheduleMode.Rte)
        {
        }
    }

    internal sealed class DoorOptionConverter : OptionListConverter
    {
        public DoorOptionConverter() : base(ScheduleMode.Door)
        {
        }
    }

    private sealed partial class ZoneRecord
    {
        private int id;
        private int zone;
        private int parentId;
        private int childId;
        private int nextSlot;
        private int previousSlot;
        private int weight;
        private bool isLocked;
    }

    /// <summary>
    /// Selects the per-mode behaviour: AcceptNull refuses null only for Second, and CanAssignKind
    /// relaxes its reuse checks for Door, Dotl and Rte.
    /// </summary>
    private enum ScheduleMode
    {
        None,
        Door,
        Dotl,
        Rte,
        Second,
    }
}

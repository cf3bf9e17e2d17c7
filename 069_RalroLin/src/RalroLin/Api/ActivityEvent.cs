/*
 * Holds one recorded user action: who acted, from which PC, on which device or entity, what kind
 * of action it was, and for which site and customer. The shorter constructors all chain into the
 * full one and leave the fields they omit null. The IDataRecord constructor rebuilds an event from
 * a stored row and also sets the timestamp. Equality and the hash code use the same five fields,
 * so events that are equal also hash alike. GetActivityText separately maps an ActivityType to its
 * display message.
 */
using UdPluginApi.Data;

namespace RalroLin.Api
{
    public class ActivityEvent : System.IEquatable<ActivityEvent>
    {
        private readonly string operatorName;
        private readonly int actionType;
        private readonly string pcId;
        private readonly string deviceName;
        private readonly string deviceCode;
        private readonly string entityId;
        private readonly int? entityIndex;
        private readonly string siteName;
        private readonly string customerName;

        /// <summary>
        /// The only mutable field. It is set only by the record constructor or the Timestamp
        /// setter, and otherwise stays default(DateTime).
        /// </summary>
        private System.DateTime timestamp;

        /// <summary>
        /// Full constructor; every other constructor delegates here. Note that the parameter order
        /// differs from the field order: action type comes after entity id and index.
        /// </summary>
        public ActivityEvent(string operatorName, string pcId, string deviceName, string deviceCode, string entityId, int? entityIndex, int actionType, string siteName, string customerName)
        {
            this.operatorName = operatorName;
            this.pcId = pcId;
            this.deviceCode = deviceCode;
            this.deviceName = deviceName;
            this.entityId = entityId;
            this.entityIndex = entityIndex;
            this.actionType = actionType;
            this.customerName = customerName;
            this.siteName = siteName;
        }

        /// <summary>
        /// Device-level event with no entity, so entityId and entityIndex are null.
        /// </summary>
        public ActivityEvent(string operatorName, string pcId, string deviceName, string deviceCode, int actionType, string siteName, string customerName) : this(operatorName, pcId, deviceName, deviceCode, null, null, actionType, siteName, customerName)
        {
        }

        /// <summary>
        /// Minimal event: only operator, PC and action type are kept, and all descriptive fields
        /// are null.
        /// </summary>
        public ActivityEvent(string operatorName, string pcId, int actionType) : this(operatorName, pcId, null, null, null, null, actionType, null, null)
        {
        }

        /// <summary>
        /// Entity-level event without a device or index; entityIndex stays null, not 0.
        /// </summary>
        public ActivityEvent(string operatorName, string pcId, string entityId, int actionType) : this(operatorName, pcId, null, null, entityId, null, actionType, null, null)
        {
        }

        /// <summary>
        /// Reads an event from an activity log row, in the form ActivityLog stores it.
        /// </summary>
        public ActivityEvent(System.Data.IDataRecord record)
            : this(record["ORIGINATOR_USER_NAME"] as string, record["SOURCE_NAME"] as string, record["DATA_2"] as string, null,
                   int.TryParse(record["DATA_1"] as string, out int actionType) ? actionType : 0, null, null)
        {
            // The chained call maps ORIGINATOR_USER_NAME to operator, SOURCE_NAME to PC id, DATA_2
            // to device name and DATA_1 to action type. DATA_1 becomes 0 when it is not a numeric
            // string. Device code, site and customer stay null. EVENT_DATE must be convertible by
            // Convert.ToDateTime, which throws otherwise.
            timestamp = System.Convert.ToDateTime(record["EVENT_DATE"]);
        }

        public System.DateTime Timestamp { get => timestamp; set => timestamp = value; }
        public string OperatorName => operatorName;
        public int ActionType => actionType;
        public string PcId => pcId;
        public string DeviceName => deviceName;
        /// <summary>
        /// Exposes the deviceCode field under the DeviceId name; DeviceName is a separate field.
        /// </summary>
        public string DeviceId => deviceCode;
        public string EntityId => entityId;
        public int? EntityIndex => entityIndex;
        public string SiteName => siteName;
        public string CustomerName => customerName;

        /// <summary>
        /// Each listed ActivityType maps to a fixed Messages getter; the getter numbers do not
        /// follow the enum order, for example TestsetEdit uses GetMessage27. Any value not listed
        /// falls to the default and returns one resolved string.
        /// </summary>
        public static string GetActivityText(ActivityType activityType)
        {
            switch (activityType)
            {
                case ActivityType.BreaksetCreate:
                    return Messages.GetMessage20();
                case ActivityType.BreaksetEdit:
                    return Messages.GetMessage21();
                case ActivityType.BreaksetDelete:
                    return Messages.GetMessage22();
                case ActivityType.BreaksetView:
                    return Messages.GetMessage23();
                case ActivityType.TestsetCreate:
                    return Messages.GetMessage24();
                case ActivityType.TestsetEdit:
                    return Messages.GetMessage27();
                case ActivityType.TestsetDelete:
                    return Messages.GetMessage25();
                case ActivityType.TestsetView:
                    return Messages.GetMessage26();
                case ActivityType.ProbeEdit:
                    return Messages.GetMessage28();
                case ActivityType.ProbeDelete:
                    return Messages.GetMessage10();
                case ActivityType.ProbeView:
                    return Messages.GetMessage12();
                case ActivityType.CustomerCreate:
                    return Messages.GetMessage15();
                case ActivityType.CustomerEdit:
                    return Messages.GetMessage17();
                case ActivityType.CustomerDelete:
                    return Messages.GetMessage16();
                case ActivityType.CustomerView:
                    return Messages.GetMessage18();
                case ActivityType.AimplanEdit:
                    return Messages.GetMessage29();
                case ActivityType.AimplanDelete:
                    return Messages.GetMessage11();
                case ActivityType.AimplanView:
                    return Messages.GetMessage13();
                case ActivityType.ActivityView:
                    return Messages.GetMessage01();
                default:
                    return StringLookup.ResolveString(-1350921676);
            }
        }

        /// <summary>
        /// Compares only device code, entity id, entity index, operator and action type, so two
        /// events that differ only in PC, device name, site, customer or timestamp are equal.
        /// String != compares by value, and for the nullable index, null equals null but differs
        /// from any number.
        /// </summary>
        public bool Equals(ActivityEvent other)
        {
            if (DeviceId != other.DeviceId)
                return false;
            if (EntityId != other.EntityId)
                return false;
            if (EntityIndex != other.EntityIndex)
                return false;
            if (OperatorName != other.OperatorName)
                return false;
            if (ActionType != other.ActionType)
                return false;
            return true;
        }

        /// <summary>
        /// Only another ActivityEvent can be equal; any other type, and null, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ActivityEvent other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the same five fields as Equals with the 17/31 scheme, and unchecked
                // lets overflow wrap instead of throwing. A null string adds 0, and a null
                // EntityIndex also hashes to 0. With all fields null or zero the result is 17·31^5
                // = 486695567.
                int hash = 17;
                hash = hash * 31 + (DeviceId != null ? DeviceId.GetHashCode() : 0);
                hash = hash * 31 + (EntityId != null ? EntityId.GetHashCode() : 0);
                hash = hash * 31 + EntityIndex.GetHashCode();
                hash = hash * 31 + (OperatorName != null ? OperatorName.GetHashCode() : 0);
                hash = hash * 31 + ActionType;
                return hash;
            }
        }
    }
}

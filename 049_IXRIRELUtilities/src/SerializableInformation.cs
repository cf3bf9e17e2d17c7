/*
 * Holds a firmware version string that is parsed on demand into purpose, database, protocol and
 * variant fields. Also defines plain data holders for device records, statuses and status events.
 * The record and status classes are marked for binary serialization with their Name fields left
 * out. StatusDeviceData clones its status list deeply but shares its other lists, and
 * PanelStatusEvent copies the areas array it receives.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using IXRIREL;
using ZalvaRel.Configuration;
using IXRIREL.Config;

namespace IXRIREL.Utilities
{
    /// <summary>
    /// Stores only the string. Every property reruns a regular expression on each read, so a
    /// version is validated once and then parsed field by field whenever asked.
    /// </summary>
    public class PanelVersion
    {
        #region Private members

        String fwVersion;

        #endregion

        #region Construction

        public PanelVersion(String version)
        {
            if (version == null) throw new ArgumentNullException("version", ResourceStrings.LookupString(1723671138));
            // The validating pattern comes from a resource string. Multiline lets ^ and $ match at
            // line breaks, so one matching line is enough to pass.
            if (!System.Text.RegularExpressions.Regex.IsMatch(version, ResourceStrings.LookupString(1723671106), System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.CultureInvariant))
            {
                throw new ArgumentOutOfRangeException("version", version, "the value does not represent a valid firmware version.");
            }
            fwVersion = version;
        }

        #endregion

        #region Privates

        Int32? FetchNumber(String pattern)
        {
            String value = FetchString(pattern);
            // A field starting with '*' is a wildcard and yields null. Any other text must be an
            // integer in invariant-culture form, or Int32.Parse throws.
            if (value[0] == '*') return null;
            return Int32.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }


        String FetchString(String pattern)
        {
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(fwVersion, pattern, System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
            // When the pattern fails, group 1 of the failed match has an empty value, so an empty
            // string comes back.
            return m.Groups[1].Value;
        }

        #endregion

        #region Public methods

        public override String ToString()
        {
            return fwVersion;
        }

        #endregion

        #region Public properties

        public String Purpose
        {
            // The first character must be a letter followed by a dash; "p-12-3-*-7" gives "p".
            get { return FetchString(@"^([a-zA-Z])-.*"); }
        }

        public Int32? Database
        {
            // Each pattern needs exactly four dashes after the first character. For "p-12-3-*-7",
            // Database is 12, Protocol is 3 and Variant is null, and the fifth field is never
            // exposed.
            get { return FetchNumber(@"^.-(.*)-.*-.*-.*$");}
        }

        public Int32? Protocol
        {
            get { return FetchNumber(@"^.-.*-(.*)-.*-.*$");}
        }

        public Int32? Variant
        {
            get { return FetchNumber(@"^.-.*-.*-(.*)-.*$");}
        }

        #endregion
    }

    [Serializable]
    public class RecordData
    {
        #region Public Methods

        public override string ToString()
        {
            // Formats as index, colon, name; a record with Index 5 and Name "Hall" gives "5:
            // Hall".
            return String.Format("{0}: {1}", this.Index, this.Name);
        }
        #endregion

        #region Public Properties

        public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// NonSerialized keeps the name out of binary serialization, so a deserialized record has
        /// Name null.
        /// </summary>
        [NonSerialized]
        String name;
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        public bool Show
        {
            get;
            set;
        }

        public bool Enable
        {
            get;
            set;
        }
        #endregion
    }

    [Serializable]
    public class StatusData : ICloneable
    {
        #region Constructors

        public StatusData()
        {
        }

        public StatusData(string id, string name, bool def, bool show)
        {
            this.Id = id;
            this.Name = name;
            this.Default = def;
            this.Show = show;
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            return this.Name;
        }

        public object Clone()
        {
            // All four copied members are strings or bools, so the clone shares nothing that can
            // change with the original.
            return new StatusData(this.Id, this.Name, this.Default, this.Show);
        }

        #endregion

        #region Public Properties

        public String Id
        {
            get;
            set;
        }

        /// <summary>
        /// As in RecordData, the name is not written by binary serialization, so it comes back null
        /// after loading.
        /// </summary>
        [NonSerialized]
        String name;
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        public bool Default
        {
            get;
            set;
        }

        public bool Show
        {
            get;
            set;
        }

        #endregion
    }

    [Serializable]
    public class StatusDeviceData : ICloneable
    {
        #region Public Methods

        public int[] GetFilteredDevices
        {
            get
            {
                // Returns null rather than an empty array when there is no device list.
                if (this.DeviceList == null) return null;

                // Collects the Index of every record that is both shown and enabled, in list
                // order.
                List<int> tmpIndexes = new List<int>();
                foreach (RecordData d in this.DeviceList)
                {
                    if (d.Show && d.Enable)
                    { tmpIndexes.Add(d.Index); }
                }
                return tmpIndexes.ToArray();
            }
        }

        public object Clone()
        {
            // DeviceList, LocationList and CommandList are the same list instances as the
            // original's. Only DeviceStatusList gets new StatusData copies, so status edits stay
            // local while edits to the other lists show in both.
            StatusDeviceData stdClone = new StatusDeviceData();
            stdClone.Id = this.Id;
            stdClone.IndexField = this.IndexField;
            stdClone.Name = this.Name;
            stdClone.Max = this.Max;
            stdClone.Min = this.Min;
            stdClone.TableName = this.TableName;
            stdClone.NameField = this.NameField;
            stdClone.DeviceList = this.DeviceList;
            stdClone.DeviceStatusList = new List<StatusData>();
            stdClone.LocationList = this.LocationList;
            stdClone.ReportId = this.ReportId;
            stdClone.CommandList = this.CommandList;
            // A null DeviceStatusList throws NullReferenceException here.
            foreach (StatusData s in this.DeviceStatusList)
            {
                stdClone.DeviceStatusList.Add((StatusData)s.Clone());
            }
            return stdClone;
        }
        #endregion

        #region Public Properties

        public int Id
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }

        public int Min
        {
            get;
            set;
        }

        public int Max
        {
            get;
            set;
        }

        public String TableName
        {
            get;
            set;
        }

        public string IndexField
        {
            get;
            set;
        }

        public string NameField
        {
            get;
            set;
        }

        public int ReportId
        {
            get;
            set;
        }

        public List<StatusData> DeviceStatusList
        {
            get;
            set;
        }

        public List<RecordData> DeviceList
        {
            get;
            set;
        }

        public List<LocationData> LocationList
        {
            get;
            set;
        }

        public List<IdName> CommandList
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// Contains current status as reported by the panel
    /// </summary>
    public struct PanelStatusEvent
    {
        /// <summary>
        /// Panel status category (i.e. alarm, trouble, supervision, info, etc.)
        /// </summary>
        public readonly int Category;

        /// <summary>
        /// Device type (or domain)
        /// </summary>
        public readonly int DeviceType;

        /// <summary>
        /// Device index within a panel
        /// </summary>
        public readonly int DeviceIndex;

        /// <summary>
        /// Device event type (or auxiliary)
        /// </summary>
        public readonly int EventType;

        /// <summary>
        /// Device areas
        /// </summary>
        public readonly bool[] Areas;

        /// <summary>
        /// Construct a new status event
        /// </summary>
        /// <param name="category">Panel status category</param>
        /// <param name="deviceType">Device type</param>
        /// <param name="deviceIndex">Device index within a panel</param>
        /// <param name="eventType">Device event type</param>
        /// <param name="areas">Device areas</param>
        public PanelStatusEvent(int category, int deviceType, int deviceIndex, int eventType, bool[] areas)
        {
            // areas must not be null, because the constructor clones it. The copy is shallow,
            // which is complete for bool elements, and the readonly field still lets holders
            // change the copied elements.
            this.Category = category;
            this.DeviceType = deviceType;
            this.DeviceIndex = deviceIndex;
            this.EventType = eventType;
            // make a copy to prevent inadvertent changes
            this.Areas = (bool[])areas.Clone();
        }
    }
}

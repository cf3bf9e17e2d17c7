/*
 * Describes an index range read from an XML element: a start and end taken from attributes, plus
 * an optional table of per-device overrides built from child elements. Starting and Ending return
 * the override for the current DeviceID when one exists and the element-level values otherwise.
 * SetDeviceId therefore has to be called before reading them if per-device ranges are to apply.
 * Offset and Index are stored as read and exposed unchanged.
 */
using System.Collections.Generic;
using System.Xml;

namespace Classic.Panel
{
    public class DeviceAll
    {
        /// <summary>
        /// Maps a device id to a two-element array holding the start at [0] and the end at [1],
        /// both boxed ints; stays null until the first child element adds an entry.
        /// </summary>
        protected Dictionary<int, object[]> mValue;
        protected int mStarting;
        protected int mEnding;
        private int _offset;
        private string _index;
        private int? _deviceID;

        public DeviceAll(XmlNode node)
        {
            // Offset defaults to 0 and DeviceID to none when not set elsewhere; mStarting and
            // mEnding stay 0 unless their attributes are present.
            SetOffset(0);
            SetDeviceId(null);
            mValue = null;

            foreach (XmlAttribute attr in node.Attributes)
            {
                string attrName = attr.Name;
                if (attrName == StringResolver.ResolveString(-296948008))
                {
                    this.mStarting = int.Parse(attr.Value);
                }
                else if (attrName == StringResolver.ResolveString(-296948181))
                {
                    this.mEnding = int.Parse(attr.Value);
                }
                else if (attrName == StringResolver.ResolveString(-296956930))
                {
                    SetIndexName(attr.Value);
                }
                else if (attrName == StringResolver.ResolveString(-296956942))
                {
                    this.SetOffset(int.Parse(attr.Value));
                }
            }
            // Only children with the matching resolved name become override entries; all others
            // are ignored.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == StringResolver.ResolveString(-296946803))
                {
                    this.AddValue(childNode);
                }
            }
        }

        public int Starting
        {
            get
            {
                // Falls back to the element-level value when there is no table, no device
                // selected, or no entry for that device. For example, with an entry for device 7
                // of (10, 20) and DeviceID 7, Starting is 10, while DeviceID 8 gives mStarting.
                if (mValue == null || !DeviceID.HasValue || !mValue.ContainsKey(DeviceID.Value))
                {
                    return (mStarting);
                }
                else
                {
                    return (int)mValue[DeviceID.Value][0];
                }
            }
        }

        /// <summary>
        /// Changes only the element-level value; a matching per-device entry still takes precedence
        /// in Starting, and the same holds for SetEnding and Ending.
        /// </summary>
        internal void SetStarting(int value)
        {
            this.mStarting = value;
        }

        public int Ending
        {
            get
            {
                if (mValue == null || !DeviceID.HasValue || !mValue.ContainsKey(DeviceID.Value))
                {
                    return (mEnding);
                }
                else
                {
                    return (int)mValue[DeviceID.Value][1];
                }
            }
        }

        internal void SetEnding(int value)
        {
            this.mEnding = value;
        }

        public int Offset
        {
            get { return _offset; }
        }

        internal void SetOffset(int value)
        {
            this._offset = value;
        }

        public string Index
        {
            get { return _index; }
        }

        internal void SetIndexName(string value)
        {
            this._index = value;
        }

        public int? DeviceID
        {
            get { return _deviceID; }
        }

        internal void SetDeviceId(int? value)
        {
            this._deviceID = value;
        }

        /// <summary>
        /// Each child must carry start, end and id attributes as int text, or parsing throws;
        /// Dictionary.Add throws on a repeated id, so each device may appear only once.
        /// </summary>
        protected void AddValue(XmlNode node)
        {
            if (mValue == null)
                mValue = new Dictionary<int, object[]>();

            object[] vals = new object[2];

            vals[0] = int.Parse(node.Attributes[StringResolver.ResolveString(-296948008)].Value);
            vals[1] = int.Parse(node.Attributes[StringResolver.ResolveString(-296948181)].Value);
            int id = int.Parse(node.Attributes[StringResolver.ResolveString(-296956985)].Value);

            mValue.Add(id, vals);
        }
    }
}

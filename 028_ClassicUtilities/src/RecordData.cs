/*
 * Serializable list entry with an index, show and enable flags, and a name.
 */
using System;

namespace Classic.Utilities
{
    [Serializable]
    public class RecordData
    {
        /// <summary>
        /// NonSerialized, so Name is null after deserializing and ToString then gives, for example,
        /// "4 - ".
        /// </summary>
        [NonSerialized]
        private string _name;

        public RecordData() { }
        public int Index { get; set; }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public bool Show { get; set; }

        public bool Enable { get; set; }

        public override string ToString() => $"{Index} - {Name}";
    }
}

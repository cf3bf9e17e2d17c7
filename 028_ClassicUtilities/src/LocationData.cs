/*
 * Serializable location record with an Id, a name and two Min/Max pairs.
 */
using System;

namespace Classic.Utilities
{
    [Serializable]
    public class LocationData
    {
        /// <summary>
        /// Marked NonSerialized, so binary serialization skips it and Name is null after
        /// deserializing.
        /// </summary>
        [NonSerialized]
        private string _name;

        public LocationData() { }
        public int Id { get; set; }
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

        public int Min { get; set; }
        public int Max { get; set; }

        public int Min2 { get; set; }
        public int Max2 { get; set; }
    }
}

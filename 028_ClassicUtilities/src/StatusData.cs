/*
 * Serializable status flag with an Id, a Name, a default and a show setting.
 */
using System;

namespace Classic.Utilities
{
    [Serializable]
    public class StatusData : ICloneable
    {
        /// <summary>
        /// NonSerialized, so Name is null after binary deserialization and ToString then returns
        /// null.
        /// </summary>
        [NonSerialized]
        private string _name;

        public StatusData() { }
        public StatusData(string id, string name, bool def, bool show)
        {
            this.Id = id;
            this.Name = name;
            this.Default = def;
            this.Show = show;
        }

        public string Id { get; set; }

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

        public bool Default { get; set; }

        public bool Show { get; set; }

        public override string ToString() => Name;

        /// <summary>
        /// Builds a new instance from the four values through the full constructor, so editing the
        /// clone leaves the original unchanged.
        /// </summary>
        public object Clone()
        {
            return new StatusData(this.Id, this.Name, this.Default, this.Show);
        }
    }
}

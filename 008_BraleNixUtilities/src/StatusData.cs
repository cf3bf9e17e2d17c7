using System;
using System.Security;
using System.Security.Permissions;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Represents an instance of status entity.
    /// </summary>
    [Serializable()]
    public class StatusData : ICloneable
    {
        /// <summary>
        /// Name is not serialized, so a deserialized instance has a null Name and ToString returns
        /// null.
        /// </summary>
        [NonSerialized]
        private string name;

        /// <summary>
        /// Initializes a new instance of the value holding class.
        /// </summary>
        public StatusData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the value holding class.
        /// </summary>
        public StatusData(string id, string name, bool def, bool show)
        {
            this.Id = id;
            this.Name = name;
            this.Default = def;
            this.Show = show;
        }

        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Gets or sets the model as default or not.
        /// </summary>
        public bool Default { get; set; }

        /// <summary>
        /// Gets or sets the panel show or not.
        /// </summary>
        public bool Show { get; set; }

        /// <summary>
        /// Gets the string representation of the class.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Creates a copy of the instance.
        /// </summary>
        public object Clone()
        {
            // The copy carries Name across even though serialization drops it. The strings are
            // shared, not duplicated.
            return new StatusData(Id, Name, Default, Show);
        }
    }
}

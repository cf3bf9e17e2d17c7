using System;
using System.Security;
using System.Security.Permissions;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Represents an instance of location entity.
    /// </summary>
    public class LocationItemData
    {
        /// <summary>
        /// Initializes a new instance of the value holding class.
        /// </summary>
        public LocationItemData(int id, int index, string name)
        {
            this.Id = id;
            this.Index = index;
            this.Name = name;
        }
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the string representation of the class.
        /// </summary>
        public override string ToString()
        {
            // Only a positive Index gets a prefix, so 3 and "Hall" give "3. Hall", while 0 or a
            // negative Index gives just "Hall".
            return Index > 0 ? string.Format("{0}. {1}", this.Index, this.Name) : this.Name;
        }


    }
}

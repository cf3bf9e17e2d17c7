using System;
using System.Security;
using System.Security.Permissions;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Represents an instance of record entity.
    /// </summary>
    [Serializable()]
    public class RecordData
    {
        /// <summary>
        /// Name is not serialized, so after a binary round trip it is null and ToString gives "3.
        /// ".
        /// </summary>
        [NonSerialized]
        private string name;

        /// <summary>
        /// Initializes a new instance of the value holding class.
        /// </summary>
        public RecordData()
        {
        }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the record is shown.
        /// </summary>
        public bool Show { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the record is enabled.
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// Gets the string representation of the class.
        /// </summary>
        public override string ToString()
        {
            // Unlike LocationItemData, the index is always shown here, even when it is 0.
            return string.Format("{0}. {1}" /* No-L10n */, this.Index, this.Name);
        }
    }
}

using System;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Simple class to hold an identifier and a display name
    /// </summary>
    [Serializable]
    public class IdName
    {
        public IdName() { }

        /// <summary>
        /// Gets or sets the device real id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }
    }
}

using System;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Serializable class to hold parameters of a 'location',
    /// where a location is used as an association between a video device
    /// and an event.
    /// </summary>
    [Serializable]
    public class LocationData
    {
        /// <summary>
        /// Name is not serialized, so after deserialization it is null and only Id and the range
        /// values come back.
        /// </summary>
        [NonSerialized]
        private string m_perspectiveName;

        public LocationData() { }

        /// <summary>
        /// Gets or sets location (video device) Id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the location name.
        /// </summary>
        public string Name
        {
            get { return m_perspectiveName; }
            set { m_perspectiveName = value; }
        }

        /// <summary>
        /// Gets or sets a minimum pre-event to include.
        /// </summary>
        public int Min { get; set; }

        /// <summary>
        /// Gets or sets a maximum pre-event to include.
        /// </summary>
        public int Max { get; set; }

        /// <summary>
        /// Gets or sets a minimum post-event to include.
        /// </summary>
        public int Min2 { get; set; }

        /// <summary>
        /// Gets or sets a maximum post-event to include.
        /// </summary>
        public int Max2 { get; set; }
    }
}

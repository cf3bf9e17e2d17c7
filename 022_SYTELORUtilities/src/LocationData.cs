/*
 * A serializable location record with an id, a name and two pairs of integer bounds.
 */
using System;

namespace SYTELOR.Utilities
{
    [Serializable]
    public class LocationData
    {
        #region Private Fields

        /// <summary>
        /// Left out of binary serialization, so a deserialized instance has a null Name.
        /// </summary>
        [NonSerialized]
        private string _name;

        #endregion Private Fields

        #region Public Constructors

        public LocationData()
        {
        }

        #endregion Public Constructors


        #region Public Properties

        public int Id { get; set; }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int Min { get; set; }
        public int Max { get; set; }
        public int Min2 { get; set; }
        public int Max2 { get; set; }

        #endregion Public Properties
    }
}

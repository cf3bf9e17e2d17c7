/*
 * A location entry with an id, a display index and a name. Its text form puts the index in front
 * of the name when the index is positive.
 */
using System.Runtime.CompilerServices;

namespace SYTELOR.Utilities
{
    public class LocationItemData
    {
        #region Private Fields

        private int _id;
        private int _index;
        private string _name;

        #endregion Private Fields

        #region Public Constructors

        public LocationItemData(int id, int index, string name)
        {
            Id = id;
            Index = index;
            Name = name;
        }

        #endregion Public Constructors

        #region Public Properties

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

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

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// For example, index 3 and name "Hall" give "3 - Hall", while an index of 0 or less shows
        /// only the name.
        /// </summary>
        public override string ToString()
        {
            if (Index <= 0)
            {
                return Name;
            }

            return string.Format("{0} - {1}", Index, Name);
        }

        #endregion Public Methods
    }
}

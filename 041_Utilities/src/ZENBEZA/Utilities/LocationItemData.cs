/*
 * Id, index and name item whose text form puts the index in front of the name when the index is
 * positive.
 */
using System;

using ZENBEZA.Config;

namespace ZENBEZA.Utilities
{
    public class LocationItemData
    {
        private int id;
        private int index;
        private string name;
        public LocationItemData(int id, int index, string name)
        {
            Id = id;
            Index = index;
            Name = name;
        }

        public int Id { get => id; set => id = value; }

        public int Index { get => index; set => index = value; }

        public string Name { get => name; set => name = value; }

        /// <summary>
        /// Index 3 with name "Hall" gives "3 Hall". An index of 0 or below gives "Hall" alone.
        /// </summary>
        public override string ToString()
        {
            if (Index > 0)
			    return String.Format("{0} {1}", Index, Name);
            return this.Name;
        }
    }
}

/*
 * Serializable record of an index, a name, and show and enable flags. The name field is
 * NonSerialized, so binary serialization leaves it null.
 */
using System;

namespace ZENBEZA.Utilities
{
    [Serializable]
    public class RecordData
    {
        [NonSerialized]
        private String name;

        public RecordData() { }

        public Int32 Index
        {
            get;
            set;
        }

        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public Boolean Show
        {
            get;
            set;
        }

        public Boolean Enable
        {
            get;
            set;
        }

        public override string ToString()
        {
            // For example, index 3 named Hall gives Zone 3 - Hall.
            return String.Format(@"Zone {0} - {1}", this.Index, this.Name);
        }
    }
}

/*
 * Holds one check-list entry, made of an id, a display position and a name, set by the constructor
 * and changeable later; ToString supplies the text the list shows.
 */
namespace Classic.Utilities
{
    public class LocationItemData
    {   //filter elements for checklist
        private int _id;
        private int _index;
        private string _name;

        public LocationItemData(int id, int index, string name)
        {
            this.Id = id;
            this.Index = index;
            this.Name = name;
        }

        public int Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        public int Index
        {
            get
            {
                return this._index;
            }
            set
            {
                this._index = value;
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        public override string ToString()
        {
            // A zero or negative Index shows the bare name; for example Index 3 with Name "Hall"
            // gives "3 - Hall", while Index 0 gives just "Hall".
            if (Index <= 0)
            {
                return Name;
            }
            else
            {
                return string.Format("{0} - {1}", Index, Name);
            }
        }
    }
}

/*
 * Plain data holder for a user group: two integer identifiers, a name, notes and a Changed flag
 * that the constructor clears and callers set.
 */
namespace ConfigurationConfig.Models
{
    public class Group
    {
        private bool _changed;
        public bool Changed
        {
            get
            {
                return _changed;
            }
            set
            {
                _changed = value;
            }
        }

        private int _id;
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

        /// <summary>
        /// User.IsGlobalAdmin compares this value, not Id, with 1.
        /// </summary>
        private int _groupId;
        public int GroupId
        {
            get
            {
                return _groupId;
            }
            set
            {
                _groupId = value;
            }
        }

        private string _name;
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

        private string _notes;
        public string Notes
        {
            get
            {
                return _notes;
            }
            set
            {
                _notes = value;
            }
        }

        public Group()
        {
            Changed = false;
        }

        /// <summary>
        /// Returns Name, so a group whose name was never set prints as null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}

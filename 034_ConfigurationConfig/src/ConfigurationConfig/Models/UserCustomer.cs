/*
 * Holds a user's customer assignment: an optional id, the customer's name-and-id details, whether
 * all of its sites are covered, and Changed and Enabled flags. The constructor sets Id to 0 rather
 * than leaving it null, and clears AllSites and Changed. Enabled and Details keep their defaults,
 * false and null. User.GetUserCustomer returns such a blank instance for a user with access to all
 * panels.
 */
using ConfigurationConfig.Api;

namespace ConfigurationConfig.Models
{

    public class UserCustomer
    {
        private int? _id;
        public int? Id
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

        private NameIdPair _details;
        public NameIdPair Details
        {
            get
            {
                return _details;
            }
            set
            {
                _details = value;
            }
        }

        private bool _allSites;
        public bool AllSites
        {
            get
            {
                return _allSites;
            }
            set
            {
                _allSites = value;
            }
        }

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

        private bool _enabled;
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        public UserCustomer()
        {
            Id = 0; AllSites = false; Changed = false;
        }


    }
}

/*
 * Describes an operator account: identity and contact fields, an optional expiry, the user's group
 * and group permissions, per-user permission rows and a customer assignment. The access checks
 * combine UserGroupPermissions with the group's GroupId, and the customer output depends on those
 * checks. Only UserGroup and ValidUntil get values in the constructor. UserGroupPermissions and
 * Customer must be assigned before AllPanelAccess, CustomerStatus or GetUserCustomer are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UdPluginApi.Data;
using UdPluginApi.Framework;

namespace ConfigurationConfig.Models
{

    public class User
    {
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

        private string _hash;
        public string Hash
        {
            get
            {
                return _hash;
            }
            set
            {
                _hash = value;
            }
        }

        private Nullable<DateTime> _validUntil;
        public Nullable<DateTime> ValidUntil
        {
            get
            {
                return _validUntil;
            }
            set
            {
                _validUntil = value;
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

        private string _firstName;
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                _firstName = value;
            }
        }

        private string _lastName;
        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                _lastName = value;
            }
        }

        private string _email;
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
            }
        }

        private string _department;
        public string Department
        {
            get
            {
                return _department;
            }
            set
            {
                _department = value;
            }
        }

        private string _phone;
        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                _phone = value;
            }
        }

        private IEnumerable<UserPermission> _userPermissions;
        public IEnumerable<UserPermission> UserPermissions
        {
            get
            {
                return _userPermissions;
            }
            set
            {
                _userPermissions = value;
            }
        }

        private ICollection<UdPermissionType> _userGroupPermissions;
        public ICollection<UdPermissionType> UserGroupPermissions
        {
            get { return _userGroupPermissions; }
            set { _userGroupPermissions = value; }
        }

        private Group _userGroup;
        public Group UserGroup
        {
            get
            {
                return _userGroup;
            }
            set
            {
                _userGroup = value;
            }
        }

        private UserCustomer _customer;
        public UserCustomer Customer
        {
            get
            {
                return _customer;
            }
            set
            {
                _customer = value;
            }
        }

        /// <summary>
        /// A fresh Group has GroupId 0, so a new user is not a global admin, and a null ValidUntil
        /// means no expiry.
        /// </summary>
        public User()
        {
            UserGroup = new Group();
            ValidUntil = null;
        }

        /// <summary>
        /// A null ValidUntil gives the no-limit text. Otherwise ValidUntil, converted to UTC, is
        /// compared with the environment's current time. An earlier value gives the expired text; a
        /// later or equal one is shown in local time, formatted in the current culture.
        /// ToUniversalTime treats a value of Unspecified kind as local time.
        /// </summary>
        public string GetValidationStatus(IUdEnvironmentInfo enviromentInfo)
        {
            if (!ValidUntil.HasValue)
            {
                return Properties.Resources.NoLimitText;
            }

            return ValidUntil.Value.ToUniversalTime() < enviromentInfo.GetCurrentTime() ? Properties.Resources.ExpiredText : Convert.ToString(ValidUntil.Value.ToLocalTime());
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Shows the all-customers text for users with all-panel access, otherwise the customer's
        /// name, or an empty string when Details is null.
        /// </summary>
        public string CustomerStatus
        {
            get
            {
                if (AllPanelAccess) return Properties.Resources.AllText;
                return Customer.Details != null ? Customer.Details.Name : string.Empty;
            }
        }

        /// <summary>
        /// Tests GroupId, not Id, against 1; a null UserGroup gives false.
        /// </summary>
        public bool IsGlobalAdmin
        {
            get
            {
                return UserGroup != null && UserGroup.GroupId == 1;
            }
        }

        /// <summary>
        /// Same comparison as GetValidationStatus: a missing date never expires, and a date equal
        /// to the current time is not yet expired.
        /// </summary>
        public bool IsExpired(IUdEnvironmentInfo enviromentInfo)
        {
            return ValidUntil.HasValue && ValidUntil.Value.ToUniversalTime() < enviromentInfo.GetCurrentTime();
        }

        /// <summary>
        /// Contains runs before IsGlobalAdmin, so a null UserGroupPermissions throws
        /// NullReferenceException even for a global admin.
        /// </summary>
        public bool AllPanelAccess
        {
            get { return UserGroupPermissions.Contains(UdPermissionType.AdminAllPanels) || IsGlobalAdmin; }
        }

        public bool EditOperatorsAccess
        {
            get { return UserGroupPermissions.Contains(UdPermissionType.AdminOperators) || IsGlobalAdmin; }
        }

        /// <summary>
        /// With all-panel access the result is a blank UserCustomer (Id 0, Details null, AllSites
        /// false). Otherwise a new object copies the Details reference and AllSites, while Id,
        /// Changed and Enabled keep the constructor's defaults.
        /// </summary>
        public UserCustomer GetUserCustomer()
        {
            if (AllPanelAccess)
            {
                return new UserCustomer(); // Empty customer used to specify all customers access
            }
            return new UserCustomer
            {
                Details = Customer.Details,
                AllSites = Customer.AllSites
            };
        }

        /// <summary>
        /// True when at least one row has a non-zero Value; a null or all-zero list gives false.
        /// </summary>
        public bool PermissionsSelected
        {
            get
            {
                return UserPermissions != null && UserPermissions.Any(c => c.Value != 0);
            }
        }

        private List<int> _sites;
        public List<int> Sites
        {
            get
            {
                return _sites;
            }
            set
            {
                _sites = value;
            }
        }

        private int _category;
        public int Category
        {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
            }
        }

    }
}

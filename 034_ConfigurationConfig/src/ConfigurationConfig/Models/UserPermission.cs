/*
 * Stores one permission entry for a user: the user id, the permission as a nullable integer, an
 * optional customer id and site id, and an integer Value. User.PermissionsSelected counts an entry
 * as selected when its Value is non-zero.
 */
using System;
using UdPluginApi.Data;

namespace ConfigurationConfig.Models
{

    public class UserPermission
    {
        private Nullable<int> _customerId;
        public Nullable<int> CustomerIdentifier
        {
            get
            {
                return _customerId;
            }
            set
            {
                _customerId = value;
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

        private Nullable<int> _permissionIdentifier;
        public Nullable<int> PermissionIdentifier
        {
            get
            {
                return _permissionIdentifier;
            }
            set
            {
                _permissionIdentifier = value;
            }
        }

        /// <summary>
        /// The getter converts the nullable integer to the enum, so a null PermissionIdentifier
        /// throws InvalidOperationException. The setter stores the enum's integer, so after any set
        /// the identifier is no longer null. Example: setting PanelRead stores (int)PanelRead.
        /// </summary>
        public UdPermissionType PermissionType
        {
            get
            {
                return (UdPermissionType)PermissionIdentifier;
            }
            set
            {
                PermissionIdentifier = (int)value;
            }
        }        

        private Nullable<int> _siteIdentifier;
        public Nullable<int> SiteIdentifier
        {
            get
            {
                return _siteIdentifier;
            }
            set
            {
                _siteIdentifier = value;
            }
        }

        private int _userId;
        public int UserIdentifier
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
            }
        }

        private int _value;
        public int Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
    }
}

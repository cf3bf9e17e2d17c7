/*
 * Records one permission held by a group: the group's id and name, the permission as a nullable
 * integer, and two integer values. PermissionType and GroupType are computed on each read.
 * GroupType looks the type up in the static PermissionManager catalog, which builds itself on
 * first use.
 */
using System;
using System.Linq;

namespace ConfigurationConfig.Models
{

    public class GroupPermission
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
        /// Casts the nullable identifier to int first, so a null PermissionIdentifier throws
        /// InvalidOperationException. A number with no named UdPermissionType member still casts
        /// without error.
        /// </summary>
        public UdPluginApi.Data.UdPermissionType PermissionType
        {
            get { return (UdPluginApi.Data.UdPermissionType)((int)PermissionIdentifier); }
        }

        /// <summary>
        /// Single throws InvalidOperationException when the type is not in the catalog, for example
        /// an identifier stored for a permission that InitPermissions never added.
        /// </summary>
        public PermissionGroupType GroupType
        {
            get { return PermissionManager.Items.Single(c => c.Type == PermissionType).GroupType; }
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

        private int _storedValue;
        public int StoredValue
        {
            get
            {
                return _storedValue;
            }
            set
            {
                _storedValue = value;
            }
        }

        private string _groupName;
        public string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }
    }
}

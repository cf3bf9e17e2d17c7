/*
 * Pairs a PermissionGroupType with its display text. PermissionManager builds one for each of
 * Admin, Global and Panel, and a Permission belongs to a group by carrying the same type value.
 */
using System;

namespace ConfigurationConfig.Models
{

    public class PermissionGroup
    {
        private string _description;
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        private PermissionGroupType _type;
        public PermissionGroupType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public PermissionGroup(PermissionGroupType type, string description)
        {
            Description = description;
            Type = type;
        }
    }
}

/*
 * Describes one catalog permission: its UdPermissionType, display text, the PermissionGroupType it
 * is listed under, an integer Value and the dependency rules attached to it. PermissionManager
 * creates its entries through the constructor and then appends rules to DependenciesOn. That is
 * why the constructor starts the list empty rather than null.
 */
using System;
using System.Collections.Generic;


namespace ConfigurationConfig.Models
{
    public class Permission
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

        private PermissionGroupType _groupType;
        public PermissionGroupType GroupType
        {
            get
            {
                return _groupType;
            }
            set
            {
                _groupType = value;
            }
        }

        private UdPluginApi.Data.UdPermissionType _type;
        public UdPluginApi.Data.UdPermissionType Type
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

        /// <summary>
        /// In the catalog built by PermissionManager, seven permissions get rules. AdminOperators
        /// carries one rule listing 23 types: every other permission except AdminAllPanels.
        /// </summary>
        private List<Dependency> _dependenciesOn;
        public List<Dependency> DependenciesOn
        {
            get
            {
                return _dependenciesOn;
            }
            set
            {
                _dependenciesOn = value;
            }
        }

        public Permission(UdPluginApi.Data.UdPermissionType type, string description, PermissionGroupType groupType)
        {
            Type = type;
            Description = description;
            Value = 0;
            GroupType = groupType;
            DependenciesOn = new List<Dependency>();
        }

        /// <summary>
        /// Returns Description, so printing the object shows its display text.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }
}

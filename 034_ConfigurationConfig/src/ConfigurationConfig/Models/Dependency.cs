/*
 * Holds one dependency rule of a permission: the permission types it ties together and flags for
 * how those entries are shown. IsReadOnly and IsGrayed each test one bit. A rule built with Grayed
 * | Readonly, as every rule in PermissionManager is, passes both.
 */
using UdPluginApi.Data;

namespace ConfigurationConfig.Models
{
    public class Dependency
    {

        private UdPermissionType[] _items;
        public UdPermissionType[] Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        private DependencyFlags _flags;
        public DependencyFlags Flags
        {
            get
            {
                return _flags;
            }
            set
            {
                _flags = value;
            }
        }

        public Dependency(UdPermissionType[] items, DependencyFlags flags)
        {
            Items = items;
            Flags = flags;
        }

        public bool IsReadOnly()
        {
            return ((Flags & DependencyFlags.Readonly) == DependencyFlags.Readonly);
        }

        public bool IsGrayed()
        {
            return ((Flags & DependencyFlags.Grayed) == DependencyFlags.Grayed);
        }
    }
}

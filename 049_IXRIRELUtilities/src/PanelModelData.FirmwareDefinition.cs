using System.Collections.Generic;
using ZalvaRel.Configuration;

namespace IXRIREL.Utilities
{
    public sealed partial class PanelModelData
    {
        /// <summary>
        /// One firmware version's definition files (names of embedded resources) and its virtual
        /// device status indices.
        /// </summary>
        private sealed partial class FirmwareDefinition
        {
            internal PanelVersion PanelVersion
            {
                get { return panelVersion; }
                private set { panelVersion = value; }
            }

            internal string GetDefinition
            {
                get { return definition; }
                private set { definition = value; }
            }

            internal string GetMenuTree
            {
                get { return menuTree; }
                private set { menuTree = value; }
            }

            internal string GetEntity
            {
                get { return entity; }
                private set { entity = value; }
            }

            internal string GetEnums
            {
                get { return enums; }
                private set { enums = value; }
            }

            internal string GetSynchronization
            {
                get { return synchronization; }
                private set { synchronization = value; }
            }

            internal string GetControl
            {
                get { return control; }
                private set { control = value; }
            }

            internal string GetLocationDevice
            {
                get { return locationDevice; }
                private set { locationDevice = value; }
            }

            internal string GetRpcVersion
            {
                get { return rpcVersion; }
                private set { rpcVersion = value; }
            }

            /// <summary>
            /// Index of the named virtual device status; -1 when this firmware has none.
            /// </summary>
            internal int VirtualDeviceStatusIndex(string name)
            {
                int index;
                return deviceIndexes.TryGetValue(name, out index) ? index : -1;
            }

            /// <summary>
            /// Adds this firmware's virtual device status indices to the map.
            /// </summary>
            internal void UpdateDictionary(IDictionary<string, int> dic)
            {
                foreach (var pair in deviceIndexes)
                    dic[pair.Key] = pair.Value;
            }

            internal ILoaderContext GetLoaderContext(bool @explicit)
            {
                return new DefaultLoaderContext(null, panelVersion.Protocol ?? int.MaxValue, @explicit, deviceIndexes);
            }
        }
    }
}

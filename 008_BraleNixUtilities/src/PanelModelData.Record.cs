using System.Collections.Generic;
using ZalvaRel.Configuration;

namespace BraleNix.Utilities
{
    public sealed partial class PanelModelData
    {
        /// <summary>
        /// One panel entry of Versions.xml: its version, subvariant, RFU data, firmware and type indexes.
        /// </summary>
        private sealed partial class Record
        {
            private PanelVersion version;
            private string rfuVariant;
            private string rfuDriver;

            internal string Subvariant { get; private set; }

            internal string MinProtocol { get; private set; }

            internal string Firmware { get; private set; }

            internal PanelVersion GetVersion()
            {
                return version;
            }

            private void SetVersion(PanelVersion value)
            {
                version = value;
            }

            internal string GetRfuVariant()
            {
                return rfuVariant;
            }

            private void SetRfuVariant(string value)
            {
                rfuVariant = value;
            }

            internal string GetRfuDriver()
            {
                return rfuDriver;
            }

            private void SetRfuDriver(string value)
            {
                rfuDriver = value;
            }

            /// <summary>
            /// Index of the named type in this firmware; KeyNotFoundException for a type it lacks.
            /// </summary>
            internal int ResolveType(string name)
            {
                return typeIndexes[name];
            }

            /// <summary>
            /// Adds this firmware's type indexes to the map.
            /// </summary>
            internal void ResolveType(IDictionary<string, int> typeMap)
            {
                foreach (var pair in typeIndexes)
                    typeMap[pair.Key] = pair.Value;
            }

            /// <summary>
            /// The extra class (a DGP kind's class, or null) selects the class-specific definitions.
            /// </summary>
            internal ILoaderContext GetLoaderContext(bool @explicit, string extraClass)
            {
                return new DefaultLoaderContext(extraClass, (int)version.Protocol, @explicit, typeIndexes);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using ZalvaRel.Configuration;

namespace ZENBEZA.Utilities
{
    public sealed partial class PanelModelData
    {
        /// <summary>
        /// Accessors of one firmware variant read from Config.xml: its version, family, upgrade
        /// limit, location counts (the variant's properties) and the loader context built from them.
        /// </summary>
        private sealed partial class PanelVariant
        {
            internal String Release
            {
                get { return configVersion.ToString(); }
            }

            internal PanelVersion ConfigVersion
            {
                get { return configVersion; }
            }

            internal String ConfigFamily
            {
                get { return configFamily; }
            }

            internal ProtocolVersion LimitedTo
            {
                get { return limitedTo; }
            }

            /// <summary>
            /// A location attribute is either a number or the name of one of the variant's
            /// properties (KeyCount, LcdCount...); an unknown name counts 0.
            /// </summary>
            internal Int32 GetLocationConfigs(String key)
            {
                Int32 value;
                if (Int32.TryParse(key, out value))
                {
                    return value;
                }
                return properties.TryGetValue(key, out value) ? value : 0;
            }

            /// <summary>
            /// Keeps, for every property name, the highest count any variant has.
            /// </summary>
            internal void FillGetLocationRefCount(IDictionary<String, Int32> counter)
            {
                foreach (KeyValuePair<String, Int32> item in properties)
                {
                    Int32 current;
                    if (!counter.TryGetValue(item.Key, out current) || current < item.Value)
                    {
                        counter[item.Key] = item.Value;
                    }
                }
            }

            /// <summary>
            /// The classes are the variant's Locations list plus the caller's extra classes; with
            /// neither, every class counts as defined. The variant number is the protocol version.
            /// </summary>
            internal ILoaderContext GetLoaderContext(Boolean isExplicit, String extraClasses)
            {
                String classes = String.Join(" ", converterReference ?? String.Empty, extraClasses ?? String.Empty).Trim();
                return new DefaultLoaderContext(classes.Length == 0 ? null : classes, (Int32)configVersion.Protocol, isExplicit, properties);
            }
        }
    }
}

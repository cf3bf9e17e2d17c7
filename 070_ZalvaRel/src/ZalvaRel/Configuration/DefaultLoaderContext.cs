/*
 * Implements ILoaderContext from four inputs: a whitespace-separated list of class names, a
 * variant number, an explicit flag and a name-to-integer map. The constructor tokenizes and sorts
 * the class names so that IsClassDefined can binary-search them. A Guid fingerprint of all inputs
 * is built lazily. The inputs are written out as text and hashed by UdHash into a name-based Guid
 * under a fixed namespace Guid. With the internal parameterless constructor, classes and values
 * stay null and the variant is zero. In that case every class counts as defined and
 * TryLoadIntegerValue echoes names back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalvaRel.Configuration
{
    public sealed class DefaultLoaderContext : ILoaderContext
    {
        private readonly string[] _classes;
        private readonly int _variant;
        private readonly bool _isExplicit;
        private readonly IDictionary<string, int> _values;
        /// <summary>
        /// The hash is computed on first request and then reused. Its inputs are readonly fields,
        /// so they do not change after construction.
        /// </summary>
        private readonly Lazy<Guid> _hash;

        internal DefaultLoaderContext()
        {
            _hash = new Lazy<Guid>(() => GetGuidHash());
        }

        public DefaultLoaderContext(string classes, int variant, bool @explicit, IDictionary<string, int> values)
        {
            if (null != classes)
            {
                // Splitting on each whitespace character creates empty tokens between adjacent
                // separators, and these are dropped. For example, " b  a\n" yields ["b","a"],
                // which sorts to ["a","b"].
                var s = classes.Split(new[] { ' ', '\t', '\r', '\n' }).Where(x => false == string.IsNullOrEmpty(x)).ToArray();

                // Default string sorting is culture-aware, so the search below uses the same
                // default comparer.
                Array.Sort(s);
                _classes = s;
            }

            _variant = variant;
            _isExplicit = @explicit;
            _values = values;

            _hash = new Lazy<Guid>(() => GetGuidHash());
        }

        private Guid GetGuidHash()
        {
            var sb = new StringBuilder();

            if (null == _classes)
            {
                sb.AppendLine("Classes: NULL");
            }
            else
            {
                sb.Append("Classes: ").AppendLine(string.Join(" : ", _classes));
            }

            // The variant is written in hexadecimal, so 255 appears as "FF".
            sb.Append("Variant: ").AppendLine(_variant.ToString("X")).AppendLine("Options:").AppendLine(_isExplicit ? "Explicit" : "Implicit");

            if (null == _values)
            {
                sb.AppendLine("Values: NULL");
            }
            else
            {
                sb.Append("Values: ");

                // Entries are written in the dictionary's enumeration order. Maps with equal
                // contents that enumerate in a different order therefore give different Guids.
                foreach (var kv in _values)
                {
                    sb.Append(kv.Key).Append('=').Append(kv.Value).Append(';');
                }

                sb.AppendLine();
            }

            return UdHash.CreateGuidFromName(new Guid("52BD66F2-7F8A-4EF2-A0FE-4D0379E48C3E"), sb.ToString());
        }

        Guid ILoaderContext.GetGuidHash() => _hash.Value;

        bool ILoaderContext.IsClassDefined(string name)
        {
            // A null class list, or a null or empty name, counts as defined.
            if (null == _classes || string.IsNullOrEmpty(name))
                return true;

            // Searches with the same default comparer that Array.Sort used, so the ordering
            // matches.
            int result = Array.BinarySearch(_classes, name, Comparer<string>.Default);
            return 0 <= result;
        }

        int ILoaderContext.GetVariant() => _variant;

        bool ILoaderContext.GetExplicit() => _isExplicit;

        /// <summary>
        /// Returns the mapped integer as decimal text, or otherwise the name unchanged. With the
        /// map {"X":5}, "X" gives "5" and "Y" gives "Y".
        /// </summary>
        string ILoaderContext.TryLoadIntegerValue(string name)
        {
            int value;

            if (null != _values && _values.TryGetValue(name, out value))
            {
                return value.ToString();
            }
            else
            {
                return name;
            }
        }
    }
}

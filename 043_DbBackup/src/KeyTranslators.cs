using System;
using System.Collections.Generic;
using System.IO;

namespace DbBackup
{
    /// <summary>
    /// The key translators of one restore, created on first use of a name.
    /// </summary>
    internal class KeyTranslators : IKeyTranslators
    {
        private readonly Dictionary<string, KeyTranslator> translators = new Dictionary<string, KeyTranslator>(StringComparer.Ordinal);

        public IKeyTranslator this[string name]
        {
            get
            {
                if (!translators.TryGetValue(name, out KeyTranslator translator))
                {
                    translators.Add(name, translator = new KeyTranslator());
                }
                return translator;
            }
        }

        private class KeyTranslator : IKeyTranslator
        {
            private readonly Dictionary<long, long> keys = new Dictionary<long, long>();

            public void Add(long source, long destination) => keys.Add(source, destination);

            /// <summary>
            /// A key the backup file never gave a destination for makes the file invalid.
            /// </summary>
            public long this[long source] => keys.TryGetValue(source, out long destination) ? destination : throw new InvalidDataException();
        }
    }
}

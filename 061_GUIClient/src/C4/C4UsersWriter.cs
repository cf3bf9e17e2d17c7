/*
 * Writes user records as CSV into one combined file where each person row names its card type,
 * plus one extra file per card type without that column when a writer factory is given. Each file
 * begins with a header, a Company root row and a Department row, and every person row points at
 * that department through the shared parent identifier. Card type ids and names come from a cached
 * provider, and a person whose card type has none keeps no card data. Call AppendPerson for each
 * person, then Close to dispose the per-type writers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZalvaRel;
using ZalvaRel.Export;

namespace GUIClient.C4
{
    internal class C4UsersWriter
    {
        private readonly bool isMultiuser;
        private readonly CsvWriter allUsersWriter;
        private readonly string parentIdentifier;
        private readonly string name;
        private readonly CardTypeProvider cardProvider;
        private readonly Func<int, TextWriter> cardWriterFactory;
        private readonly Dictionary<int, CsvWriter> cardWriters;

        public C4UsersWriter(bool isMultiuser, TextWriter allUsersWriter, Guid department, string name, Func<int, TextWriter> cardWriterFactory)
        {
            if (allUsersWriter == null)
            {
                throw new ArgumentNullException("writer");
            }
            this.isMultiuser = isMultiuser;
            this.name = name;
            this.cardWriterFactory = cardWriterFactory;
            // A null factory leaves the map null, which turns off per-card-type output:
            // GetCardWriter then returns null and Close skips disposal.
            this.cardWriters = this.cardWriterFactory == null ? null : new Dictionary<int, CsvWriter>();
            // A fresh GUID is used when no department is given or when a name is supplied. Only a
            // set department with a blank name keeps its own GUID. For example, Guid.Empty with
            // name "Staff" gives a new random id, while a set department with name null keeps the
            // department id.
            this.parentIdentifier = (department == Guid.Empty || !string.IsNullOrWhiteSpace(name) ? Guid.NewGuid() : department).ToString();
            this.cardProvider = new CardTypeProvider();
            // Built last because CreateWriter reads isMultiuser, parentIdentifier and name, which
            // must already be set.
            this.allUsersWriter = this.CreateWriter(allUsersWriter, true);
        }

        /// <summary>
        /// Disposes only the per-card-type writers; the combined writer passed to the constructor
        /// is not disposed here.
        /// </summary>
        public void Close()
        {
            if (this.cardWriters != null)
            {
                foreach (CsvWriter writer in this.cardWriters.Values)
                {
                    writer.Dispose();
                }
                this.cardWriters.Clear();
            }
        }

        public void AppendPerson(Guid identifier, string name, int cardType, string cardCode, bool extendedAccess)
        {
            var personIdentifier = identifier.ToString();
            var extendedAccessString = extendedAccess ? "TRUE" : null;
            string retrievedCardName = null;

            // Without a card code the person is written only to the combined file, with empty card
            // columns.
            if (!String.IsNullOrEmpty(cardCode))
            {
                var retrievedCardGuid = cardProvider.CardType(cardType);
                retrievedCardName = cardProvider.CardName(cardType);

                // Card type 0, or any type the provider has no id or name for, clears the code as
                // well. The person then appears with no card and gets no per-type row.
                if (String.IsNullOrEmpty(retrievedCardGuid) || String.IsNullOrEmpty(retrievedCardName))
                {
                    retrievedCardName = null;
                    cardCode = null;
                }
                else
                {
                    var cardWriter = this.GetCardWriter(cardType);
                    // The per-type row has six values, matching that file's header, which has no
                    // Card_CardType column.
                    cardWriter?.Write(new[] { personIdentifier, this.parentIdentifier, "Person", name, cardCode, extendedAccessString });
                }
            }
            // Seven values here. An extendedAccess of true writes "TRUE" under the Disabled
            // header, while false leaves that cell empty.
            this.allUsersWriter.Write(new[] { personIdentifier, this.parentIdentifier, "Person", name, retrievedCardName, cardCode, extendedAccessString });
        }

        private CsvWriter CreateWriter(TextWriter writer, bool withCardType)
        {
            var panelName = this.isMultiuser ? "ATS8550" : "MINETEC";

            var header = new List<string>
            {
                "Id",
                "Parent",
                "Category",
                "Name"
            };
            // Only the combined file carries the card type column, so its header has 7 names
            // against 6 in per-type files, and every data row must match that count.
            if (withCardType)
            {
                header.Add("Card_CardType");
            }
            header.Add("Card_CardCode");
            header.Add("Disabled");

            // Root and department rows fill only the first four columns; the rest stay null.
            var rootData = new string[header.Count];
            rootData[0] = "457EE5E0-D0C1-421D-8C4C-372E2B8CF6B3";
            rootData[1] = "21000000-0000-0000-0000-000000000000";
            rootData[2] = "Company";
            rootData[3] = panelName;

            var departmentData = new string[header.Count];
            // The department row's Id is the parent that every person row refers to.
            departmentData[0] = this.parentIdentifier;
            departmentData[1] = "457EE5E0-D0C1-421D-8C4C-372E2B8CF6B3";
            departmentData[2] = "Department";
            departmentData[3] = this.name;

            var newCsv = new CsvWriter(writer, header.Count, true);
            newCsv.Write(header.ToArray());
            newCsv.Write(rootData);
            newCsv.Write(departmentData);

            return newCsv;
        }

        /// <summary>
        /// Opens a file for a card type on first use and reuses it afterwards. Each new file gets
        /// its own header, root and department rows.
        /// </summary>
        private CsvWriter GetCardWriter(int cardType)
        {
            if (this.cardWriterFactory == null)
            {
                return null;
            }

            CsvWriter result;
            if (!this.cardWriters.TryGetValue(cardType, out result))
            {
                var writer = this.cardWriterFactory(cardType);
                result = this.CreateWriter(writer, false);
                this.cardWriters.Add(cardType, result);
            }
            return result;
        }

        /// <summary>
        /// Maps a card type id to a pair of type GUID string and display name, cached per id so
        /// each is derived only once. The GUID is derived from a namespace GUID and the formatted
        /// name.
        /// </summary>
        private class CardTypeProvider
        {
            private static readonly Guid namespaceGuid = new Guid("{537DC596-C269-40F9-AABC-1D95F73DF15C}");
            private readonly IDictionary<int, KeyValuePair<string, string>> cache;

            internal CardTypeProvider()
            {
                this.cache = new Dictionary<int, KeyValuePair<string, string>>();
            }

            internal string CardType(int typeId)
            {
                return this.GetItem(typeId).Key;
            }

            internal string CardName(int typeId)
            {
                return this.GetItem(typeId).Value;
            }

            private KeyValuePair<string, string> GetItem(int typeId)
            {
                KeyValuePair<string, string> result;
                if (!this.cache.TryGetValue(typeId, out result))
                {
                    // Type 0 yields Guid.Empty and an empty name, which fail the check below. The
                    // default pair, with both values null, is then cached, and callers treat it as
                    // no card type.
                    var name = typeId == 0 ? Guid.Empty : UdHash.CreateGuidFromName(C4UsersWriter.CardTypeProvider.namespaceGuid, FormatCardName(typeId));
                    var name2 = typeId == 0 ? String.Empty : FormatCardName(typeId);

                    if (name != Guid.Empty && !String.IsNullOrEmpty(name2))
                    {
                        result = new KeyValuePair<string, string>(name.ToString(), name2);
                    }
                    // Added even when empty, so an unusable type is not worked out again.
                    this.cache.Add(typeId, result);
                }
                return result;
            }

            private static string FormatCardName(int typeId)
            {
                // For example, type 26 gives "MINETEC-ATS 26". The GUID is derived from this text,
                // so changing the format changes every card type id.
                return "MINETEC-ATS " + typeId.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}

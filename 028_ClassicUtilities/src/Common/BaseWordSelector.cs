using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Classic.Utilities.Common
{
    /// <summary>
    /// One word of a panel's zone-text vocabulary; model words are the ones the panel's template
    /// brought in (ENVMEN.matched_word_id).
    /// </summary>
    public class BaseWord
    {
        public BaseWord(int id, string word, bool isModel)
        {
            ID = id;
            Word = word;
            IsModel = isModel;
        }

        public int ID { get; private set; }

        public string Word { get; private set; }

        public bool IsModel { get; private set; }

        public override string ToString()
        {
            return Word;
        }
    }

    /// <summary>
    /// A panel's words, by id.
    /// </summary>
    public class BaseWords
    {
        private readonly Dictionary<int, BaseWord> words = new Dictionary<int, BaseWord>();

        public BaseWord[] GetAll()
        {
            return words.Values.ToArray();
        }

        /// <summary>
        /// The text of a word, or an empty text for an unknown id.
        /// </summary>
        public string GetWord(int id)
        {
            return GetBaseWord(id)?.Word ?? string.Empty;
        }

        public BaseWord GetBaseWord(int id)
        {
            BaseWord word;
            return words.TryGetValue(id, out word) ? word : null;
        }

        /// <summary>
        /// Adds the words matched to the panel's model.
        /// </summary>
        public void LoadDataFromDatabase(IDbCommand command, int panelId)
        {
            command.Parameters.Clear();
            command.CommandText = "SELECT matched_word_id FROM ENVMEN WHERE ID = @ID";
            Extensions.AddParameter(command, "@ID", DbType.Int32).Value = panelId;
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (reader.IsDBNull(0))
                        continue;
                    int id = reader.GetInt32(0);
                    words[id] = new BaseWord(id, GetBaseWord(id)?.Word, true);
                }
            }
        }
    }

    /// <summary>
    /// Gives the word set of a system code, or of a panel in the database.
    /// </summary>
    public class BaseWordSelector
    {
        /// <summary>
        /// The word lists of the system codes are not part of the sources: the set starts empty.
        /// </summary>
        public BaseWords GetBaseWords(string systemCode)
        {
            return new BaseWords();
        }

        public BaseWords GetBaseWords(IDbCommand command, int panelId)
        {
            BaseWords words = new BaseWords();
            words.LoadDataFromDatabase(command, panelId);
            return words;
        }
    }
}

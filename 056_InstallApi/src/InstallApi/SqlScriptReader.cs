namespace InstallApi
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Reads sql script splitting single statements.
    /// </summary>
    internal class SqlScriptReader : IDisposable
    {
        #region Private Members
        private TextReader reader;
        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the SqlScriptReader class.
        /// </summary>
        /// <param name="sqlScript">Stream to the sql script.</param>
        internal SqlScriptReader(Stream sqlScript)
        {
            // Closing this reader also closes the script stream.
            this.reader = new StreamReader(sqlScript);
        }

        /// <summary>
        /// Finalizes an instance of the SqlScriptReader class.
        /// </summary>
        ~SqlScriptReader()
        {
            this.Dispose(false);
        }
        #endregion

        #region Methods

        #region IDisposable Members
        /// <summary>
        /// Release allocated resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Reads next sql statement.
        /// </summary>
        /// <returns>String containing next sql statement or null when the end of the script is reached.</returns>
        internal string Read()
        {
            // Statements end at a ';' outside quoted text. Only ' and " quote text, and comments
            // and GO are not recognised, so a ';' inside a comment still ends a statement.
            if (this.reader.Peek() == -1)
            {
                return null;
            }

            StringBuilder chunk = new StringBuilder();
            // 0 means outside a quoted string; otherwise it holds the quote character that closes
            // it.
            int currentStringDelimiter = 0;
            int whitespaceState = 0;

            while (true)
            {
                int current = this.reader.Read();

                // end of the source
                if (current == -1)
                {
                    // Text after the last ';' is returned as the final statement, and whitespace
                    // alone yields null.
                    return chunk.Length > 0 ? chunk.ToString() : null;
                }

                // the end of the statement
                if (currentStringDelimiter == 0 && current == ';')
                {
                    // The ';' is not included. A ';' before any content is skipped, so ";;"
                    // produces no empty statements.
                    if (chunk.Length == 0)
                        continue;

                    return chunk.ToString();
                }

                // add character to chunk
                if (currentStringDelimiter != 0)
                {
                    // A doubled quote closes and reopens the string at once. 'it''s' stays one
                    // literal, and text inside quotes is copied unchanged.
                    if (current == currentStringDelimiter)
                    {
                        currentStringDelimiter = 0;
                    }

                    chunk.Append((char)current);
                    continue;
                }

                if (current == '"' || current == '\'')
                {
                    currentStringDelimiter = current;
                }

                // Whitespace is recorded rather than copied, so leading whitespace and whitespace
                // before ';' are dropped.
                if (char.IsWhiteSpace((char)current))
                {
                    // remember carriage return and newline positions
                    if (current == '\n')
                    {
                        whitespaceState |= 0x2;
                        continue;
                    }

                    if (current == '\r')
                    {
                        whitespaceState |= 0x4;
                        continue;
                    }

                    // compress whitespaces
                    whitespaceState |= 0x1;
                }
                else
                {
                    // add whitespaces
                    if (chunk.Length > 0)
                    {
                        // A pending whitespace run is written as \r, then \n, then one space, each
                        // only if present. "a \r\n  b" becomes "a\r\n b".
                        if ((whitespaceState & 0x4) != 0)
                            chunk.Append('\r');

                        if ((whitespaceState & 0x2) != 0)
                            chunk.Append('\n');

                        if ((whitespaceState & 0x1) != 0)
                            chunk.Append(' ');
                    }

                    whitespaceState = 0;

                    chunk.Append((char)current);
                }
            }
        }
        #endregion

        /// <summary>
        /// Release unmanaged resources.
        /// </summary>
        /// <param name="explicitDispose">Value indicating whether the object is being explicitly disposed.</param>
        private void Dispose(bool explicitDispose)
        {
            if (explicitDispose)
            {
                // Closing the StreamReader also closes the underlying script stream.
                this.reader.Close();
            }

            // no unmanaged  resources
        }
    }
}

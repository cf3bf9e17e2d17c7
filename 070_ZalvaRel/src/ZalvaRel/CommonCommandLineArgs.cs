/*
 * Exposes the hash, password and user command-line values as properties that read the Args
 * dictionary of the CommandLineArgs base and yield null when the key is absent.
 */
using System.Diagnostics.CodeAnalysis;

namespace ZalvaRel
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class CommonCommandLineArgs : CommandLineArgs
    {
        protected const string HASH_STRING = "hash";
        protected const string HELP_STRING = "help";
        protected const string PASSWORD_STRING = "password";
        protected const string USER_STRING = "user";

        public CommonCommandLineArgs()
        {
            // nothing
        }

        /// <summary>
        /// ContainsKey is checked first so a missing key gives null rather than going through the
        /// indexer.
        /// </summary>
        public string Hash => Args.ContainsKey(HASH_STRING) ? this[HASH_STRING] : null;

        public string Password => Args.ContainsKey(PASSWORD_STRING) ? this[PASSWORD_STRING] : null;

        public string User => Args.ContainsKey(USER_STRING) ? this[USER_STRING] : null;

    }
}

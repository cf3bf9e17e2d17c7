// The names the plug-in's callers use for ConnectionSettings' four fields (code, first key, second
// key, account code): the scheduler's login code, password, master and account code, and the
// connection's PIN and master encryption keys. Written from their callers.
internal sealed partial class ConnectionSettings {
    internal string LoginCode { get { return GetCode(); } set { SetCode(value); } }

    internal string Password { get { return GetFirstKey(); } set { SetFirstKey(value); } }

    internal string Master { get { return GetSecondKey(); } set { SetSecondKey(value); } }

    internal string AccountCode { get { return GetAccountCode(); } set { SetAccountCode(value); } }

    internal string GetPin() {
        return GetCode();
    }

    internal string GetPrimaryKey() {
        return GetFirstKey();
    }

    internal string GetSecondaryKey() {
        return GetSecondKey();
    }

    private sealed partial class CharacterFilter {
        /// <summary>
        /// True for a character outside the allowed set.
        /// </summary>
        public bool IsDisallowed(char c) {
            return characters.IndexOf(c) < 0;
        }
    }
}

namespace BraleNix.Utilities {
    /// <summary>
    /// Immutable monitoring-station details; values are stored as given without checks.
    /// </summary>
    public class CSInfo {
        private readonly string receiver;
        private readonly string line;
        private readonly string account;
        private readonly int authCode;

        /// <summary>
        /// Strings may be null; no validation or trimming is done here.
        /// </summary>
        public CSInfo(string receiver, string line, string account, int authCode) {
            this.receiver = receiver;
            this.line = line;
            this.account = account;
            this.authCode = authCode;
        }

        public string Receiver {
            get {
                return this.receiver;
            }
        }

        public string Line {
            get {
                return this.line;
            }
        }

        public string Account {
            get {
                return this.account;
            }
        }

        public int AuthCode {
            get {
                return this.authCode;
            }
        }
    }

}

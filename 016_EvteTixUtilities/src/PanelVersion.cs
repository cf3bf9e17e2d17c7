using System;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;

namespace EvteTix.Utilities
{
    /// <summary>
    /// Represents a parsed firmware version.
    /// </summary>
    public class PanelVersion
    {
        private static Regex releaseVersionMatcher = new Regex(@"^([A-Z]+[0-9]*)_([0-9]+[.][0-9]+)(?:[.]([0-9]+|[*]))?(?:[-]([0-9]+))?$", RegexOptions.Singleline | RegexOptions.CultureInvariant);

        private static Regex developmentVersionMatcher = new Regex(@"^([A-Z]+[0-9]*)_([0-9]+[.][0-9]+)[.]([0-9]+|[*])[/]DBG$", RegexOptions.Singleline | RegexOptions.CultureInvariant);

        private readonly string purpose;

        private readonly int major;

        private readonly int minor;

        private readonly int build;

        private readonly bool dbg;

        //************************************************************************
        /// <summary>
        /// Initializes a new instance of the value holding class.
        /// </summary>
        public PanelVersion(string version)
        {
            if (version == null)
                throw new ArgumentNullException("version", "S_VERSION_IS_NULL");

            Match match = releaseVersionMatcher.Match(version);

            if (!match.Success)
            {
                match = developmentVersionMatcher.Match(version);
                if (!match.Success)
                    throw new ArgumentOutOfRangeException("version", version, "S_BAD_FW_VERSION_FORMAT");
            }

            Version that = new Version(match.Groups[2].Value);

            // The parsed text must read back exactly as written, which rejects forms such as
            // leading zeros.
            if (!StringComparer.Ordinal.Equals(that.ToString(), match.Groups[2].Value))
                throw new ArgumentOutOfRangeException("version", version, "S_BAD_FW_VERSION_FORMAT");

            // This rejects a version of zero and any fourth component.
            if (that.Major <= 0 && that.Minor <= 0 || that.Revision != -1)
                throw new ArgumentOutOfRangeException("version", version, "S_BAD_FW_VERSION_FORMAT");

            this.purpose = match.Groups[1].Value;
            this.major = that.Major;
            this.minor = that.Minor;
            this.build = that.Build;
            // Only an exact "/DBG" suffix marks a development version.
            this.dbg = version.EndsWith("/DBG", StringComparison.Ordinal);
        }

        /// <summary>
        /// Gets the firmware type name.
        /// </summary>
        public string Purpose
        {
            get { return this.purpose; }
        }

        /// <summary>
        /// Gets the primary version index.
        /// </summary>
        /// <remarks>
        /// This value is the same as the database version stored in panel and the application is able to migrate.
        /// </remarks>
        public int Protocol
        {
            // Major 2 with minor 5 gives 2005. This assumes minor stays below 1000, or two
            // versions could share one protocol.
            get { return this.major * 1000 + this.minor; }
        }

        /// <summary>
        /// Gets the secondary version index or <see langword="null"/> if unspecified.
        /// </summary>
        public int? Build
        {
            // System.Version reports a missing build as -1, and this property turns that into
            // null.
            get { return this.build == -1 ? null : (int?)this.build; }
        }

        /// <summary>
        /// Gets a value indicating whether development version is specified.
        /// </summary>
        public bool Dbg
        {
            get { return this.dbg; }
        }

        /// <summary>
        /// Gets the string representation of the class.
        /// </summary>
        public override string ToString()
        {
            // A missing build is written as "*".
            return new StringBuilder().Append(this.purpose).Append('_').Append(this.major).Append('.').Append(this.minor).Append('.').Append(this.build == -1 ? "*" : this.build.ToString()).Append(this.dbg ? "/DBG" : string.Empty).ToString();
        }
    }
}

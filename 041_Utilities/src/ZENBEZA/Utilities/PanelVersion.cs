/*
 * Parses and holds a panel firmware version string such as RTM_2.5.10: a purpose prefix, a
 * major.minor.build number and an optional _DBG suffix. The constructor tries the upper-case
 * purpose pattern first, then the lower-case one, and checks the numeric part through
 * System.Version. Rejected input throws ArgumentNullException or ArgumentOutOfRangeException.
 * Protocol folds major and minor into one ProtocolVersion number, which is how PanelModelData
 * compares versions. ToString rebuilds a canonical string that PanelModelData uses as a set key.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ZENBEZA.Utilities
{
    public class PanelVersion
    {
        private readonly Int32 majorVersion;
        private readonly Int32 minorVersion;
        private readonly Int32 buildNo;
        private readonly String purpose;
        private readonly Boolean debugBuild;

        /// <summary>
        /// Accepts the four upper-case purposes, decimal digits with a one-digit major and minor,
        /// an optional fourth part, and an optional -dbg or _DBG suffix.
        /// </summary>
        private static readonly Regex preParse = new Regex(@"^(RTM|RPIM|RTMV|RDM)_(\d\.\d\.\d{1,3}(\.\d{1,3})?)((-dbg)|(_DBG)){0,1}$", RegexOptions.Singleline | RegexOptions.CultureInvariant);
        /// <summary>
        /// Accepts a lower-case purpose, a build of up to three hex digits or a placeholder, and an
        /// optional _DBG suffix.
        /// </summary>
        private static readonly Regex postParse = new Regex(@"^([a-z]+)_(\d\.\d\.[0-9a-fA-F]{1,3}|<(H|R|don't care)>|don't care)(_DBG){0,1}$", RegexOptions.Singleline | RegexOptions.CultureInvariant);

        public PanelVersion(String version)
        {
            if (version == null)
            {
                throw new ArgumentNullException(@"version", @"Version string is missing.");
            }

            Match match = preParse.Match(version);
            if (!match.Success)
            {
                match = postParse.Match(version);
                if (!match.Success)
                {
                    throw new ArgumentOutOfRangeException(@"version", version, @"Incorrect version string format.");
                }
            }

            Version ver = new Version(match.Groups[2].Value);
            // The round trip through Version rejects leading zeros: 2.5.010 comes back as 2.5.10
            // and no longer matches the text.
            if (!StringComparer.Ordinal.Equals(ver.ToString(), match.Groups[2].Value))
            {
                throw new ArgumentOutOfRangeException(@"version", version, @"Incorrect version string format.");
            }
            else if (((ver.Major <= 0) && (ver.Minor <= 0)) || (ver.Revision != -1))
            {
                throw new ArgumentOutOfRangeException(@"version", version, @"Incorrect version string format.");
            }

            // The build is the last part of the version group, read in hex as ToString writes it.
            String build = match.Groups[2].Value.Substring(match.Groups[2].Value.LastIndexOf('.') + 1);
            if (StringComparer.Ordinal.Equals(build, @"<H>"))
            {
                // -1 marks a placeholder build; Build reports it as null and ToString writes it as
                // <H>.
                this.buildNo = -1;
            }
            else if (StringComparer.Ordinal.Equals(build, @"<R>"))
            {
                // -2 marks the other placeholder, which ToString writes back as <R>.
                this.buildNo = -2;
            }
            else
            {
                Int32 id;
                // Build 10 reads as hex, giving 16.
                if (!Int32.TryParse(build, NumberStyles.AllowHexSpecifier, null, out id) || (id < 0))
                {
                    throw new ArgumentOutOfRangeException(@"version", version, @"Incorrect version string format.");
                }
                this.buildNo = id;
            }

            this.purpose = match.Groups[1].Value;
            this.majorVersion = ver.Major;
            this.minorVersion = ver.Minor;
            // Only an exact trailing _DBG sets the flag; a -dbg suffix passes preParse but leaves
            // the flag false.
            this.debugBuild = version.EndsWith(@"_DBG", StringComparison.Ordinal);
        }

        public String Purpose
        {
            get { return purpose; }
        }

        public ProtocolVersion Protocol
        {
            // Major times 1000 plus minor, so 2.5 gives 2005; the cast does not check that the
            // result is a defined member.
            get { return (ProtocolVersion)((majorVersion * 1000) + minorVersion); }
        }

        public Int32? Build
        {
            // Null only for the -1 placeholder; the -2 placeholder is returned as -2.
            get { return (buildNo != -1) ? (Int32?)buildNo : null; }
        }
        
        public Boolean Dbg
        {
            get { return debugBuild; }
        }

        public override String ToString()
        {
            // The build is written as at least two lower-case hex digits, so 16 becomes 10 and 9
            // becomes 09. A -dbg suffix is not written back.
            return new StringBuilder()
                .Append(Purpose)
                .Append('_')
                .Append(majorVersion)
                .Append('.')
                .Append(minorVersion)
                .Append('.')
                .Append((buildNo == -1) ? @"<H>" : ((buildNo == -2) ? @"<R>" : buildNo.ToString(@"x2")))
                .Append(Dbg ? @"_DBG" : String.Empty)
                .ToString();
        }
    }
}

/*
 * Holds a UCx40 client connection's address, port, AT init string, ring time and numeric serial
 * number, and converts them to and from a ucx40 URI. The field constructor and the URI constructor
 * run the same Ensure checks before storing anything; in a URI the path carries the serial number
 * and the query carries atcode and ringtime. The Uri property rebuilds that form, and the static
 * Validate applies the same rules for the parser, reporting a UriFormatException instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalroLin.Connection.Parser;
using RalroLin.Errors;

namespace RalroLin.Connection.Data
{
    public class UCx40ClientConnectionData : IpClientConnectionData
    {
        #region Constants

		public const string DefaultAddress = "10.254.0.1";
		public const int    DefaultPort    = 9004;

		private const string AtCodeParameterName        = "atcode";
		private const string RingTimeParameterName      = "ringtime";
		private const string SerialNumberPrefix         = "/";
		private const string DefaultInitAtString        = "AT";
		private const string DefaultSafetelInitAtString = "AT&";

		private const string NonNumericLocalPath              = "The path must be a numeric serial number.";
		private const string InvalidInitString                = "The init string is not valid.";
		private const string InvalidRingTime                  = "The ring time must be a number above zero.";
		private const string SErrorMessageInvalidInitString2  = "The init string must start with an AT command and hold printable ASCII characters only.";
		private const string SErrorMessageInvalidRingTime2    = "The ring time must be above zero.";
		private const string SErrorMessageInvalidSerialNumber2 = "The serial number must consist of digits only.";

        #endregion

        #region Fields

        private readonly string __Address;
		private readonly int    __Port;
        private readonly string __InitString;
        private readonly int    __RingTime;
        private readonly string __SerialNumber;

        /// <summary>
        /// The only mutable setting; no constructor sets it and the Uri property leaves it out.
        /// </summary>
        private bool __OHCallback;

        #endregion

        #region Constructors

        /// <summary>
        /// Port, init string, ring time and serial number are all checked first, so a bad argument
        /// throws before any field is assigned.
        /// </summary>
        public UCx40ClientConnectionData(string address, int port, string initString, int ringTime, string serialNumber)
        {
            CheckPort(port);

            EnsureValidInitString(initString);
            EnsureValidRingTime(ringTime);
            EnsureValidSerialNumber(serialNumber);

            // CheckAddress classifies the host; only an IPv6 host is rewritten by AdjustIPv6, and
            // any other kind is stored as given.
            __Address      = CheckAddress(address) == UriHostNameType.IPv6 ? AdjustIPv6(address) : address;
			__Port         = port;
			__InitString   = initString;
            __RingTime     = ringTime;
            __SerialNumber = serialNumber;
        }

        /// <summary>
        /// Reads a URI in the form the Uri property builds: the path without its first character
        /// becomes the serial number, atcode the init string and ringtime the ring time.
        /// </summary>
        public UCx40ClientConnectionData(Uri uri)
        {
            var queryDictionary = __CreateQueryDictionary();

            // The parsing error from LoadParameters is discarded; bad values still surface as
            // exceptions from int.Parse or the Ensure checks below.
            LoadParameters(uri, queryDictionary, out _);

            // For a path of /00123 the serial number is 00123; a bare / leaves an empty string,
            // which EnsureValidSerialNumber rejects.
            var serialNumber = uri.LocalPath.Substring(1);
            var initString   = queryDictionary[AtCodeParameterName];
            var ringTime     = int.Parse(queryDictionary[RingTimeParameterName]);

            EnsureValidInitString(initString);
            EnsureValidRingTime(ringTime);
            EnsureValidSerialNumber(serialNumber);

            __Address      = uri.Host;
            __Port         = uri.Port;
            __InitString   = initString;
            __RingTime     = ringTime;
            __SerialNumber = serialNumber;
        }

        #endregion

        #region Properties

        public string Address      { get { return __Address;      } }
		public int    Port         { get { return __Port;         } }
        public string InitString   { get { return __InitString;   } }
        public int    RingTime     { get { return __RingTime;     } }
        public string SerialNumber { get { return __SerialNumber; } }

        public override bool OHCallback
        {
            get => __OHCallback;
            set => __OHCallback = value;
        }

        #endregion

        #region Methods

        public static bool IsSupported(Uri uri)
        {
            return IsSupported<UCx40UriParser>(uri);
        }

        public override string TypeDescription { get { return Messages.MEPAccessUC40; } }

        /// <summary>
        /// Built anew on each read: ucx40 scheme, stored host and port, path / plus serial number,
        /// and a query with the init string and ring time. For serial 123 the path is /123.
        /// </summary>
        public override Uri Uri
        {
            get
            {
                var queryDictionary = __CreateQueryDictionary();
                queryDictionary[AtCodeParameterName]  = InitString;
                queryDictionary[RingTimeParameterName] = RingTime.ToString();

                return new UriBuilder(UCx40UriParser.Scheme, Address, Port) { Path = SerialNumberPrefix + SerialNumber, Query = BuildQueryString(queryDictionary) }.Uri;
            }
        }

        public static void Register()
        {
			Register(new UCx40UriParser(), UCx40UriParser.Scheme, -1);
        }

        /// <summary>
        /// Applies the constructor's rules in the same order but reports the first failure through
        /// parsingError instead of throwing; when every check passes it keeps the null set by
        /// LoadParameters.
        /// </summary>
        public static void Validate(Uri uri, out UriFormatException parsingError)
        {
            // A path lacking the leading slash and one with non-digit characters both yield the
            // NonNumericLocalPath text.
            if (!uri.LocalPath.StartsWith(SerialNumberPrefix))
            {
                parsingError = new UriFormatException(NonNumericLocalPath);
                return;
            }

            if (!__IsSerialNumberValid(uri.LocalPath.Substring(1)))
            {
                parsingError = new UriFormatException(NonNumericLocalPath);
                return;
            }

            var queryDictionary = __CreateQueryDictionary();

            LoadParameters(uri, queryDictionary, out parsingError);

            if (parsingError != null)
                return;

            if (!__IsInitStringValid(queryDictionary[AtCodeParameterName]))
            {
                parsingError = new UriFormatException(InvalidInitString);
                return;
            }

            // TryParse keeps a non-numeric value from throwing here; text that fails to parse and
            // values of zero or below both give InvalidRingTime.
            if (!int.TryParse(queryDictionary[RingTimeParameterName], out int ringTime) || ringTime <= 0)
            {
                parsingError = new UriFormatException(InvalidRingTime);
                return;
            }
        }

        /// <seealso cref="object.ToString()"/>
        public override string ToString() => SerialNumber;

        #endregion

        #region Auxiliary helper methods

        private static IDictionary<string, string> __CreateQueryDictionary()
        {
			return CreateQueryDictionary(AtCodeParameterName, RingTimeParameterName);
		}

        internal static void EnsureValidInitString(string initString)
        {
            if (!__IsInitStringValid(initString))
                throw new ArgumentOutOfRangeException(nameof(initString), initString, SErrorMessageInvalidInitString2);
        }

        internal static void EnsureValidRingTime(int ringTime)
        {
			// Zero is rejected along with negatives, so 1 is the smallest accepted ring time.
			if (ringTime <= 0)
				throw new ArgumentOutOfRangeException(nameof(ringTime), ringTime, SErrorMessageInvalidRingTime2);
		}

        internal static void EnsureValidSerialNumber(string serialNumber)
        {
            if (!__IsSerialNumberValid(serialNumber))
                throw new ArgumentOutOfRangeException(nameof(serialNumber), serialNumber, SErrorMessageInvalidSerialNumber2);
        }

        /// <summary>
        /// True when the string is not blank, starts ordinally with AT or AT&amp;, and has no
        /// character below 32 or above 127. ATZ passes; lowercase atz fails on case, and AT plus a
        /// tab fails since a tab is 9.
        /// </summary>
        private static bool __IsInitStringValid(string initString)
        {
			return !string.IsNullOrWhiteSpace(initString) &&
			       (initString.StartsWith(DefaultInitAtString      , StringComparison.Ordinal) ||
			        initString.StartsWith(DefaultSafetelInitAtString, StringComparison.Ordinal)) &&
			       !initString.Where(c => c < 32 || c > 127).Any();
        }

        /// <summary>
        /// Needs at least one character, all digits 0 to 9: 00123 passes, while 12a, an empty
        /// string and spaces fail.
        /// </summary>
        private static bool __IsSerialNumberValid(string serialNumber)
        {
            return !string.IsNullOrWhiteSpace(serialNumber) && !serialNumber.Where(c => c < '0' || c > '9').Any();
        }

        #endregion
	}
}

namespace RalroLin.Connection.Data
{
    using System;
    using System.Collections.Generic;
    using RalroLin.Connection.Parser;

    /// <summary>
    /// A class representing the data used to establish a client modem-connection.
    /// </summary>
    public sealed class ModemClientConnectionData : ClientConnectionData
    {
        /// <summary>
        /// Holds the value of the <see cref="Mode"/> property.
        /// </summary>
        ModemClientMode mode;

        /// <summary>
        /// Holds the value of the <see cref="NumberOfCalls"/> property.
        /// </summary>
        int numberOfCalls;

        /// <summary>
        /// Holds the value of the <see cref="OHCallback"/> property.
        /// </summary>
        bool ohCallback;

        /// <summary>
        /// Holds the value of the <see cref="NetworkId"/> property.
        /// </summary>
        readonly string networkId;

        /// <summary>
        /// Holds the value of the <see cref="PhoneNumber"/> property.
        /// </summary>
        string phoneNumber;

        /// <summary>
        /// Holds the value of the <see cref="RingingTime"/> property.
        /// </summary>
        int ringingTime;

        /// <summary>
        /// Holds the value of the <see cref="AnswerMachineDefeat"/> property.
        /// </summary>
        bool answerMachineDefeat;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModemClientConnectionData"/> class.
        /// </summary>
        /// <param name="mode">The mode of the modem connection to establish.</param>
        /// <param name="networkId">The network id of the remote callback server (OH modems only).</param>
        /// <param name="phoneNumber">The phone number of the calling local modem, or remote callback server.</param>
        /// <param name="ringingTime">The ringing time before the remote server hangs up (callback only),
        /// or 0 for the default value according to the port type.</param>
        /// <param name="numberOfCalls">The number of calls before giving up (dial-in only).</param>
        /// <param name="answerMachineDefeat">A value indicating whether to enable answer machine defeat or not.</param>
        public ModemClientConnectionData(ModemClientMode mode, string networkId, string phoneNumber, int ringingTime,
            int numberOfCalls, bool answerMachineDefeat)
        {
            // Every value is checked before any field is set. The URI constructor repeats the same
            // four checks, so both ways of building the object enforce the same rules.
            CheckMode(mode);
            CheckPhoneNumber(phoneNumber);
            CheckRingingTime(ringingTime);
            CheckNumberOfCalls(numberOfCalls);

            this.mode = mode;
            this.networkId = networkId;
            this.phoneNumber = phoneNumber;
            this.ringingTime = ringingTime;
            this.numberOfCalls = numberOfCalls;
            this.AnswerMachineDefeat = answerMachineDefeat;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModemClientConnectionData"/> class from the specified URI.
        /// </summary>
        /// <param name="uri">The URI from which to create the data.</param>
        /// <exception cref="ArgumentNullException"><paramref name="uri"/> is <see langword="null"/>.</exception>.
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="uri"/>'s scheme is invalid.</exception>.
        /// <exception cref="FormatException"><paramref name="uri"/> does not contain valid modem parameters.</exception>.
        public ModemClientConnectionData(Uri uri)
        {
            IDictionary<string, string> queryDictionary = CreateQueryDictionary();

            UriFormatException parsingError;
            LoadParameters(uri, queryDictionary, out parsingError);

            // Parsed parameters.
            ModemClientMode mode;
            // Only the two schemes that the Uri getter writes map to a mode. Any other scheme
            // throws ArgumentOutOfRangeException before a parameter is parsed.
            switch (uri.Scheme)
            {
                case "modem.d":
                    mode = ModemClientMode.Dial;
                    break;

                case "modem.c":
                    mode = ModemClientMode.Callback;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("uri");
            }

            // This drops the single leading path character. The Uri getter prepends DefaultPath,
            // so a phone number round-trips only while that prefix is one character long, e.g.
            // "/0123" gives "0123". LocalPath is unescaped, so spaces in a number come back as
            // spaces.
            string phoneNumber = uri.LocalPath.Substring(1);

            string ringingTimeString = queryDictionary[ModemUriParser.RingingTimeParameterName];
            // A missing ringing time means 0, the port-type default. The Uri getter stores 0 as
            // null, so the value round-trips.
            int ringingTime = ringingTimeString != null ? int.Parse(ringingTimeString) : 0;

            // Number of calls has no default. A missing or non-numeric value makes int.Parse
            // throw, and CheckNumberOfCalls then rejects 0 or less.
            int numberOfCalls = int.Parse(queryDictionary[ModemUriParser.NumberOfCallsParameterName]);

            // A missing flag reads as "0", which means disabled. Any integer above zero enables
            // it, and non-numeric text throws FormatException.
            bool answerMachineDefeat = int.Parse(
                queryDictionary[ModemUriParser.AnswerMachineDefeatParameterName] ?? "0") > 0;

            // Validate parameters.
            CheckMode(mode);
            CheckPhoneNumber(phoneNumber);
            CheckRingingTime(ringingTime);
            CheckNumberOfCalls(numberOfCalls);

            // Set properties.
            this.mode = mode;
            // The network id is stored unchecked and may be null or empty.
            this.networkId = queryDictionary[ModemUriParser.NetworkIdParameterName];
            this.phoneNumber = phoneNumber;
            this.ringingTime = ringingTime;
            this.numberOfCalls = numberOfCalls;
            this.AnswerMachineDefeat = answerMachineDefeat;
        }

        /// <summary>
        /// Gets the mode of the modem connection to establish.
        /// </summary>
        /// <value>
        /// An enumerated value indicating how the modem connection is to be established.
        /// </value>
        public ModemClientMode Mode
        {
            get
            {
                return this.mode;
            }

            private set
            {
                CheckMode(value);
                this.mode = value;
            }
        }

        /// <summary>
        /// Gets the network id of the remote callback server.
        /// </summary>
        /// <value>
        /// This property is only applicable for OH modems.
        /// </value>
        public string NetworkId
        {
            get
            {
                // Empty and null are both reported as null, so callers need only a null test.
                if (String.IsNullOrEmpty(this.networkId))
                {
                    return null;
                }

                return this.networkId;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not to enable answer machine defeat.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if answer machine defeat is to be enabled; otherwise, <see langword="false"/>.
        /// The default value is <see langword="false"/>.
        /// </value>
        public bool AnswerMachineDefeat
        {
            get
            {
                return this.answerMachineDefeat;
            }

            set
            {
                this.answerMachineDefeat = value;
            }
        }

        /// <summary>
        /// Gets the number of calls before giving up (dial-in only).
        /// </summary>
        /// <value>
        /// The number of time to try to reach the remote modem, or the callback server.
        /// </value>
        public int NumberOfCalls
        {
            get
            {
                return this.numberOfCalls;
            }

            private set
            {
                CheckNumberOfCalls(value);
                this.numberOfCalls = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a connection is to be established with an O/H modem.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the connection is to use the O/H protocol; otherwise, <see langword="false"/>.
        /// The default value is <see langword="false"/>.
        /// </value>
        public override bool OHCallback
        {
            get
            {
                return this.ohCallback;
            }

            set
            {
                this.ohCallback = value;
            }
        }

        /// <summary>
        /// Gets the phone number of the calling local modem to establish, or remote callback server to contact.
        /// </summary>
        /// <value>
        /// A phone number (graphic symbols and comma only).
        /// </value>
        public string PhoneNumber
        {
            get
            {
                return this.phoneNumber;
            }

            private set
            {
                CheckPhoneNumber(value);
                this.phoneNumber = value;
            }
        }

        /// <summary>
        /// Gets the ringing time before the remote server hangs up.
        /// </summary>
        /// <value>
        /// The ringing time, in seconds (callback only).
        /// The default value is 0, which means the default value for the port type will be used.
        /// </value>
        public int RingingTime
        {
            get
            {
                return this.ringingTime;
            }

            private set
            {
                CheckRingingTime(value);
                this.ringingTime = value;
            }
        }

        /// <summary>
        /// Gets a value representing the type of connection.
        /// </summary>
        /// <value>"Modem"</value>
        public override string TypeDescription
        {
            get
            {
                return Messages.GetMessage02();
            }
        }

        /// <summary>
        /// Gets the URI of the current connection data.
        /// </summary>
        /// <value>
        /// A <see cref="Uri"/> for this <see cref="ModemClientConnectionData"/> instance.
        /// </value>
        public override Uri Uri
        {
            get
            {
                IDictionary<string, string> queryDictionary = CreateQueryDictionary();
                // A ringing time of 0 is stored as null, which the URI constructor reads back as
                // 0.
                queryDictionary[ModemUriParser.RingingTimeParameterName] = this.RingingTime != 0
                    ? this.RingingTime.ToString() : null;
                queryDictionary[ModemUriParser.NumberOfCallsParameterName] = this.NumberOfCalls.ToString();
                // The URI constructor reads this value with int.Parse and treats anything above
                // zero as enabled. AnswerMachineDefeatEnabled must therefore be integer text above
                // zero, and AnswerMachineDefeatDisabled must be zero or less.
                queryDictionary[ModemUriParser.AnswerMachineDefeatParameterName] = this.AnswerMachineDefeat
                    ? ModemUriParser.AnswerMachineDefeatEnabled : ModemUriParser.AnswerMachineDefeatDisabled;
                // The raw field is written, not NetworkId, so an empty id reaches BuildQueryString
                // as an empty string rather than as null.
                queryDictionary[ModemUriParser.NetworkIdParameterName] = this.networkId;

                string scheme;
                switch (this.mode)
                {
                    case ModemClientMode.Dial:
                        scheme = "modem.d";
                        break;
                    case ModemClientMode.Callback:
                        scheme = "modem.c";
                        break;
                    default:
                        scheme = null;
                        break;
                }

                // OHCallback is not encoded, so data rebuilt from this URI has it false.
                UriBuilder uriBuilder = new UriBuilder(scheme, String.Empty, -1)
                {
                    Path = ModemUriParser.DefaultPath + this.phoneNumber,
                    Query = BuildQueryString(queryDictionary),
                };

                return uriBuilder.Uri;
            }
        }

        /// <summary>
        /// Indicates whether the specified URI is supported by <see cref="ModemClientConnectionData"/>.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="uri"/> is a supported URI; otherwise, <see langword="false"/>.
        /// </returns>
        public static bool IsSupported(Uri uri)
        {
            return IsSupported<ModemUriParser>(uri);
        }

        /// <summary>
        /// Registers the URI scheme for this data type.
        /// </summary>
        public static void Register()
        {
            Register(new ModemUriParser(), "modem.d");
            Register(new ModemUriParser(), "modem.c");
        }

        /// <summary>
        /// Validate a URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="parsingError">
        /// An exception describing the error in <paramref name="uri"/>; or <see langword="null"/> if no error occurred.
        /// </param>
        /// <remarks>
        /// This method finds any syntax errors in the URI. It does not perform any runtime checks.
        /// </remarks>
        public static void Validate(Uri uri, out UriFormatException parsingError)
        {
            // This checks syntax only. Ringing time and number of calls must parse as integers,
            // but their ranges (0 to 255, above 0) and the phone number are enforced only by the
            // constructor.
            if (!uri.LocalPath.StartsWith(ModemUriParser.DefaultPath))
            {
                parsingError = new UriFormatException(RS.UriParsingInvalidPath);
                return;
            }

            IDictionary<string, string> queryDictionary = CreateQueryDictionary();
            LoadParameters(uri, queryDictionary, out parsingError);

            if (parsingError != null)
            {
                return;
            }

            // A missing ringing time is accepted; text that is present must be an integer.
            int ringingTime = 0;
            if (queryDictionary[ModemUriParser.RingingTimeParameterName] != null
                && !Int32.TryParse(queryDictionary[ModemUriParser.RingingTimeParameterName], out ringingTime))
            {
                parsingError = new UriFormatException(RS.UriParsingInvalidRingingTime);
                return;
            }

            int numberOfCallsTime = 0;
            // Number of calls is required, and TryParse also returns false for a missing (null)
            // value.
            if (!Int32.TryParse(queryDictionary[ModemUriParser.NumberOfCallsParameterName], out numberOfCallsTime))
            {
                parsingError = new UriFormatException(RS.UriParsingInvalidNumberOfCalls);
                return;
            }
        }

        /// <summary>
        /// Returns the localized description for this port type.
        /// </summary>
        /// <param name="defaultParameters">The default communication parameters.</param>
        /// <returns>
        /// The customized description.
        /// </returns>
        /// <remarks>
        /// If <see langword="null" /> is returned, <see cref="TypeDescription"/> is used.
        /// </remarks>
        public override string GetCustomizedTypeDescription(RalroLin.Api.DefaultParameters defaultParameters)
        {
            return null;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Only the phone number is shown; mode and the other settings are left out.
            return this.phoneNumber;
        }

        /// <summary>
        /// Checks the mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        private static void CheckMode(ModemClientMode mode)
        {
            // Enum.IsDefined alone would let None through, so None is excluded explicitly.
            // Integers cast to the enum that name no member fail IsDefined.
            if (!Enum.IsDefined(typeof(ModemClientMode), mode) || mode == ModemClientMode.None)
            {
                throw new ArgumentOutOfRangeException("mode", mode, RS.ModemModeInvalid);
            }
        }

        /// <summary>
        /// Checks the number of calls.
        /// </summary>
        /// <param name="numberOfCalls">The number of calls.</param>
        private static void CheckNumberOfCalls(int numberOfCalls)
        {
            // Zero and negative counts are rejected; there is no upper limit.
            if (numberOfCalls <= 0)
            {
                throw new ArgumentOutOfRangeException("numberOfCalls", numberOfCalls, RS.ModemNumberOfCallsInvalid);
            }
        }

        /// <summary>
        /// Checks the phone number.
        /// </summary>
        /// <param name="phoneNumber">The phone number.</param>
        private static void CheckPhoneNumber(string phoneNumber)
        {
            if (phoneNumber == null)
            {
                throw new ArgumentNullException("phoneNumber");
            }

            // The 40-character limit also counts spaces.
            if (phoneNumber.Length > 40)
            {
                throw new FormatException(RS.StringIsTooLong);
            }

            // faultDigitRest stays true only until the first counted character, so P or T is
            // allowed once, as the very first non-space character. faultDigit means the last
            // counted character was a dial symbol. faultNumber means a W or @ still waits for a
            // following symbol. wMissing means no dial symbol has been seen yet.
            bool faultDigitRest = true;
            bool faultDigit = false;
            bool faultNumber = false;
            bool wMissing = true;
            bool isFirst = true;

            foreach (char c in phoneNumber)
            {
                switch (c)
                {
                    // Spaces are skipped everywhere and change no state.
                    case ' ':
                        continue;

                    // After a leading P only the digits 0 to 9 may follow; #, *, +, A, B, C and D
                    // then raise ErrorPlus.
                    case 'P':
                        isFirst = false;
                        break;

                    case 'T':
                        break;

                    // W and @ must directly follow a dial symbol, so "W12" and "12WW3" both fail.
                    case '@':
                    case 'W':
                        if (!faultDigit)
                        {
                            throw new FormatException(RS.ModemPhoneNumberParameterErrorW);
                        }

                        faultNumber = true;
                        faultDigit = false;
                        continue;

                    // A comma clears all pending state, so it may appear anywhere, even first. It
                    // also satisfies a pending W, so "1W," passes.
                    case ',':
                        faultDigitRest = false;
                        faultNumber = false;
                        faultDigit = false;
                        continue;

                    case '#':
                    case '*':
                    case '+':
                    case 'A':
                    case 'B':
                    case 'C':
                    case 'D':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':

                        if (!isFirst && !Char.IsDigit(c))
                        {
                            throw new FormatException(RS.ModemPhoneNumberParameterErrorPlus);
                        }

                        faultDigitRest = false;
                        faultNumber = false;
                        faultDigit = true;
                        wMissing = false;
                        continue;

                    default:
                        throw new FormatException(RS.ModemPhoneNumberParameterError);
                }

                // Only P and T reach this point. Either one fails unless nothing but spaces came
                // before it.
                if (!faultDigitRest)
                {
                    throw new FormatException(RS.ModemPhoneNumberParameterErrorP);
                }

                faultDigitRest = false;
            }

            // The number must hold at least one dial symbol and must not end on a pending W or @.
            // An empty string fails here. For example, "T 0,123W456" passes, while "12W" and ""
            // fail.
            if (faultNumber || wMissing)
            {
                throw new FormatException(RS.ModemPhoneNumberParameterErrorW);
            }
        }

        /// <summary>
        /// Checks the ringing time.
        /// </summary>
        /// <param name="ringingTime">The ringing time.</param>
        private static void CheckRingingTime(int ringingTime)
        {
            // The range is 0 to 255 inclusive; 0 selects the port-type default.
            if (ringingTime < 0 || ringingTime > 255)
            {
                throw new ArgumentOutOfRangeException("ringingTime", ringingTime, RS.ModemRingingTimeInvalid);
            }
        }

        /// <summary>
        /// Creates a dictionary that can be used
        /// to retrieve the values of known parameters in a connection-string.
        /// </summary>
        /// <returns>The dictionary.</returns>
        private static IDictionary<string, string> CreateQueryDictionary()
        {
            return CreateQueryDictionary(new[]
            {
                ModemUriParser.RingingTimeParameterName,
                ModemUriParser.NumberOfCallsParameterName,
                ModemUriParser.AnswerMachineDefeatParameterName,
                ModemUriParser.NetworkIdParameterName,                
            });
        }
    }
}

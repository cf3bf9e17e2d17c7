namespace RalroLin.Connection.Data
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using RalroLin.Connection.Parser;

    /// <summary>
    /// A class representing the data used to establish a client Safetel-connection.
    /// </summary>
    public sealed class SafetelClientConnectionData : ClientConnectionData
    {
        /// <summary>
        /// Holds the value of the <see cref="PhoneNumber"/> property.
        /// </summary>
        string phoneNumber;

        /// <summary>
        /// Holds the value of the <see cref="RemoteEquipmentPresetType"/> property.
        /// </summary>
        string remoteEquipmentPresetType;

        /// <summary>
        /// Holds the value of the <see cref="OHCallback"/> property.
        /// </summary>
        bool ohCallback;

        /// <summary>
        /// Initializes a new instance of the <see cref="SafetelClientConnectionData"/> class.
        /// </summary>
        /// <param name="phoneNumber">The phone number of the remote RTU/loop-around.</param>
        /// <param name="remoteEquipmentPresetType">The preset type of the remote RTU/loop-around.</param>
        public SafetelClientConnectionData(string phoneNumber, string remoteEquipmentPresetType)
        {
            // Only the phone number is checked; the preset type is stored as given and may be
            // null.
            CheckPhoneNumber(phoneNumber);

            this.phoneNumber = phoneNumber;
            this.remoteEquipmentPresetType = remoteEquipmentPresetType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SafetelClientConnectionData"/> class from the specified URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <exception cref="ArgumentNullException"><paramref name="uri"/> is <see langword="null"/>.</exception>.
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="uri"/>'s scheme is not "safetel".</exception>.
        /// <exception cref="FormatException"><paramref name="uri"/> does not contain valid Safetel parameters.</exception>.
        public SafetelClientConnectionData(Uri uri)
        {
            IDictionary<string, string> queryDictionary = CreateQueryDictionary();

            UriFormatException parsingError;
            LoadParameters(uri, queryDictionary, out parsingError);
            if (parsingError != null)
            {
                throw parsingError;
            }

            // Parse URI.
            string phoneNumber = uri.LocalPath.Substring(1);
            string remoteEquipmentPresetType =
                queryDictionary[SafetelUriParser.RemoteEquipmentPresetTypeParameterName];

            // The phone number is the path after its one leading character, and it gets the same
            // checks as in the other constructor.
            CheckPhoneNumber(phoneNumber);

            this.phoneNumber = phoneNumber;
            this.remoteEquipmentPresetType = remoteEquipmentPresetType;
        }

        /// <summary>
        /// Regular expression used to validate phone-numbers.
        /// </summary>
        private static readonly Regex PhoneValidatingRegex = new Regex(
            @"^[0-9\+]{1,40}$",
            RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Indicates whether the specified URI is supported by <see cref="SafetelClientConnectionData"/>.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="uri"/> is a supported URI; otherwise, <see langword="false"/>.
        /// </returns>
        public static bool IsSupported(Uri uri)
        {
            return IsSupported<SafetelUriParser>(uri);
        }

        #region Properties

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
        /// Gets the URI of the current connection data.
        /// </summary>
        /// <value>
        /// A <see cref="Uri"/> for this <see cref="SafetelClientConnectionData"/> instance.
        /// </value>
        public override Uri Uri
        {
            get
            {
                IDictionary<string, string> queryDictionary = CreateQueryDictionary();
                queryDictionary[SafetelUriParser.RemoteEquipmentPresetTypeParameterName] =
                    this.remoteEquipmentPresetType;

                // OHCallback is not encoded, so data rebuilt from this URI has it false.
                UriBuilder uriBuilder = new UriBuilder(SafetelUriParser.Scheme, String.Empty, -1)
                {
                    Path = SafetelUriParser.DefaultPath + this.phoneNumber,
                    Query = BuildQueryString(queryDictionary),
                };

                return uriBuilder.Uri;
            }
        }

        /// <summary>
        /// Gets a value representing the type of connection.
        /// </summary>
        /// <value>"Safetel"</value>
        public override string TypeDescription
        {
            get { return Messages.GetMessage03(); }
        }

        /// <summary>
        /// Gets or sets the phone number used to contact the remote RTU/loop-around.
        /// </summary>
        /// <value>
        /// The phone number.
        /// </value>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>.
        public string PhoneNumber
        {
            get { return this.phoneNumber; }

            // The public setter enforces the same rules as the constructors.
            set
            {
                CheckPhoneNumber(value);
                this.phoneNumber = value;
            }
        }

        /// <summary>
        /// Gets the preset type used to identify the remote RTU/loop-around.
        /// </summary>
        /// <value>
        /// A string which name identifies the remote equipment type.
        /// </value>
        public string RemoteEquipmentPresetType
        {
            get { return this.remoteEquipmentPresetType; }
        }

        #endregion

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
            // Only the path prefix is checked here. A URI that passes can still fail the
            // phone-number checks in the constructor, e.g. with a space or a letter in the number.
            if (!uri.LocalPath.StartsWith(SafetelUriParser.DefaultPath))
            {
                parsingError = new UriFormatException(RS.UriParsingInvalidPath);
                return;
            }

            parsingError = null;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.phoneNumber;
        }

        /// <summary>
        /// Registers the URI scheme for this data type.
        /// </summary>
        public static void Register()
        {
            Register(new SafetelUriParser(), SafetelUriParser.Scheme);
        }

        /// <summary>
        /// Checks the phone number.
        /// </summary>
        /// <param name="phoneNumber">The phone number.</param>
        /// <exception cref="ArgumentNullException"><paramref name="phoneNumber"/> is <see langword="null"/>.</exception>.
        /// <exception cref="FormatException"><paramref name="phoneNumber"/> contains invalid characters.</exception>.
        private static void CheckPhoneNumber(string phoneNumber)
        {
            if (phoneNumber == null)
            {
                throw new ArgumentNullException("phoneNumber");
            }

            // This is checked before the pattern, which also caps the length at 40, so an
            // over-long number gets the StringIsTooLong message instead of
            // SafetelPhoneNumberInvalid.
            if (phoneNumber.Length > 40)
            {
                throw new FormatException(RS.StringIsTooLong);
            }

            // The pattern allows 1 to 40 characters, each a digit or '+', in any position. Spaces,
            // letters and an empty string fail. For example, "+4512345678" passes and "45 12"
            // fails.
            if (!PhoneValidatingRegex.IsMatch(phoneNumber))
            {
                throw new FormatException(RS.SafetelPhoneNumberInvalid);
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
                SafetelUriParser.RemoteEquipmentPresetTypeParameterName,
            });
        }
    }
}

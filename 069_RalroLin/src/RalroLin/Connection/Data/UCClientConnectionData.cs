namespace RalroLin.Connection.Data
{
    using System;
    using System.Collections.Generic;
    using RalroLin.Connection.Parser;

    /// <summary>
    /// A class representing the data used to establish a client UC-connection.
    /// </summary>
    public class UCClientConnectionData : ClientConnectionData
    {
        private string serialNumber;
        private string passCode;
        private int    resourcePort;
        private bool   ohCallback;

        /// <summary>
        /// Initializes a new instance of the <see cref="UCClientConnectionData"/> class from the specified UC parameters.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="passcode">The passcode.</param>
        /// <param name="resourcePort">The resource port.</param>
        public UCClientConnectionData( string serialNumber, string passcode, int resourcePort )
        {
            // No value is checked here or in the public setters. A null serial number or passcode
            // and any resource port, including a negative one, are stored as given.
            this.serialNumber = serialNumber;
            this.passCode = passcode;
            this.resourcePort = resourcePort;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UCClientConnectionData"/> class from the specified URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <exception cref="ArgumentNullException"><paramref name="uri"/> is <see langword="null"/>.</exception>.
        /// <exception cref="FormatException"><paramref name="uri"/> does not contain valid UC parameters.</exception>.
        public UCClientConnectionData( Uri uri )
        {
            IDictionary<string, string> queryDictionary = CreateQueryDictionary();

            UriFormatException parsingError;
            LoadParameters( uri, queryDictionary, out parsingError );
            if ( parsingError != null )
            {
                throw parsingError;
            }

            // Parse URI.
            string serialNumber = uri.LocalPath.Substring( 1 );

            // The serial number is the path after its one leading character, unescaped by
            // LocalPath.
            this.serialNumber  = serialNumber;
            this.passCode      = queryDictionary[UCUriParser.PassCodeParameterName];
            // The resource port is required, and Int32.Parse throws on a missing or non-integer
            // value. The passcode may be null.
            this.resourcePort  = Int32.Parse(queryDictionary[UCUriParser.ResourcePortParameterName]);
        }

        /// <summary>
        /// Indicates whether the specified URI is supported by <see cref="UCClientConnectionData"/>.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="uri"/> is a supported URI; otherwise, <see langword="false"/>.
        /// </returns>
        public static bool IsSupported( Uri uri )
        {
            return IsSupported<UCUriParser>( uri );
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
        /// A <see cref="Uri"/> for this <see cref="UCClientConnectionData"/> instance.
        /// </value>
        public override Uri Uri
        {
            get
            {
                // Both query values are written on every call, so a URI from this getter always
                // carries the resource port that the constructor requires.
                IDictionary<string, string> queryDictionary = CreateQueryDictionary();
                queryDictionary[UCUriParser.PassCodeParameterName] = this.passCode;
                queryDictionary[UCUriParser.ResourcePortParameterName] = this.resourcePort.ToString();

                // OHCallback is not encoded, so data rebuilt from this URI has it false.
                UriBuilder uriBuilder = new UriBuilder( UCUriParser.Scheme, String.Empty, -1 )
                {
                    Path = UCUriParser.DefaultPath + this.serialNumber,
                    Query = BuildQueryString( queryDictionary ),
                };

                return uriBuilder.Uri;
            }
        }

        /// <summary>
        /// Gets a value representing the type of connection.
        /// </summary>
        /// <value>"UC"</value>
        public override string TypeDescription
        {
            get { return Messages.GetMessage06(); }
        }

        /// <summary>
        /// Gets and sets the serial number of the remote UC-resource station.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public string SerialNumber
        {
            get { return this.serialNumber; }
            set
            {
                this.serialNumber = value;
            }
        }

        /// <summary>
        /// Gets and sets the passcode of the remote UC-resource station.
        /// </summary>
        /// <value>
        /// The pass code.
        /// </value>
        public string PassCode
        {
            get { return this.passCode; }
            set
            {
                this.passCode = value;
            }
        }

        /// <summary>
        /// Gets and sets the resource port of the remote UC-resource station.
        /// </summary>
        /// <value>
        /// The resource port.
        /// </value>
        public int ResourcePort
        {
            get { return this.resourcePort; }
            set
            {
                this.resourcePort = value;
            }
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
        public static void Validate( Uri uri, out UriFormatException parsingError )
        {
            // Only the path prefix is checked. A URI that passes can still fail in the
            // constructor, e.g. on a missing or non-numeric resource port.
            if (!uri.LocalPath.StartsWith(UCUriParser.DefaultPath))
            {
                parsingError = new UriFormatException( RS.UriParsingInvalidPath );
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
            // Only the serial number is shown; passcode and resource port are left out.
            return this.serialNumber;
        }

        /// <summary>
        /// Registers the URI scheme for this data type.
        /// </summary>
        public static void Register()
        {
            Register( new UCUriParser(), UCUriParser.Scheme );
        }

        /// <summary>
        /// Creates a dictionary that can be used
        /// to retrieve the values of known parameters in a connection-string.
        /// </summary>
        /// <returns>The dictionary.</returns>
        private static IDictionary<string, string> CreateQueryDictionary()
        {
            return CreateQueryDictionary( new[]
            {
                UCUriParser.PassCodeParameterName,
                UCUriParser.ResourcePortParameterName,
            } );
        }
    }
}

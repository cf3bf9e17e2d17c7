namespace RalroLin.Connection.Data
{
    using System;
    using RalroLin.Connection.Parser;

    /// <summary>
    /// A class representing the data used to establish a client TCP/IP-connection.
    /// </summary>
    public sealed class TcpIpClientConnectionData : IpClientConnectionData
    {
        /// <summary>
        /// Holds the value of the <see cref="Address"/> property.
        /// </summary>
        string address;

        /// <summary>
        /// Holds the value of the <see cref="OHCallback"/> property.
        /// </summary>
        bool ohCallback;

        /// <summary>
        /// Holds the value of the <see cref="Port"/> property.
        /// </summary>
        int port;

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpIpClientConnectionData"/> class.
        /// </summary>
        /// <param name="address">The remote IP address or hostname.</param>
        /// <param name="port">The port (0-65535).</param>
        /// <exception cref="ArgumentNullException"><paramref name="address"/> is <see langword="null"/>.</exception>.
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="port"/> is out of range, or <paramref name="address"/>
        /// contains invalid characters.
        /// </exception>.
        public TcpIpClientConnectionData(string address, int port)
        {
            // The port is checked before the address, so when both are invalid the port error is
            // the one raised.
            CheckPort(port);

            // An address that CheckAddress classes as IPv6 goes through AdjustIPv6 before it is
            // stored; every other kind is stored as given. The URI constructor passes uri.Host,
            // which for an IPv6 literal includes the brackets.
            this.address = CheckAddress(address) == System.UriHostNameType.IPv6
                ? AdjustIPv6(address)
                : address;
            this.port = port;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpIpClientConnectionData"/> class from the specified URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <exception cref="NullReferenceException"><paramref name="uri"/> is <see langword="null"/>.</exception>.
        /// <exception cref="FormatException"><paramref name="uri"/> does not contain valid TCP/IP parameters.</exception>.
        public TcpIpClientConnectionData(Uri uri)
            : this(uri.Host, uri.Port)
        {
        }

        /// <summary>
        /// Gets the remote IP address or hostname.
        /// </summary>
        /// <value>
        /// The remote IP address or hostname to connect to.
        /// </value>
        public string Address
        {
            get { return this.address; }

            private set
            {
                // IPv6 handling here matches the constructor.
                this.address = CheckAddress(value) == System.UriHostNameType.IPv6
                    ? AdjustIPv6(value)
                    : value;
            }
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
        /// Gets the remote port.
        /// </summary>
        /// <value>
        /// The remote port to connect to.
        /// </value>
        public int Port
        {
            get { return this.port; }

            private set
            {
                CheckPort(value);
                this.port = value;
            }
        }

        /// <summary>
        /// Gets a value representing the type of connection.
        /// </summary>
        /// <value>"TCP/IP"</value>
        public override string TypeDescription
        {
            get { return Messages.GetMessage05(); }
        }

        /// <summary>
        /// Gets the URI of the current connection data.
        /// </summary>
        /// <value>
        /// A <see cref="Uri"/> for this <see cref="TcpIpClientConnectionData"/> instance.
        /// </value>
        /// <remarks>
        /// Callback is ignored and not part of the returned URI.
        /// </remarks>
        public override Uri Uri
        {
            get
            {
                return new UriBuilder(TcpIpUriParser.Scheme, this.address, this.port).Uri;
            }
        }

        #endregion

        /// <summary>
        /// Indicates whether the specified URI is supported by <see cref="TcpIpClientConnectionData"/>.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="uri"/> is a supported URI; otherwise, <see langword="false"/>.
        /// </returns>
        public static bool IsSupported(Uri uri)
        {
            return IsSupported<TcpIpUriParser>(uri);
        }

        /// <summary>
        /// Registers the URI scheme for this data type.
        /// </summary>
        public static void Register()
        {
            Register(new TcpIpUriParser(), TcpIpUriParser.Scheme);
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
            // Port is -1 when the URI carries no explicit port and the scheme has no default; such
            // a URI is rejected.
            if (uri.Port == -1)
            {
                parsingError = new UriFormatException(RS.UriParsingInvalidPortComponent);
                return;
            }

            // Path and query must equal DefaultPath exactly, by ordinal comparison, so any extra
            // path segment or query string is refused. Only host and port carry data.
            if (!StringComparer.Ordinal.Equals(TcpIpUriParser.DefaultPath, uri.PathAndQuery))
            {
                parsingError = new UriFormatException(RS.UriParsingInvalidTcpPathOrQuery);
                return;
            }

            parsingError = null;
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
            // A configured ClientTcpName replaces the type description, and null falls back to
            // TypeDescription. defaultParameters itself must not be null.
            return defaultParameters.ClientTcpName ?? TypeDescription;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.Uri.Authority;
        }
    }
}

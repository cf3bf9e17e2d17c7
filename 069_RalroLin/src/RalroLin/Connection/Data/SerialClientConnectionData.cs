namespace RalroLin.Connection.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Linq;
    using RalroLin.Connection.Parser;

    /// <summary>
    /// A class representing the data used to establish a client serial-port-connection.
    /// </summary>
    public sealed class SerialClientConnectionData : ClientConnectionData
    {
        /// <summary>
        /// Holds the value of the <see cref="BaudRate"/> property.
        /// </summary>
        int baudRate;

        /// <summary>
        /// Holds the value of the <see cref="DataBits"/> property.
        /// </summary>
        int dataBits;

        /// <summary>
        /// Holds the value of the <see cref="OHCallback"/> property.
        /// </summary>
        bool ohCallback;

        /// <summary>
        /// Holds the value of the <see cref="Parity"/> property.
        /// </summary>
        Parity parity;

        /// <summary>
        /// Holds the value of the <see cref="Port"/> property.
        /// </summary>
        string port;

        /// <summary>
        /// Holds the value of the <see cref="StopBits"/> property.
        /// </summary>
        StopBits stopBits;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialClientConnectionData"/> class.
        /// </summary>
        /// <param name="port">The serial port.</param>
        /// <param name="baudRate">The communication baud rate.</param>
        /// <param name="dataBits">The number of data bits.</param>
        /// <param name="parity">The parity-setting to use.</param>
        /// <param name="stopBits">The stop-bits setting to use.</param>
        public SerialClientConnectionData(string port, int baudRate, int dataBits, Parity parity, StopBits stopBits)
        {
            // All five values are checked before any field is set.
            CheckPort(port);
            CheckBaudRate(baudRate);
            CheckDataBitsSetting(dataBits);
            CheckParity(parity);
            CheckStopBits(stopBits);

            this.port = port;
            this.baudRate = baudRate;
            this.dataBits = dataBits;
            this.parity = parity;
            this.stopBits = stopBits;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialClientConnectionData"/> class from the specified URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <exception cref="ArgumentNullException"><paramref name="uri"/> is <see langword="null"/>.</exception>.
        /// <exception cref="FormatException"><paramref name="uri"/> does not contain valid serial parameters.</exception>.
        public SerialClientConnectionData(Uri uri)
        {
            IDictionary<string, string> queryDictionary = CreateQueryDictionary();

            UriFormatException parsingError;
            LoadParameters(uri, queryDictionary, out parsingError);

            // Parse.
            string port = uri.LocalPath.Substring(1);
            // Every parameter is required. int.Parse and Enum.Parse throw on a missing or
            // malformed value, and Enum.Parse is case-sensitive here.
            int baudRate = int.Parse(queryDictionary[SerialUriParser.BaudRateParameterName]);
            int dataBits = int.Parse(queryDictionary[SerialUriParser.DataBitsParameterName]);
            // Parity and stop bits travel as member names such as "None" or "One", the form that
            // ToString writes in the Uri getter.
            Parity parity = (Parity)Enum.Parse(typeof(Parity), queryDictionary[SerialUriParser.ParityParameterName]);
            StopBits stopBits = (StopBits)Enum.Parse(
                typeof(StopBits),
                queryDictionary[SerialUriParser.StopBitsParameterName]);

            // Check.
            CheckPort(port);
            // The port is the path after its one leading character; an empty name passes
            // CheckPort.
            CheckBaudRate(baudRate);
            CheckDataBitsSetting(dataBits);
            CheckParity(parity);
            CheckStopBits(stopBits);

            // Set.
            this.port = port;
            this.baudRate = baudRate;
            this.dataBits = dataBits;
            this.parity = parity;
            this.stopBits = stopBits;
        }

        /// <summary>
        /// Gets the communication baud-rate.
        /// </summary>
        /// <value>
        /// The baud-rate to use when establishing the serial connection.
        /// </value>
        public int BaudRate
        {
            get { return this.baudRate; }

            private set
            {
                CheckBaudRate(value);
                this.baudRate = value;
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
        /// Gets the parity-setting to use.
        /// </summary>
        /// <value>
        /// An <see cref="Parity"/> value.
        /// </value>
        public Parity Parity
        {
            get { return this.parity; }

            private set
            {
                CheckParity(value);
                this.parity = value;
            }
        }

        /// <summary>
        /// Gets or sets the serial port.
        /// </summary>
        /// <value>
        /// The serial port.
        /// </value>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>.
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="value"/> contains invalid characters.</exception>.
        public string Port
        {
            get { return this.port; }

            set
            {
                CheckPort(value);
                this.port = value;
            }
        }

        /// <summary>
        /// Gets the number of stop-bits to use.
        /// </summary>
        /// <value>
        /// An <see cref="StopBits"/> value.
        /// </value>
        public StopBits StopBits
        {
            get { return this.stopBits; }

            private set
            {
                CheckStopBits(value);
                this.stopBits = value;
            }
        }

        /// <summary>
        /// Gets a value representing the type of connection.
        /// </summary>
        /// <value>"Serial"</value>
        public override string TypeDescription
        {
            get { return Messages.GetMessage04(); }
        }

        /// <summary>
        /// Gets the URI of the current connection data.
        /// </summary>
        /// <value>
        /// A <see cref="Uri"/> for this <see cref="SerialClientConnectionData"/> instance.
        /// </value>
        public override Uri Uri
        {
            get
            {
                IDictionary<string, string> queryDictionary = CreateQueryDictionary();
                // All four parameters are always written, matching the URI constructor, which
                // requires all of them.
                queryDictionary[SerialUriParser.BaudRateParameterName] = this.baudRate.ToString();
                queryDictionary[SerialUriParser.DataBitsParameterName] = this.dataBits.ToString();
                queryDictionary[SerialUriParser.ParityParameterName] = this.parity.ToString();
                queryDictionary[SerialUriParser.StopBitsParameterName] = this.stopBits.ToString();

                // OHCallback is not encoded, so data rebuilt from this URI has it false.
                UriBuilder uriBuilder = new UriBuilder(SerialUriParser.Scheme, String.Empty, -1)
                {
                    Path = SerialUriParser.DefaultPath + this.port,
                    Query = BuildQueryString(queryDictionary),
                };

                return uriBuilder.Uri;
            }
        }

        /// <summary>
        /// Gets or sets the number of data-bits to use.
        /// </summary>
        /// <value>
        /// The number of data-bits to use when establishing the serial connection.
        /// </value>
        public int DataBits
        {
            get { return this.dataBits; }

            set
            {
                CheckDataBitsSetting(value);
                this.dataBits = value;
            }
        }

        #endregion

        /// <summary>
        /// Indicates whether the specified URI is supported by <see cref="SerialClientConnectionData"/>.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="uri"/> is a supported URI; otherwise, <see langword="false"/>.
        /// </returns>
        public static bool IsSupported(Uri uri)
        {
            return IsSupported<SerialUriParser>(uri);
        }

        /// <summary>
        /// Registers the URI scheme for this data type.
        /// </summary>
        public static void Register()
        {
            Register(new SerialUriParser(), SerialUriParser.Scheme);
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
            // This checks syntax only. Baud rate and data bits must parse as integers, but their
            // ranges and the port name are enforced by the constructor.
            if (!uri.LocalPath.StartsWith(SerialUriParser.DefaultPath))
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

            int baudRate;
            if (!int.TryParse(queryDictionary[SerialUriParser.BaudRateParameterName], out baudRate))
            {
                parsingError = new UriFormatException(RS.UriParsingInvalidBaudRateParameter);
                return;
            }

            int numberOfDataBits;
            if (!int.TryParse(queryDictionary[SerialUriParser.DataBitsParameterName], out numberOfDataBits))
            {
                parsingError = new UriFormatException(RS.UriParsingInvalidNumberOfDataBitsParameter);
                return;
            }

            // Names are compared exactly and case-sensitively against the enum member names, so
            // "none" or a numeric value such as "0" is rejected here.
            if (!Enum.GetNames(typeof(Parity)).Contains(queryDictionary[SerialUriParser.ParityParameterName]))
            {
                parsingError = new UriFormatException(RS.UriParsingInvalidParityParameter);
            }

            if (!Enum.GetNames(typeof(StopBits)).Contains(queryDictionary[SerialUriParser.StopBitsParameterName]))
            {
                parsingError = new UriFormatException(RS.UriParsingInvalidStopBitsParameter);
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Only the port name is shown; the line settings are left out.
            return this.port;
        }

        /// <summary>
        /// Checks the communication baud rate.
        /// </summary>
        /// <param name="baudRate">The communication baud rate.</param>
        private static void CheckBaudRate(int baudRate)
        {
            // Any positive rate passes; no list of standard rates is enforced.
            if (baudRate <= 0)
            {
                throw new ArgumentOutOfRangeException("baudRate", baudRate, RS.SerialBaudRateInvalid);
            }
        }

        /// <summary>
        /// Checks the number of data bits.
        /// </summary>
        /// <param name="numberOfDataBits">The number of data bits.</param>
        private static void CheckDataBitsSetting(int numberOfDataBits)
        {
            // The range is 5 to 8 inclusive, the same range SerialPort.DataBits accepts.
            if (numberOfDataBits < 5 || numberOfDataBits > 8)
            {
                throw new ArgumentOutOfRangeException(
                    "numberOfDataBits", numberOfDataBits, RS.SerialNumberOfDataBitsSettingInvalid);
            }
        }

        /// <summary>
        /// Checks the parity-setting.
        /// </summary>
        /// <param name="parity">the parity-setting.</param>
        private static void CheckParity(Parity parity)
        {
            // This rejects integers cast to Parity that name no member.
            if (!Enum.IsDefined(typeof(Parity), parity))
            {
                throw new ArgumentOutOfRangeException("parity", parity, RS.SerialParitySettingInvalid);
            }
        }

        /// <summary>
        /// Checks the serial port.
        /// </summary>
        /// <param name="port">The serial port.</param>
        /// <exception cref="ArgumentNullException"><paramref name="port"/> is <see langword="null"/>.</exception>.
        private static void CheckPort(string port)
        {
            if (port == null)
            {
                throw new ArgumentNullException("port");
            }

            // A colon anywhere in the name rejects it; an empty name is accepted.
            if (port.IndexOf(':') >= 0)
            {
                throw new ArgumentOutOfRangeException("port", port, RS.SerialPortInvalid);
            }
        }

        /// <summary>
        /// Checks the stop-bits setting.
        /// </summary>
        /// <param name="stopBits">The stop-bits setting.</param>
        private static void CheckStopBits(StopBits stopBits)
        {
            // This rejects integers cast to StopBits that name no member. StopBits.None is a
            // member, so it passes.
            if (!Enum.IsDefined(typeof(StopBits), stopBits))
            {
                throw new ArgumentOutOfRangeException("stopBits", stopBits, RS.SerialStopBitsSettingInvalid);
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
                SerialUriParser.BaudRateParameterName,
                SerialUriParser.DataBitsParameterName,
                SerialUriParser.ParityParameterName,
                SerialUriParser.StopBitsParameterName,
            });
        }
    }
}

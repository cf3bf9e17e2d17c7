/*
 * Holds the settings of a UDP client connection: a host address, the port it sends to and the port
 * it listens on. It is built either from explicit values or from a URI whose query carries the
 * listen port under "rxport", and the Uri property builds such a URI back from the stored values.
 * Validate screens a URI before it is parsed, and Register installs the parser for the scheme with
 * default port -1.
 */
using System;
using System.Collections.Generic;

using RalroLin.Api;
using RalroLin.Connection.Parser;

using ZalvaRel;

namespace RalroLin.Connection.Data
{
	public sealed class UdpIpClientConnectionData : IpClientConnectionData
	{
		/// <summary>
		/// Query key for the listen port, used both when reading a URI and when building one.
		/// </summary>
		private const string RX_PORT = "rxport";

		private int mListenPort;

		public UdpIpClientConnectionData(string address, int transmitPort, int listenPort)
		{
			CheckPort(transmitPort);
			CheckPort(listenPort);
            
			// IPv6 hosts pass through AdjustIPv6, and any other host type is kept as given.
			Address = CheckAddress(address) == UriHostNameType.IPv6 ? AdjustIPv6(address) : address;
			TransmitPort = transmitPort;
			ListenPort = listenPort;
		}

		public UdpIpClientConnectionData(Uri uri)
		{
			string address = uri.Host;
			int transmitPort = uri.Port;

            IDictionary<string, string> dict = CreateQueryDictionary();
			ClientConnectionData.LoadParameters(uri, dict, out _);
			// int.Parse throws FormatException when the rxport value is not an integer, whereas
			// Validate checks the same value with TryParse.
			int listenPort = int.Parse(dict[RX_PORT]);

			CheckPort(transmitPort);
			CheckPort(listenPort);

			Address = CheckAddress(address) == UriHostNameType.IPv6 ? AdjustIPv6(address) : address;
			TransmitPort = transmitPort;
			ListenPort = listenPort;
        }

		public string Address { get; private set; }
		public int ListenPort
		{
			get { return mListenPort; }
			// The setter checks the port just as the constructors do, so a later change cannot
			// store a port they would reject.
			set
			{
				CheckPort(value);
				mListenPort = value;
			}
		}
		public override bool OHCallback { get; set; }
		public int TransmitPort { get; private set; }

		public override string TypeDescription => Messages.GetMessage08();
		public override Uri Uri
		{
			get
			{
				IDictionary<string, string> queryParameters = CreateQueryDictionary();
				queryParameters[RX_PORT] = ListenPort.ToString();

				var builder = new UriBuilder(UdpIpUriParser.UdpIpScheme, Address, TransmitPort)
				{
					Query = ClientConnectionData.BuildQueryString(queryParameters)
				};
				return builder.Uri;
			}
		}

		public static bool IsSupported(Uri uri) => ClientConnectionData.IsSupported<UdpIpUriParser>(uri);

		public static void Register()
		{
            ClientConnectionData.Register(new UdpIpUriParser(), UdpIpUriParser.UdpIpScheme, -1);
		}

		public static void Validate(Uri uri, out UriFormatException parsingError)
		{
			// The scheme is registered with default port -1, so a URI with no explicit port
			// reports -1 and is refused.
			if (uri.Port == -1)
			{
				parsingError = new UriFormatException(Errors.ErrorMessage_ParsingInvalidUdpUri);
				return;
			}

            // Only the root path "/" is accepted, so any path after the authority is an error.
            if (!StringComparer.Ordinal.Equals("/", uri.LocalPath))
			{
				parsingError = new UriFormatException(Errors.ErrorMessage_ParsingInvalidUdpUriWithPath);
				return;
            }
            IDictionary<string, string> parameters = CreateQueryDictionary();
			ClientConnectionData.LoadParameters(uri, parameters, out parsingError);

			if (parsingError != null)
				return;

			int localPortNumber;
			// This only checks that rxport parses as an integer; its range is checked by CheckPort
			// when the data is built.
			if (!int.TryParse(parameters[RX_PORT], out localPortNumber))
			{
				parsingError = new UriFormatException(Errors.ErrorMessage_ParsingInvalidUdpUriLocalPort);
				return;
			}
		}

		public override string GetCustomizedTypeDescription(DefaultParameters defaultParameters)
		{
            // A configured ClientUdpName takes precedence, and a null name falls back to the
            // standard description.
            return defaultParameters.ClientUdpName ?? TypeDescription;
		}

		public override string ToString() => Uri.Authority;

        private static IDictionary<string, string> CreateQueryDictionary()
		{
            return ClientConnectionData.CreateQueryDictionary(RX_PORT);
		}
	}
}

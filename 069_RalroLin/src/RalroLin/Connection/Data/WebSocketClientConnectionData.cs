/*
 * Holds a WebSocket client endpoint: an address, an optional port, a path with its query, and a
 * flag that picks the secure or plain scheme. The URI constructor takes Secure from the scheme and
 * keeps PathAndQuery, and Uri rebuilds a URI from these parts.
 */
using System;

using RalroLin.Connection.Parser;

namespace RalroLin.Connection.Data
{
	public sealed class WebSocketClientConnectionData : IpClientConnectionData
	{
		public WebSocketClientConnectionData(string address, int port, bool secure)
		{
			// A port of -1 means none was given, and it skips the range check.
			if (port != -1)
			{
				CheckPort(port);
			}

            Address = CheckAddress(address) == UriHostNameType.IPv6 ? AdjustIPv6(address) : address;
			Port = port;
			Secure = secure;
		}

		/// <summary>
		/// Secure comes from a case-insensitive comparison with the secure scheme before the body
		/// runs; the body then rejects any scheme that is neither of the two.
		/// </summary>
		public WebSocketClientConnectionData(Uri uri) : this(uri.Host, uri.Port, StringComparer.OrdinalIgnoreCase.Equals(uri.Scheme, WebSocketUriParser.WebSocketWithSecuritySchme))
		{
			string scheme = uri.Scheme;
            if (scheme != WebSocketUriParser.WebSocketWithSecuritySchme && scheme != WebSocketUriParser.WebSocketWithoutSecuritySchme)
			{
				throw new ArgumentException();
			}

			Path = uri.PathAndQuery;
        }

		public override bool OHCallback { get; set; }

		public override string TypeDescription => Messages.GetMessage09();
		public override Uri Uri
		{
			get
			{
				// Path holds the path and query; the query goes to the builder apart, which would
				// otherwise escape its question mark into the path.
				int query = Path?.IndexOf('?') ?? -1;
				// For example, Path "/chat?id=7" splits at index 5 into the path "/chat" and the
				// extra value "?id=7", which UriBuilder takes as the query.
				return new UriBuilder(Secure ? WebSocketUriParser.WebSocketWithSecuritySchme : WebSocketUriParser.WebSocketWithoutSecuritySchme, Address, Port, query < 0 ? Path : Path.Substring(0, query), query < 0 ? null : Path.Substring(query)).Uri;
		    }
		}

		public static bool IsSupported(Uri uri) => ClientConnectionData.IsSupported<WebSocketUriParser>(uri);

        public static void Register()
        {
            // Each scheme gets its own parser instance and default port -1, so a URI with no port
            // reports -1.
            ClientConnectionData.Register(new WebSocketUriParser(), WebSocketUriParser.WebSocketWithSecuritySchme, -1);
            ClientConnectionData.Register(new WebSocketUriParser(), WebSocketUriParser.WebSocketWithoutSecuritySchme, -1);
        }

		public static void Validate(Uri uri, out UriFormatException parsingError)
		{
            // No checks are made here, so every URI passes.
            parsingError = null;
        }

		public bool Secure { get; set; }
		public string Address { get; private set; }
		public int Port { get; private set; }
		public string Path { get; set; }

		public override string ToString() => Uri.Authority;
	}
}

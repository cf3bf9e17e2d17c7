/*
 * URI parser that declares the ws and wss scheme names and turns off user info, query and fragment
 * handling. Unlike the other parsers, its constructor is public. It creates
 * WebSocketClientConnectionData, whose Validate runs only after the base validation succeeds.
 */
using System;
using RalroLin.Connection.Data;
using SR = RalroLin.Connection.Data.WebSocketClientConnectionData;

namespace RalroLin.Connection.Parser
{
	/// <summary>
	/// Parser of URLs for the emulation on WebSocket.
	/// </summary>
	public sealed class WebSocketUriParser
		: ClientUriParser
	{
        internal const string WebSocketWithSecuritySchme = "wss";
        internal const string WebSocketWithoutSecuritySchme = "ws";

		public WebSocketUriParser()
			: base(GenericUriParserOptions.NoUserInfo           |
			       GenericUriParserOptions.NoQuery              |
				   GenericUriParserOptions.NoFragment)
		{
		}

		internal override ClientConnectionData CreateConnectionData(Uri uri)
		{
			return new WebSocketClientConnectionData(uri);
		}

		protected override void InitializeAndValidate(Uri uri, out UriFormatException parsingError)
		{
			base.InitializeAndValidate(uri, out parsingError);

            if (parsingError == null)
                SR.Validate(uri, out parsingError);
		}
	}
}

/*
 * URI parser for the tcpip scheme that, unlike the serial and modem parsers, does not allow an
 * empty authority and permits a port, rejecting only user info and fragments. Parsed URIs become
 * TcpIpClientConnectionData, whose Validate runs after the base checks pass.
 */
using System;
using RalroLin.Connection.Data;
using SR = RalroLin.Connection.Data.TcpIpClientConnectionData;

namespace RalroLin.Connection.Parser
{
    public sealed class TcpIpUriParser : ClientUriParser
    {
        internal const string Scheme = "tcpip";
        internal const string DefaultPath = "/";

        internal TcpIpUriParser()
            : base(GenericUriParserOptions.NoUserInfo |
			       GenericUriParserOptions.NoFragment) {}

        internal override ClientConnectionData CreateConnectionData(Uri uri)
        {
            return new TcpIpClientConnectionData(uri);
        }

        protected override void InitializeAndValidate(Uri uri, out UriFormatException parsingError)
        {
            base.InitializeAndValidate(uri, out parsingError);

            if (parsingError == null)
                SR.Validate(uri, out parsingError);
        }
	}
}

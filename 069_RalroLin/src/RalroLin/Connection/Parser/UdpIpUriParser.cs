/*
 * URI parser for the udpip scheme that rejects user info and fragments and, unlike the other
 * parsers here, is not sealed. Parsed URIs become UdpIpClientConnectionData, and that class's
 * Validate runs after the base checks report no error.
 */
using System;
using RalroLin.Connection.Data;
using SR = RalroLin.Connection.Data.UdpIpClientConnectionData;

namespace RalroLin.Connection.Parser
{
    public class UdpIpUriParser : ClientUriParser
    {
        internal const string UdpIpScheme = "udpip";

        internal UdpIpUriParser()
            : base(GenericUriParserOptions.NoUserInfo |
			       GenericUriParserOptions.NoFragment) {}

        internal override ClientConnectionData CreateConnectionData(Uri uri)
        {
            return new UdpIpClientConnectionData(uri);
        }

        protected override void InitializeAndValidate(Uri uri, out UriFormatException parsingError)
        {
            base.InitializeAndValidate(uri, out parsingError);

            if (parsingError == null)
                SR.Validate(uri, out parsingError);
        }
    }
}

/*
 * URI parser for the serial scheme, whose settings travel in the query under the baud rate, data
 * bits, parity and stop bits keys. It accepts an empty authority, rejects user info and ports, and
 * builds SerialClientConnectionData from a parsed URI. That class's Validate is layered on top of
 * the base checks and is skipped once the base has reported an error.
 */
using System;
using RalroLin.Connection.Data;
using SR = RalroLin.Connection.Data.SerialClientConnectionData;

namespace RalroLin.Connection.Parser
{
    public sealed class SerialUriParser : ClientUriParser
    {
        internal const string Scheme = "serial";
        internal const string DefaultPath = "/";
        internal const string BaudRateParameterName = "baudrate";
        internal const string DataBitsParameterName = "databits";
        internal const string ParityParameterName = "parity";
        internal const string StopBitsParameterName = "stopbits";

        internal SerialUriParser()
            : base(GenericUriParserOptions.AllowEmptyAuthority |
                   GenericUriParserOptions.NoUserInfo          |
			       GenericUriParserOptions.NoPort) {}

        internal override ClientConnectionData CreateConnectionData(Uri uri)
        {
            return new SerialClientConnectionData(uri);
        }

        protected override void InitializeAndValidate(Uri uri, out UriFormatException parsingError)
        {
            base.InitializeAndValidate(uri, out parsingError);

            if (parsingError == null)
                SR.Validate(uri, out parsingError);
        }
	}
}

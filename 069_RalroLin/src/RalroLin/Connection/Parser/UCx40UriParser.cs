/*
 * URI parser for the ucx40 scheme that allows host and port but not user info or fragments. It
 * creates UCx40ClientConnectionData and, once base validation passes, applies that class's checks
 * on serial number, init string and ring time.
 */
using System;
using RalroLin.Connection.Data;
using SR = RalroLin.Connection.Data.UCx40ClientConnectionData;

namespace RalroLin.Connection.Parser
{
    public sealed class UCx40UriParser : ClientUriParser
    {
        internal const string Scheme = "ucx40";

        internal UCx40UriParser()
            : base(GenericUriParserOptions.NoUserInfo |
			       GenericUriParserOptions.NoFragment) {}

        internal override ClientConnectionData CreateConnectionData(Uri uri)
        {
            return new UCx40ClientConnectionData(uri);
        }

        protected override void InitializeAndValidate(Uri uri, out UriFormatException parsingError)
        {
            base.InitializeAndValidate(uri, out parsingError);

            if (parsingError == null)
                SR.Validate(uri, out parsingError);
        }
    }
}

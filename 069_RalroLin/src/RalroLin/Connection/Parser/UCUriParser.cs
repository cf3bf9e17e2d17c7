/*
 * URI parser for the uc scheme, with passcode and resourceport as its query keys. It permits an
 * empty authority, forbids user info and ports, and creates UCClientConnectionData from a URI.
 * That class's Validate runs only after the base validation succeeds, so a base error is never
 * overwritten.
 */
using System;
using RalroLin.Connection.Data;
using SR = RalroLin.Connection.Data.UCClientConnectionData;

namespace RalroLin.Connection.Parser
{
    public sealed class UCUriParser : ClientUriParser
    {
        internal const string Scheme = "uc";
        internal const string DefaultPath = "/";
        internal const string PassCodeParameterName = "passcode";
        internal const string ResourcePortParameterName = "resourceport";

        internal UCUriParser()
            : base(GenericUriParserOptions.AllowEmptyAuthority |
                   GenericUriParserOptions.NoUserInfo          |
			       GenericUriParserOptions.NoPort) {}

        internal override ClientConnectionData CreateConnectionData(Uri uri)
        {
            return new UCClientConnectionData(uri);
        }

        protected override void InitializeAndValidate(Uri uri, out UriFormatException parsingError)
        {
            base.InitializeAndValidate(uri, out parsingError);

            if (parsingError == null)
                SR.Validate(uri, out parsingError);
        }
    }
}

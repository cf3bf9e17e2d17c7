/*
 * URI parser for the safetel scheme that allows an empty authority while rejecting user info and
 * ports, and creates SafetelClientConnectionData from a parsed URI. That class's Validate runs
 * only when the base validation found no error, so the first error found is the one reported.
 */
using System;
using RalroLin.Connection.Data;
using SR = RalroLin.Connection.Data.SafetelClientConnectionData;

namespace RalroLin.Connection.Parser
{
    public sealed class SafetelUriParser : ClientUriParser
    {
        internal const string Scheme = "safetel";
        internal const string DefaultPath = "/";
        internal const string RemoteEquipmentPresetTypeParameterName = "presettype";

        internal SafetelUriParser()
            : base(GenericUriParserOptions.AllowEmptyAuthority |
                   GenericUriParserOptions.NoUserInfo          |
			       GenericUriParserOptions.NoPort) {}

        internal override ClientConnectionData CreateConnectionData(Uri uri)
        {
            return new SafetelClientConnectionData(uri);
        }

        protected override void InitializeAndValidate(Uri uri, out UriFormatException parsingError)
        {
            base.InitializeAndValidate(uri, out parsingError);

            if (parsingError == null)
                SR.Validate(uri, out parsingError);
        }
    }
}

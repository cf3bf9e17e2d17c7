/*
 * URI parser for modem connection strings that allows an empty authority but forbids user info and
 * ports, and hands creation of connection data to ModemClientConnectionData. That class's Validate
 * runs only after the base parser's own checks succeed, so the base error is the one reported. The
 * constants name the default path and the query keys, and give 1 and 0 as the enabled and disabled
 * values for the amd key.
 */
using System;
using RalroLin.Connection.Data;
using SR = RalroLin.Connection.Data.ModemClientConnectionData;

namespace RalroLin.Connection.Parser
{
    public sealed class ModemUriParser : ClientUriParser
    {
        internal const string DefaultPath = "/";
        internal const string RingingTimeParameterName = "ringingtime";
        internal const string NumberOfCallsParameterName = "numberofcalls";
        internal const string AnswerMachineDefeatParameterName = "amd";
        internal const string AnswerMachineDefeatEnabled = "1";
        internal const string AnswerMachineDefeatDisabled = "0";
        internal const string NetworkIdParameterName = "networkid";

        internal ModemUriParser()
            : base(GenericUriParserOptions.AllowEmptyAuthority |
                   GenericUriParserOptions.NoUserInfo          |
			       GenericUriParserOptions.NoPort) {}

        internal override ClientConnectionData CreateConnectionData(Uri uri)
        {
            return new ModemClientConnectionData(uri);
        }

        protected override void InitializeAndValidate(Uri uri, out UriFormatException parsingError)
        {
            base.InitializeAndValidate(uri, out parsingError);

            if (parsingError == null)
                SR.Validate(uri, out parsingError);
        }
    }
}

/*
 * Base for client URI parsers, each of which turns a URI it accepts into connection data.
 */
using System;

using RalroLin.Connection.Data;

namespace RalroLin.Connection.Parser
{
	public abstract class ClientUriParser : GenericUriParser
	{
		internal ClientUriParser(GenericUriParserOptions options) : base(options) {}

		internal abstract ClientConnectionData CreateConnectionData(Uri uri);
	}
}

/*
 * Turns connection URIs into connection data through a static table that maps each URI scheme to
 * the parser registered for it, and helps subclasses read and write the query part of those URIs.
 * Register puts a parser into both the platform's UriParser registry and this table, and ValueOf
 * and IsSupported later look the parser up by the URI's scheme. Subclasses declare the keys they
 * accept with CreateQueryDictionary, fill them from a URI with LoadParameters, and turn them back
 * into text with BuildQueryString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using RalroLin.Connection.Parser;
using RalroLin.Api;

namespace RalroLin.Connection.Data
{
    public abstract class ClientConnectionData
    {
        /// <summary>
        /// Shared by every subclass and filled only by Register, using the default case-sensitive
        /// string comparer.
        /// </summary>
        private static readonly IDictionary<string, ClientUriParser> _parsers = new Dictionary<String, ClientUriParser>();

        protected ClientConnectionData()
        {
        }

        public abstract bool OHCallback { get; set; }

        public abstract Uri Uri { get; }

        public abstract string TypeDescription { get; }

        public static bool IsSupported<T>(Uri uri)
        {
            // An unregistered scheme gives false rather than an exception, while ValueOf throws
            // for the same case.
            if (_parsers.TryGetValue(uri.Scheme, out var parser))
                return typeof(T).IsInstanceOfType(parser);

            return false;
        }

        public static ClientConnectionData ValueOf(Uri connectionString)
        {
            if (!_parsers.TryGetValue(connectionString.Scheme, out var parser))
                throw new ArgumentException(Constants.UnknownProtocolMessage);

            return parser.CreateConnectionData(connectionString);
        }
        public virtual string GetCustomizedTypeDescription(DefaultParameters defaultParameters)
        {
            return TypeDescription;
        }

        protected internal static string BuildQueryString(IDictionary<string, string> parameters)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var kvp in parameters)
            {
                // Keys whose value is still null are left out, so {host=a, port=null, user=b}
                // gives "host=a;user=b".
                if (kvp.Value != null)
                {
                    if (sb.Length > 0)
                        sb.Append(';');
                    sb.Append(kvp.Key);
                    sb.Append('=');
                    sb.Append(kvp.Value);
                }
            }

            return sb.ToString();
        }

        protected internal static IDictionary<string, string> CreateQueryDictionary(params string[] keys)
        {
            // Keys match case-insensitively, so a query key "Host" fills the expected key "host".
            var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var key in keys)
            {
                // Each key starts as null, which BuildQueryString treats as unset, and a repeated
                // key makes Add throw.
                dict.Add(key, default);
            }

            return dict;
        }

        protected internal static void LoadParameters(Uri uri, IDictionary<string, string> expectedParameters, out UriFormatException uriFormatException)
        {
            // Pairs may be separated by '&' or ';', and empty pieces such as those from "a=1;;b=2"
            // are dropped.
            string[] parameters = uri.GetComponents(UriComponents.Query, UriFormat.SafeUnescaped).Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var parameter in parameters)
            {
                var kvp = parameter.Split('=');

                // A piece with no '=' or with more than one '=' ends parsing, and values stored
                // before it stay in the dictionary.
                if (kvp.Length != 2)
                {
                    uriFormatException = new UriFormatException(Constants.MalformedConnectionString + parameter);
                    return;
                }

                if (!expectedParameters.ContainsKey(kvp[0]))
                {
                    uriFormatException = new UriFormatException(Constants.UnknownParameter + kvp[0]);
                    return;
                }

                // If a key appears twice, the later value replaces the earlier one.
                expectedParameters[kvp[0]] = kvp[1];
            }

            // A null exception means success, since errors are handed back to the caller rather
            // than thrown here.
            uriFormatException = null;
        }

        protected internal static void Register(ClientUriParser parser, string scheme, int defaultPort = -1)
        {
            // If UriParser already knows the scheme, nothing is added to either registry, so
            // ValueOf will throw for that scheme.
            if (!UriParser.IsKnownScheme(scheme))
            {
                UriParser.Register(parser, scheme, defaultPort);

                if (!_parsers.ContainsKey(scheme))
                    _parsers.Add(scheme, parser);
            }
        }
    }
}

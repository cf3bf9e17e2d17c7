/*
 * An XML resolver that serves URIs on BaseUri's scheme and host from LoaderStream and hands every
 * other URI to XmlUrlResolver. The path becomes a dotted name with no leading dot, so
 * BaseUri/Schemas/a.xsd gives Schemas.a.xsd.
 */
using System;
using System.IO;
using System.Xml;
using ZENBEZA.Config;

namespace ZENBEZA.Utilities
{
    public class EmbeddedResolver : XmlUrlResolver
    {
        public static readonly Uri BaseUri = new Uri("http://dummy.com");

        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            var comparer = StringComparer.Ordinal;
            if (comparer.Equals(absoluteUri.Scheme, BaseUri.Scheme) &&
              comparer.Equals(absoluteUri.Host, BaseUri.Host))
            {
                string path = absoluteUri.AbsolutePath.Replace('\\', '/');
                path = path.StartsWith("/") ? path.Substring(1) : path;
                path = path.Replace('/', '.');
                return new LoaderStream(path);
            }
            return base.GetEntity(absoluteUri, role, ofObjectToReturn);
        }

        /// <summary>
        /// Resolves through a new resolver. The string must be an absolute URI, or the Uri
        /// constructor throws.
        /// </summary>
        public System.IO.Stream GetEntity(string uri)
        {
            return (System.IO.Stream)new EmbeddedResolver().GetEntity(new Uri(uri), null, typeof(Stream));
        }
    }
}

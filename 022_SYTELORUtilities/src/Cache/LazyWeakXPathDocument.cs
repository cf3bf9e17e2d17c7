namespace SYTELOR.Utilities.Cache
{
    using System.IO;
    using System.Xml.XPath;

    /// <summary>
    /// An XML document embedded in this assembly, loaded on first use and held weakly.
    /// </summary>
    public sealed class LazyWeakXPathDocument : LazyWeakReference<XPathDocument>
    {
        private readonly string resourceName;

        public LazyWeakXPathDocument(string resourceName)
        {
            this.resourceName = resourceName;
        }

        /// <summary>
        /// Opens the embedded document; the caller disposes the stream.
        /// </summary>
        public Stream GetDocumentStream()
        {
            return typeof(LazyWeakXPathDocument).Assembly.GetManifestResourceStream(resourceName);
        }

        protected override XPathDocument CreateInstance()
        {
            using (Stream stream = GetDocumentStream())
            {
                return new XPathDocument(stream);
            }
        }
    }
}

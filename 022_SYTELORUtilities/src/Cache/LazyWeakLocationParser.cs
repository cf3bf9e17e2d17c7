namespace SYTELOR.Utilities.Cache
{
    using System.Globalization;
    using System.IO;
    using ZalvaRel.Configuration;

    /// <summary>
    /// The location mapping embedded in this assembly, parsed on first use and held weakly.
    /// </summary>
    public sealed class LazyWeakLocationParser : LazyWeakReference<XmlLocationParser>
    {
        private readonly string resourceName;

        public LazyWeakLocationParser(string resourceName)
        {
            this.resourceName = resourceName;
        }

        protected override XmlLocationParser CreateInstance()
        {
            using (Stream stream = typeof(LazyWeakLocationParser).Assembly.GetManifestResourceStream(resourceName))
            {
                return new XmlLocationParser(stream, "http://www.syvibextech.com", value => int.Parse(value, CultureInfo.InvariantCulture));
            }
        }
    }
}

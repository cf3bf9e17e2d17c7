/*
 * Debug logging switches for the service, serialized as XML elements and nested in ServiceSettings
 * under Debug. Field initializers set the defaults: the master Logging flag starts false, the
 * cleanup-on-restart flag and the callback, exception and request logging flags start true, and
 * FilePath starts as an empty string rather than null.
 */
namespace ZalvaRel.Settings
{
    using System.Xml.Serialization;

    public sealed class ServiceDebugSettings
    {
        private bool cleanupLogOnServiceRestart = true;
        private string filePath = string.Empty;
        private bool logCallbacks = true;
        private bool logExceptions = true;
        /// <summary>
        /// This is the only flag without an initializer, so it defaults to false, while every
        /// per-category flag around it starts true.
        /// </summary>
        private bool logging;
        private bool logRequests = true;

        public ServiceDebugSettings()
        {
        }

        [XmlElement(ElementName = "CleanupLogOnServiceRestart")]
        public bool CleanupLogOnServiceRestart
        {
            get => this.cleanupLogOnServiceRestart;
            set => this.cleanupLogOnServiceRestart = value;
        }

        [XmlElement(ElementName = "FilePath")]
        public string FilePath
        {
            get => this.filePath;
            set => this.filePath = value;
        }

        [XmlElement(ElementName = "LogCallbacks")]
        public bool LogCallbacks
        {
            get => this.logCallbacks;
            set => this.logCallbacks = value;
        }

        [XmlElement(ElementName = "LogExceptions")]
        public bool LogExceptions
        {
            get => this.logExceptions;
            set => this.logExceptions = value;
        }

        [XmlElement(ElementName = "Logging")]
        public bool Logging
        {
            get => this.logging;
            set => this.logging = value;
        }

        [XmlElement(ElementName = "LogRequests")]
        public bool LogRequests
        {
            get => this.logRequests;
            set => this.logRequests = value;
        }
    }
}

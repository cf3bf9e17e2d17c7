using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Resources;
using System.Xml;
using UdPluginApi.Utilities;


namespace BraleNix.Utilities
{
    /// <summary>
    /// Copies XML and replaces text nodes with resource strings, keeping the element structure.
    /// </summary>
    public class XHtmlTranslator
    {
        private readonly IUdFailureLog _failureLog;
        private readonly ResourceManager _resManager;

        public XHtmlTranslator(IUdFailureLog failureLog, ResourceManager resourceManager)
        {
            _failureLog = failureLog;
            _resManager = resourceManager;
        }

        /// <summary>
        /// A translator without a failure log (003's report exporter; ZENBEZA's translator takes the
        /// resources alone): a text that fails to translate is kept as it is.
        /// </summary>
        public XHtmlTranslator(ResourceManager resourceManager)
            : this(null, resourceManager)
        {
        }

        /// <summary>
        /// The writer is disposed before ToArray so all of its output is flushed into the buffer.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        public byte[] Translate(byte[] data, XmlWriterSettings settings)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(buffer, settings))
                using (MemoryStream stream = new MemoryStream(data))
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    Translate(reader, writer);
                }
                return buffer.ToArray();
            }
        }

        public void Translate(XmlReader reader, XmlWriter writer)
        {
            while (true)
            {
                // Each case advances the reader itself; any other node type is copied and advanced
                // by WriteNode.
                switch (reader.NodeType)
                {
                    case XmlNodeType.None:
                        if (reader.Read())
                            continue;
                        return;
                    case XmlNodeType.Element:
                        writer.WriteStartElement(reader.Prefix, reader.Name, reader.NamespaceURI);
                        switch (reader.Name)
                        {
                            default:
                                writer.WriteAttributes(reader, true);
                                if (reader.IsEmptyElement)
                                    writer.WriteEndElement();
                                reader.Read();
                                break;
                            // Text inside a value element is copied as is, with its attributes
                            // dropped.
                            case "value":
                                writer.WriteString(reader.ReadString());
                                break;
                            // Title attributes are kept and its text is copied without lookup.
                            case "title":
                                writer.WriteAttributes(reader, true);
                                writer.WriteString(reader.ReadString());
                                break;
                        }
                        continue;
                    case XmlNodeType.EndElement:
                        writer.WriteEndElement();
                        reader.Read();
                        continue;
                    case XmlNodeType.Text:
                        writer.WriteString(Translate(reader.ReadString()));
                        continue;
                }

                writer.WriteNode(reader, true);
            }
        }

        /// <summary>
        /// "KEY:a,b" looks up KEY and formats it with {0}=a and {1}=b. An unknown key or a format
        /// error returns the original text.
        /// </summary>
        private string Translate(string text)
        {
            try
            {
                string[] parts = text.Split(new[] {':'}, 2);
                string location = _resManager.GetString(parts[0]);
                string name = parts.Length >= 2 ? string.Format(location, parts[1].Split(new[] {','})) : location;
                return string.IsNullOrEmpty(name) ? text : name;
            }
            catch (Exception error)
            {
                if (_failureLog != null && _failureLog.LogOn)
                    _failureLog.Write(string.Format("failed to translate '{0}' because of exception:\r\n{1}", text, error));

                return text;
            }
        }
    }
}

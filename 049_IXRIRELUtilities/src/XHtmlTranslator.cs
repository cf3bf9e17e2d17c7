/*
 * Copies an XML document from a reader to a writer and replaces element text with localized
 * resource strings. The reader overload walks node by node: it mirrors element starts and ends,
 * sends text nodes through TranslateText, and copies other nodes with WriteNode. The byte-array
 * overload wraps the bytes in a reader and returns what the writer produced.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Resources;
using System.Threading;
using IXRIREL.Utilities;

namespace IXRIREL.Utilities
{
    public class XHtmlTranslator
    {
        readonly ResourceManager _resourceManager;

        public XHtmlTranslator(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        /// <summary>
        /// Runs a byte-array round trip. The writer is disposed before the buffer is read, so all
        /// output is flushed into ixviro.
        /// </summary>
        public byte[] Translate(byte[] data, XmlWriterSettings settings)
        {
            using (MemoryStream ixviro = new MemoryStream())
            {
                using (XmlWriter xw = XmlWriter.Create(ixviro, settings))
                {
                    using (MemoryStream mst1 = new MemoryStream(data))
                    {
                        using (XmlReader xr = XmlReader.Create(mst1))
                        {
                            Translate(xr, xw);
                        }
                    }
                }

                // ToArray still works even if settings.CloseOutput made the writer close this
                // stream.
                return ixviro.ToArray();
            }
        }

        /// <summary>
        /// Each case advances the reader itself. The loop ends only when a Read from the None state
        /// fails, which happens at the end of input.
        /// </summary>
        public void Translate(XmlReader reader, XmlWriter writer)
        {
            while (true)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.None:
                        if (!reader.Read())
                            return;
                        break;
                    case XmlNodeType.Element:
                        writer.WriteStartElement(reader.Prefix, reader.Name, reader.NamespaceURI);
                        switch (reader.Name)
                        {
                            // A script element keeps its text untranslated, and its attributes are
                            // not copied. ReadString stops at the next markup, normally the end
                            // tag, which the EndElement case then closes.
                            case "script":
                                {
                                    if (reader.IsEmptyElement)
                                    {
                                        writer.WriteEndElement();
                                        reader.Read();
                                        continue;
                                    }
                                    writer.WriteString(reader.ReadString());
                                    continue;
                                }
                            // A br element copies its attributes but passes its text through
                            // untranslated.
                            case "br":
                                {
                                    writer.WriteAttributes(reader, true);
                                    if (reader.IsEmptyElement)
                                    {
                                        writer.WriteEndElement();
                                        reader.Read();
                                        continue;
                                    }
                                    writer.WriteString(reader.ReadString());
                                    continue;
                                }
                            default:
                                writer.WriteAttributes(reader, true);
                                if (reader.IsEmptyElement)
                                    writer.WriteEndElement();
                                // Moves to the element's first child, or past an empty element.
                                // Child text is then handled by the Text case.
                                reader.Read();
                                continue;
                        }
                    case XmlNodeType.EndElement:
                        writer.WriteEndElement();
                        reader.Read();
                        continue;
                    // ReadString joins adjacent text up to the next markup and moves to that
                    // markup, so break re-examines the new node without another Read.
                    case XmlNodeType.Text:
                        {
                            writer.WriteString(TranslateText(reader.ReadString()));
                            break;
                        }
                    case XmlNodeType.Attribute:
                    default:
                        // Copies comments, CDATA, whitespace and declarations unchanged, and
                        // advances past them.
                        writer.WriteNode(reader, true);
                        break;
                }
            }
        }

        /// <summary>
        /// For example, "KEY:3,Hall" gives the key "KEY" and the arguments "3" and "Hall"; a
        /// resource of "Zone {0}: {1}" then yields "Zone 3: Hall". A missing or empty resource, or
        /// a format error such as {2} with only two arguments, returns the input unchanged.
        /// </summary>
        private string TranslateText(string x)
        {
            try
            {
                // The limit of 2 keeps any later colons in the argument part, so "K:a:b" passes
                // the single argument "a:b".
                var xs = x.Split(new[] {':'}, 2);
                string xf = _resourceManager.GetString(xs[0], Thread.CurrentThread.CurrentUICulture);
                string text;
                if(xs.Length >= 2)
                {
                    var format = xf;
                    var f = xs[1].Split(new []{','});
                    text = string.Format(format, f);
                }
                else
                {
                    text = xf;
                }
                
                string translated = string.IsNullOrEmpty(text) ? x : text;
            
                return translated;
            }
            catch (Exception)
            {
                return x;
            }
        }
    }
}

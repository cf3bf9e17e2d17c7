/*
 * Compares two XML reports and turns XML into HTML. CompareReports gives both readers and the
 * writer to a new ReportComparison on every call. ConvertToHtml runs a compiled XSLT stylesheet
 * that is loaded once, on first use, and then reused, passing the display options as stylesheet
 * parameters. TranslateHtml streams a document from reader to writer node by node, replacing label
 * text with translated text, and TranslateHtmlLabel turns a "key:arg:arg" label into a localized,
 * formatted string.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using Classic.Config;

namespace Classic.Utilities
{
    public static partial class XmlReportComparer
    {
        /// <summary>
        /// Starts empty and receives the compiled stylesheet the first time ConvertToHtml needs it.
        /// </summary>
        private static readonly Atomic<XslCompiledTransform> _xslCompiledTransform = new Atomic<XslCompiledTransform>();

        public static void CompareReports(XmlReader left, XmlReader right, XmlWriter result)
        {
            // A fresh comparison per call means its reader, writer and property-name fields are
            // never shared between calls.
            new ReportComparison(left, right, result).Run();
        }

        public static void ConvertToHtml(XmlReader reader, XmlWriter writer, bool showAll, string leftInfo, string rightInfo)
        {
            var transform = _xslCompiledTransform.Value;
            // The first read skips the lock once the transform exists; the second read under the
            // lock makes sure that threads arriving together compile the stylesheet only once.
            if (transform == null)
            {
                lock (_xslCompiledTransform)
                {
                    transform = _xslCompiledTransform.Value;
                    if (transform == null)
                        _xslCompiledTransform.Value = transform = LoadXslCompiledTransform();
                }
            }

            XsltArgumentList args = new XsltArgumentList();
            // The flag travels as text: "showAll" when set, an empty string otherwise.
            args.AddParam("showAll", string.Empty, showAll ? "showAll" : string.Empty);
            // The timestamp is formatted with the current culture at the moment of conversion.
            args.AddParam("date", string.Empty, DateTime.Now.ToString());
            // A null info string is passed as empty, so the parameter always carries a string.
            args.AddParam("left", string.Empty, leftInfo ?? string.Empty);
            args.AddParam("right", string.Empty, rightInfo ?? string.Empty);
            transform.Transform(reader, args, writer);
        }

        public static void TranslateHtml(XmlReader reader, XmlWriter writer, ValueTranslatorCallback valueTranslator)
        {
            if (valueTranslator == null)
            {
                // The default callback ignores the property name and translates the label through
                // the resource lookup.
                valueTranslator = new ValueTranslatorCallback((propertyName, label) => TranslateHtmlLabel(label));
            }

            // Each case must advance the reader, or this loop never ends; it exits only when Read
            // fails at NodeType None, which is the state both before the first node and after the
            // last.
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
                        // Captured before any read, because afterwards IsEmptyElement describes a
                        // different node; an empty element has no EndElement node, so its end tag
                        // is written here.
                        bool isEmptyElement = reader.IsEmptyElement;
                        switch (reader.Name)
                        {
                            case "Columns":
                                var propertyName = reader.GetAttribute("PropertyName");
                                var label = reader.ReadString();
                                // Only elements with a PropertyName attribute go through the
                                // callback; the attributes of a Columns element are not copied to
                                // the output.
                                if (propertyName != null)
                                    label = valueTranslator(propertyName, label);
                                writer.WriteString(label);
                                // ReadString on an empty element does not move past it, so the
                                // explicit Read prevents the loop from seeing the same element
                                // again.
                                if (isEmptyElement)
                                    reader.Read();
                                break;
                            case "Range":
                                // Range keeps its attributes and text untranslated.
                                writer.WriteAttributes(reader, true);
                                writer.WriteString(reader.ReadString());
                                if (isEmptyElement)
                                    reader.Read();
                                break;
                            default:
                                writer.WriteAttributes(reader, true);
                                reader.Read();
                                break;
                        }
                        if (isEmptyElement)
                            writer.WriteEndElement();
                        break;
                    case XmlNodeType.EndElement:
                        writer.WriteEndElement();
                        reader.Read();
                        break;
                    case XmlNodeType.Text:
                        // Free text nodes always use the resource lookup, never the supplied
                        // callback.
                        writer.WriteString(TranslateHtmlLabel(reader.ReadString()));
                        break;
                    default:
                        // Whitespace, comments and any other node types are copied as they are,
                        // and WriteNode moves the reader past them.
                        writer.WriteNode(reader, true);
                        break;
                }
            }
        }

        private static string TranslateHtmlLabel(string label)
        {
            // The first part is the resource key and the rest are format arguments; for example
            // "Key:5:7", with a resource text of "{0} of {1}", gives "5 of 7".
            var words = label.Split(':');
            // The lookup runs outside the try, so its exceptions reach the caller.
            words[0] = CultureResources.GetString(words[0]);
            try
            {
                if (words.Length > 1)
                {
                    var range = new object[words.Length - 1];
                    // Copying into an object array drops the key, so the parts after it fill {0},
                    // {1} and so on in order.
                    Array.Copy(words, 1, range, 0, range.Length);
                    return string.Format(words[0], range);
                }
            }
            catch (FormatException)
            {
                // A resource text that does not fit the arguments, such as one using {2} when only
                // two arguments are given, returns the label unchanged.
                return label;
            }
            return words[0];
        }

        /// <summary>
        /// Opens the stylesheet by name through LoaderStream; the stream and reader are disposed
        /// after Load, and the compiled transform remains usable on its own.
        /// </summary>
        private static XslCompiledTransform LoadXslCompiledTransform()
        {
            var xslCompiledTransform = new XslCompiledTransform();
            XmlReader reader;

            using (Stream input = new LoaderStream(@"Classic.Utils.ReportSummary.xslt"))
            {
                using (reader = XmlReader.Create(input))
                {
                    xslCompiledTransform.Load(reader);
                }
            }
            return xslCompiledTransform;
        }

        private sealed partial class ReportComparison
        {
            private readonly XmlReader _leftReader;
            private readonly XmlReader _rightReader;
            private readonly XmlWriter _writer;
            private XmlReader _reader;
            private string _propertyName;

            /// <summary>
            /// Only stores the two inputs and the output; the constructor reads and writes nothing.
            /// </summary>
            internal ReportComparison(XmlReader left, XmlReader right, XmlWriter result)
            {
                _leftReader = left;
                _rightReader = right;
                _writer = result;
            }
        }
    }
}

/*
 * Compares two XML reports into a result document, renders XML as HTML through an embedded XSLT,
 * and rewrites HTML by translating formatted values and localizing text. CompareReports hands its
 * three streams to a new ReportComparison. ConvertToHtml loads the compiled XSLT once and shares
 * it across calls and threads. TranslateHtml copies the reader to the writer node by node,
 * splitting plain text on colons into a resource key and format arguments.
 */
namespace SYTELOR.Utilities
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Xml;
    using System.Xml.Xsl;
    using SYTELOR.Config;

    public static partial class XmlReportComparer
    {
        /// <summary>
        /// Caches the compiled transform; it is null until the first ConvertToHtml loads it.
        /// </summary>
        private static readonly Atomic<XslCompiledTransform> TransformCell = new Atomic<XslCompiledTransform>();

        public static void CompareReports(XmlReader left, XmlReader right, XmlWriter result)
        {
            // A new ReportComparison for each call, so its current reader and name are never
            // shared between comparisons.
            new ReportComparison(left, right, result).Compare();
        }

        public static void ConvertToHtml(XmlReader reader, XmlWriter writer, bool showAll, string leftInfo, string rightInfo)
        {
            XslCompiledTransform xslt = TransformCell.Value;

            // Double-checked loading: the lock lets one thread load the transform, and the re-read
            // inside it stops a second load when another thread got there first.
            if (xslt == null)
            {
                lock (TransformCell)
                {
                    xslt = TransformCell.Value;
                    if (xslt == null)
                    {
                        TransformCell.Value = xslt = LoadTransform();
                    }
                }
            }

			XsltArgumentList argList = new XsltArgumentList();

			// show_all is a non-empty string when showAll is set and an empty one otherwise, so
			// the stylesheet can test it as a boolean.
			argList.AddParam("show_all", string.Empty, showAll ? "show_all" : string.Empty);
			// The print date uses the current culture's default date and time format.
			argList.AddParam("print_date", string.Empty, DateTime.Now.ToString());
			// Null report info is passed as an empty string.
			argList.AddParam("left_report_info", string.Empty, leftInfo ?? string.Empty);
			argList.AddParam("right_report_info", string.Empty, rightInfo ?? string.Empty);

			xslt.Transform(reader, argList, writer);
		}

        /// <summary>
        /// Walks the whole reader, writing an equivalent node for each one, so the output keeps the
        /// input's element structure.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Tranlation should be never terminated because of a bug")]
        public static void TranslateHtml(XmlReader reader, XmlWriter writer, ValueTranslator1 valueTranslator)
        {
            if (valueTranslator == null)
            {
                // A null translator falls back to DefaultTranslator.
                valueTranslator = SYTELOR.Utilities.XmlReportComparer.DefaultTranslator;
            }

            // The loop exits only through the None case: at the end of input the reader's node
            // type is None and Read returns false.
            while (true)
            {
                switch (reader.NodeType)
                {
                    // None is the node type before the first Read and after the last node; Read
                    // either moves into the document or reports its end.
                    case XmlNodeType.None:
                        if (reader.Read())
                        {
                            continue;
                        }

                        return;

                    case XmlNodeType.Element:
                        // The start tag is written before the name is examined, so every branch
                        // below continues inside an open element.
                        writer.WriteStartElement(reader.Prefix, reader.Name, reader.NamespaceURI);
                        switch (reader.Name)
                        {
                            case "value":
                                // Only value elements carrying a format attribute go through the
                                // translator; others keep their text.
                                string valueFormat = reader.GetAttribute("format");
                                bool emptyValue = reader.IsEmptyElement;

                                string value = reader.ReadString();
                                if (valueFormat != null)
                                {
                                    value = valueTranslator(valueFormat, value);
                                }

                                writer.WriteString(value);
                                // For a non-empty element ReadString stops on its end tag, which
                                // the EndElement case later writes; an empty element has no end
                                // tag, so it is read past and closed here.
                                if (emptyValue)
                                {
                                    reader.Read();
                                    writer.WriteEndElement();
                                }

                                continue;

                            case "format-key":
                                bool emptyKey = reader.IsEmptyElement;
                                // Attributes and text of format-key are copied unchanged, so the
                                // key text is not localized the way plain text is.
                                writer.WriteAttributes(reader, true);
                                writer.WriteString(reader.ReadString());
                                if (emptyKey)
                                {
                                    reader.Read();
                                    writer.WriteEndElement();
                                }

                                continue;

                            default:
                                // Other elements copy their attributes and step into their
                                // content, which the loop then handles node by node; an empty one
                                // is closed at once because no end tag will follow.
                                bool isEmptyElement = reader.IsEmptyElement;
                                writer.WriteAttributes(reader, true);
                                reader.Read();
                                if (isEmptyElement)
                                {
                                    writer.WriteEndElement();
                                }

                                continue;
                        }

                    case XmlNodeType.EndElement:
                        writer.WriteEndElement();
                        reader.Read();
                        continue;

                    case XmlNodeType.Text:
                        // Every text node outside value and format-key elements is localized;
                        // Count:3 becomes the resource string for Count formatted with 3.
                        writer.WriteString(FormatWithLocalization(reader.ReadString()));
                        continue;

                    case XmlNodeType.Attribute:
                    default:
                        // Comments, whitespace and other node kinds are copied whole, and
                        // WriteNode moves the reader past them.
                        writer.WriteNode(reader, true);
                        continue;
                }
            }
        }

        // Expects <value-format>:<value1>:<value2>:...
        private static string FormatWithLocalization(string text)
        {
            // Text with no colon gives a single token, which is returned as its localized string
            // without formatting.
            string[] tokens = text.Split(':');

            // With the resource string {0} items for Count, the text Count:3 becomes 3 items.
            tokens[0] = CultureResources.GetString(tokens[0]);

            try
            {
                if (tokens.Length > 1)
                {
                    object[] args = new object[tokens.Length - 1];
                    Array.Copy(tokens, 1, args, 0, args.Length);
                    // A format with more placeholders than supplied tokens, or with unbalanced
                    // braces, throws FormatException and the raw text is returned instead.
                    return string.Format(tokens[0], args);
                }
            }
            catch (FormatException)
            {
                return text;
            }

            return tokens[0];
        }

        /// <summary>
        /// Reads the stylesheet named ReportMerge.xslt through LoaderStream; the stream and reader
        /// are closed once Load has compiled it.
        /// </summary>
        private static XslCompiledTransform LoadTransform()
        {
            XslCompiledTransform xslt = new System.Xml.Xsl.XslCompiledTransform();
            using (Stream stream = new LoaderStream("ReportMerge.xslt"))
            using (XmlReader transformReader = XmlReader.Create(stream))
            {
                xslt.Load(transformReader);
            }

            return xslt;
        }

        private sealed partial class ReportComparison
        {
            /// <summary>
            /// The two report readers and the output writer that CompareReports passed in.
            /// </summary>
            private readonly XmlReader left;
            private readonly XmlReader right;
            private readonly XmlWriter result;
            /// <summary>
            /// currentReader and currentName start null; the constructor sets only the three
            /// streams.
            /// </summary>
            private XmlReader currentReader;
            private string currentName;

            internal ReportComparison(XmlReader left, XmlReader right, XmlWriter result)
            {
                this.left = left;
                this.right = right;
                this.result = result;
            }
        }
    }
}

/*
 * Turns device template XML into report, delta report and HTML output with XSLT transforms,
 * translates HTML text through the template provider, and moves templates between XML and a
 * database. The provider supplies each transform and the report program as a stream. Four Lazy
 * fields load each one on first use and reuse it for the life of the manager. The report
 * conversions may first trim repeated children by Id, and Load, LoadPartially and Save all use the
 * same template program.
 */
namespace ZalvaRel.Templates
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using UdPluginApi.Utilities;

    public sealed partial class UdDeviceTemplateManager
    {
        private readonly IUdFailureLog failureLog;
        private readonly IUdDeviceTemplateProvider provider;

        /// <summary>
        /// Each Lazy runs its loader only on the first Value access and returns the cached result
        /// after that. With this constructor form, callers that arrive together wait for a single
        /// load, and a loader exception is cached and rethrown on every later access.
        /// </summary>
        private readonly Lazy<ReportConfigReader> templateProgram;
        private readonly Lazy<XslCompiledTransform> toReportTranslator;
        private readonly Lazy<XslCompiledTransform> toDeltaReportTranslator;
        private readonly Lazy<XslCompiledTransform> htmlTranslator;

        public UdDeviceTemplateManager(IUdFailureLog failureLog, IUdDeviceTemplateProvider provider)
        {
            this.failureLog = failureLog;
            this.provider = provider;

            this.templateProgram = new Lazy<ReportConfigReader>(this.LoadTemplateProgram);
            this.toReportTranslator = new Lazy<XslCompiledTransform>(this.LoadTemplateToReportTranslator);
            this.toDeltaReportTranslator = new Lazy<XslCompiledTransform>(this.LoadTemplateToDeltaReportTranslator);
            this.htmlTranslator = new Lazy<XslCompiledTransform>(this.LoadHtmlTranslator);
        }

        #region Programs

        /// <summary>
        /// This method is static and does not use the provider; the result comes straight from
        /// ReportComparer.Compare.
        /// </summary>
        public static bool CompareReports(XmlReader left, XmlReader right, XmlWriter result) =>
            new ReportComparer(left, right, result).Compare();

        public void ConvertToReport(XmlReader reader, XmlWriter writer)
        {
            // The trim limit comes from the app settings, and a missing or non-numeric value falls
            // back to 2000. Only a limit of 1000 or more triggers trimming, which loads the whole
            // input into memory. A smaller value skips trimming, so a setting of 500 keeps every
            // child, while 1500 keeps the first 1500 root children per Id.
            if (!int.TryParse(ConfigurationManager.AppSettings["UdDeviceTemplateManager.ConvertToReportPerformanceThreshold"], out int limit))
            {
                limit = 2000;
            }

            var transform = this.toReportTranslator.Value;
            if (limit >= 1000)
            {
                var removedChildren = new List<XmlNode>();
                var document = RestrictListCount(reader, limit, removedChildren);
                transform.Transform(document, null, writer);
            }
            else
            {
                transform.Transform(new XPathDocument(reader), null, writer);
            }
        }

        public void ConvertToDeltaReport(XmlReader reader, XmlWriter writer)
        {
            // This method reads its own setting but applies the same 2000 fallback and 1000 cutoff
            // as ConvertToReport.
            if (!int.TryParse(ConfigurationManager.AppSettings["UdDeviceTemplateManager.ConvertToDeltaReportPerformanceThreshold"], out int limit))
            {
                limit = 2000;
            }

            var transform = this.toDeltaReportTranslator.Value;
            // The transform output is buffered and parsed again, so it must form one complete XML
            // document; otherwise Load throws and nothing reaches the writer. The Seek is needed
            // because the transform leaves the position at the end.
            using (var buffer = new MemoryStream())
            {
                if (limit >= 1000)
                {
                    var removedChildren = new List<XmlNode>();
                    var document = RestrictListCount(reader, limit, removedChildren);
                    transform.Transform(document, null, buffer);
                }
                else
                {
                    transform.Transform(new XPathDocument(reader), null, buffer);
                }

                buffer.Seek(0L, SeekOrigin.Begin);

                var flatDoc = new XmlDocument();
                flatDoc.Load(buffer);
                flatDoc.WriteTo(writer);
            }
        }

        public void LoadPartially(IDbConnection connection, TextReader input, int panelId)
        {
            // BeginTransaction needs an open connection. Commit runs only if ReadDocument returns
            // normally; if it throws, Commit is skipped and the transaction is disposed
            // uncommitted. Unlike Load, this method performs no header check.
            using (var transaction = connection.BeginTransaction())
            using (var loader = new XmlDataReader(this.failureLog, transaction, panelId, input))
            {
                loader.ReadDocument(this.templateProgram.Value);
                transaction.Commit();
            }
        }

        public void ConvertToHtml(XmlReader reader, XmlWriter writer, bool showAll, string leftInfo, string rightInfo)
        {
            var transform = this.htmlTranslator.Value;
            // The parameters go in the empty namespace. showUnknown is "true" or empty, never
            // "false". timeStamp is the local time formatted in the current culture, and a null
            // left or right info becomes an empty string.
            var arguments = new XsltArgumentList();
            arguments.AddParam("showUnknown", string.Empty, showAll ? "true" : string.Empty);
            arguments.AddParam("timeStamp", string.Empty, DateTime.Now.ToString());
            arguments.AddParam("leftInfo", string.Empty, leftInfo ?? string.Empty);
            arguments.AddParam("rightInfo", string.Empty, rightInfo ?? string.Empty);
            transform.Transform(reader, arguments, writer);
        }

        /// <summary>
        /// When clear is set, the input is first rebuilt by RemoveImgSrc. The loop then copies the
        /// document node by node. Span text with an id goes to provider.TranslateValue, other text
        /// goes through TranslateHtmlText, and title text is copied unchanged. The walk starts at
        /// the reader's initial None state and stops when Read reports the end.
        /// </summary>
        public void TranslateHtml(XmlReader reader, XmlWriter writer, bool clear)
        {
            if (clear)
            {
                reader = this.RemoveImgSrc(reader);
            }

            while (true)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        writer.WriteStartElement(reader.Prefix, reader.Name, reader.NamespaceURI);
                        // This is captured before ReadString or Read move the reader, because
                        // after they do, IsEmptyElement describes a different node.
                        bool isEmptyElement = reader.IsEmptyElement;
                        switch (reader.Name)
                        {
                            case "span":
                                {
                                    // The id must be read before ReadString leaves the start tag.
                                    // The span's attributes, including id, are not copied to the
                                    // output.
                                    string id = reader.GetAttribute("id");
                                    // ReadString consumes the span text and leaves the reader on
                                    // its end tag, which the EndElement case then closes. A
                                    // self-closing span is closed below.
                                    string text = reader.ReadString();
                                    if (id != null)
                                    {
                                        text = this.provider.TranslateValue(id, text);
                                    }

                                    writer.WriteString(text);
                                    if (isEmptyElement)
                                    {
                                        reader.Read();
                                        writer.WriteEndElement();
                                    }

                                    continue;
                                }

                            case "title":
                                writer.WriteAttributes(reader, true);
                                writer.WriteString(reader.ReadString());
                                if (isEmptyElement)
                                {
                                    reader.Read();
                                    writer.WriteEndElement();
                                }

                                continue;

                            default:
                                writer.WriteAttributes(reader, true);
                                // Attributes are copied first because the element stays open until
                                // its EndElement arrives, or is closed at once when self-closing.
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
                        // ReadString joins adjacent text and stops at the next markup, so the
                        // whole run is translated as one string.
                        writer.WriteString(this.TranslateHtmlText(reader.ReadString()));
                        continue;

                    case XmlNodeType.None:
                        if (!reader.Read())
                        {
                            return;
                        }

                        break;

                    default:
                        // Other node kinds, such as comments and whitespace, are copied as they
                        // are, and WriteNode moves the reader past them.
                        writer.WriteNode(reader, true);
                        break;
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Limits how many root children may share one Id value. The children are counted in
        /// document order, so the first limit children for each Id stay and every later one is
        /// removed. A child without an Id counts under the empty string. For example, with limit 2
        /// and Ids A, A, B, A, A, the fourth and fifth children are removed. Each root child is
        /// cast to XmlElement, so every root child must be an element.
        /// </summary>
        private static XmlDocument RestrictListCount(XmlReader reader, int limit, ICollection<XmlNode> removedNodes)
        {
            int severity;
            var document = new XmlDocument();
            document.Load(reader);
            var documentElement = document.DocumentElement;
            var dictionary = new Dictionary<string, int>();
            var list = new List<XmlNode>();
            foreach (XmlNode xmlNode in documentElement.ChildNodes)
            {
                string id = ((XmlElement)xmlNode).GetAttribute("Id");
                if (!dictionary.TryGetValue(id, out severity))
                {
                    severity = 0;
                }

                severity++;
                dictionary[id] = severity;
                if (severity > limit)
                {
                    list.Add(xmlNode);
                }
            }

            // Removal waits until counting ends so that the ChildNodes being enumerated do not
            // change during the loop. The removed nodes are returned in document order.
            foreach (var node in list)
            {
                removedNodes.Add(documentElement.RemoveChild(node));
            }

            return document;
        }

        private static XslCompiledTransform LoadTransform(Stream transformStream)
        {
            var transform = new XslCompiledTransform();
            // The reader is disposed, but the stream belongs to the caller, and each provider
            // loader disposes it.
            using (var reader = XmlReader.Create(transformStream))
            {
                transform.Load(reader);
            }

            return transform;
        }

        private ReportConfigReader LoadTemplateProgram()
        {
            // The stream is disposed as soon as the constructor returns, so ReportConfigReader
            // must take everything it needs during construction.
            using (var input = this.provider.LoadTemplateProgram())
            {
                return new ReportConfigReader(input);
            }
        }

        private XslCompiledTransform LoadTemplateToReportTranslator()
        {
            using (var input = this.provider.LoadTemplateToReportTranslator())
            {
                return LoadTransform(input);
            }
        }

        private XslCompiledTransform LoadTemplateToDeltaReportTranslator()
        {
            using (var input = this.provider.LoadTemplateToDeltaReportTranslator())
            {
                return LoadTransform(input);
            }
        }

        private XslCompiledTransform LoadHtmlTranslator()
        {
            using (var input = this.provider.LoadHtmlTranslator())
            {
                return LoadTransform(input);
            }
        }

        /// <summary>
        /// Removes each img inside a span that lacks the class "image-clip", but only when that img
        /// is the last child or is directly followed by another img that is not image-clip. For
        /// example, in a span holding img followed by img.image-clip, the first img is kept. The
        /// result is saved as UTF-8 and reopened with the input reader's settings.
        /// </summary>
        private XmlReader RemoveImgSrc(XmlReader inputReader)
        {
            var document = new XmlDocument();
            document.Load(inputReader);

            var settings = new XmlWriterSettings
            {
                Indent = false,
                Encoding = Encoding.UTF8
            };

            var xmlNodeList = document.GetElementsByTagName("img");
            var list = new List<XmlNode>();
            try
            {
                // Matches are only collected here, because GetElementsByTagName returns a live
                // list that would shift if nodes were removed while it is being walked.
                for (var i = xmlNodeList.Count - 1; i >= 0; i--)
                {
                    XmlNode xmlNode = xmlNodeList[i];
                    var xmlAttribute = (XmlAttribute)xmlNode.Attributes.GetNamedItem("class");
                    if (xmlAttribute == null || !(xmlAttribute.Value == "image-clip"))
                    {
                        if (!(xmlNode.ParentNode.Name != "span"))
                        {
                            var nextSibling = xmlNode.NextSibling;
                            // An img that is followed by text, or by any non-img element, is kept.
                            if (nextSibling != null)
                            {
                                if (nextSibling.Name == "img")
                                {
                                    var xmlAttribute2 = (XmlAttribute)nextSibling.Attributes.GetNamedItem("class");
                                    if (xmlAttribute2 == null || xmlAttribute2.Value != "image-clip")
                                    {
                                        list.Add(xmlNode);
                                    }
                                }
                            }
                            else
                            {
                                list.Add(xmlNode);
                            }
                        }
                    }
                }

                for (var j = list.Count - 1; j >= 0; j--)
                {
                    list[j].ParentNode.RemoveChild(list[j]);
                }
            }
            catch (Exception ex)
            {
                // A failure is logged when logging is on and otherwise ignored, and the document
                // is saved with whatever removals have already happened.
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write($"Failed to run html translator:\n{inputReader}\n{ex}");
                }
            }

            var stream = new MemoryStream();
            using (var xmlWriter = XmlWriter.Create(stream, settings))
            {
                document.Save(xmlWriter);
            }

            stream.Flush();
            stream.Seek(0L, SeekOrigin.Begin);
            return XmlReader.Create(stream, inputReader.Settings);
        }

        private string TranslateHtmlText(string value)
        {
            // The text is split on every colon: the first part is a resource key, and any further
            // parts become format arguments. For example, "Key:5:x" formats the resource for Key
            // with "5" and "x". A resource that needs more arguments than are supplied throws
            // FormatException, and the original value is then returned.
            var array = value.Split(':');
            array[0] = this.provider.GetResourceString(array[0]);
            try
            {
                if (array.Length > 1)
                {
                    var formatArgs = new object[array.Length - 1];
                    Array.Copy(array, 1, formatArgs, 0, formatArgs.Length);
                    return string.Format(CultureInfo.CurrentCulture, array[0], formatArgs);
                }
            }
            catch (FormatException ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write($"Failed to translate html '{value}':\n{ex}");
                }

                return value;
            }

            return array[0];
        }

        public void Load(IDbConnection connection, TextReader input, int panelId, bool checkVersion)
        {
            // Works like LoadPartially, but the header goes through a checker bound to a context
            // holding checkVersion, this manager and the connection. Commit runs only if
            // ReadDocumentWithHeader does not throw.
            var context = new TemplateLoadContext();
            context.CheckVersion = checkVersion;
            context.Manager = this;
            context.Connection = connection;
            using (var transaction = context.Connection.BeginTransaction())
            using (var loader = new XmlDataReader(this.failureLog, transaction, panelId, input))
            {
                Action<string, string> checker = new Action<string, string>(context.CheckTemplate);
                loader.ReadDocumentWithHeader(checker, this.templateProgram.Value);
                transaction.Commit();
            }
        }

        public void Save(IDbConnection connection, TextWriter output, int panelId, string family, int templateVersion, UdDeviceTemplateOptions options)
        {
            // Writes the panel's data through the shared template program, passing family and
            // templateVersion to WriteDocument; no transaction is opened here.
            using (var saver = new XmlReportWriter(connection, panelId, output, options))
            {
                saver.WriteDocument(family, templateVersion, this.templateProgram.Value);
            }
        }

        #endregion

        private sealed partial class TemplateLoadContext
        {
            /// <summary>
            /// Load sets these fields before it creates the checker, so each CheckTemplate call
            /// sees them.
            /// </summary>
            public bool CheckVersion;
            public UdDeviceTemplateManager Manager;
            public IDbConnection Connection;

            public TemplateLoadContext()
            {
            }
        }
    }
}

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.XPath;
using UdPluginApi.Utilities;

namespace ZalvaRel.Tools
{
    /// <summary>
    /// Implements an in-memory configuration based on an XML file.
    /// </summary>
    /// <remarks>
    /// The scope extends to a single application domain; there is no cross-domain access. Cross-thread access is
    /// achieved by use of the <see langword="lock"/> keyword.<br />
    /// This class is an integral part of the ZalvaRel.
    /// </remarks>
    public sealed class UdConfiguration : IUdConfiguration, IDisposable
    {
        #region Private Fields

        private readonly IUdFailureLog failureLog;
        /// <summary>
        /// The stream stays open for the whole lifetime of the object and is opened with
        /// FileShare.None, so no other handle can open the file. It also serves as the lock object
        /// for every operation.
        /// </summary>
        private readonly Stream configuration;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the configuration for the specified family and owner.
        /// </summary>
        /// <param name="failureLog">The failure log to be used for logging failures. <b>Must not</b> be
        /// <see langword="null"/>.</param>
        /// <param name="folder">The "private" application data folder for the configuration to be created.</param>
        /// <param name="family">The family of the configuration to be created. <b>Must not</b> be
        /// <see langword="null"/> and only combinable with <paramref name="folder"/> and <paramref name="name"/> to
        /// build a valid path and file name.</param>
        /// <param name="name">The name of the configuration to be created. This name will be appended by the ".xml"
        /// extension. <b>Must not</b> be <see langword="null"/> and only combinable with <paramref name="folder"/>
        /// and <paramref name="family"/> to build a valid path and file name.</param>
        /// <exception cref="IOException">Any error occurred while opening or creating the configuration, see exception
        /// sub-classes for details.</exception>
        /// <exception cref="ArgumentException"><paramref name="family"/> contains one or more invalid characters.
        /// Please see <see cref="Path.GetInvalidPathChars"/> for details.</exception>
        /// <exception cref="PathTooLongException">Either the configuration directory, the configuration file name or
        /// their combination exceeds the maximum length. Please see
        /// <see href="https://msdn.microsoft.com/en-us/library/windows/desktop/aa365247.aspx#maxpath">MSDN
        /// Library</see> for details and work-arounds on long paths and file names in Windows.</exception>
        /// <exception cref="NotSupportedException"><paramref name="folder"/> resolves to something other than a fully
        /// qualified path, or <paramref name="family"/> is in a non-NTFS partition.</exception>
        public UdConfiguration(IUdFailureLog failureLog, Environment.SpecialFolder folder, string family, string name)
        {
            this.failureLog = failureLog;
            // Path.Combine discards earlier parts when a later part is rooted, so a rooted family
            // or name replaces the special-folder base.
            string relativePath = Path.Combine(family, name + ".xml");
            string fullPath = Path.Combine(Environment.GetFolderPath(folder), relativePath);
            string pathname = Path.GetDirectoryName(fullPath);
            // CreateDirectory also creates missing parent directories. The Exists test only skips
            // work that is already done.
            if (!Directory.Exists(pathname)) Directory.CreateDirectory(pathname);
            // OpenOrCreate leaves a new file empty. The readers then fail to parse it and return
            // empty results until the first Write replaces the content.
            configuration = File.Open(fullPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        }

        #endregion

        #region Methods (IDisposable)

        void IDisposable.Dispose()
        {
            // After disposal, every interface method will fail on the closed stream, and the catch
            // blocks turn that failure into a default result.
            configuration.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods (IUdConfiguration)

        string[] IUdConfiguration.List(string item)
        {
            lock (configuration)
            {
                try
                {
                    // Every call re-reads the whole file from the start, because earlier calls
                    // leave the stream position at the end.
                    configuration.Seek(0, SeekOrigin.Begin);
                    // Parse failures, including an empty file, land in the catch and give an empty
                    // array.
                    XPathDocument document = new XPathDocument(XmlReader.Create(configuration));
                    XPathNavigator itemNode = select(document.CreateNavigator(), "./*/item", item);
                    if (itemNode != null)
                    {
                        XPathNodeIterator optionNodes = itemNode.Select("option");
                        // The array is sized from the iterator's Count, so the loop fills it
                        // exactly.
                        string[] options = new string[optionNodes.Count];
                        int n = 0;
                        foreach (XPathNavigator option in optionNodes)
                        {
                            // An option without a name attribute makes this a null dereference,
                            // and the catch then returns an empty list for the whole item.
                            options[n++] = option.SelectSingleNode("@name").Value; // might be null
                        }
                        return options;
                    }
                    return new string[0];
                }
                catch (Exception ex)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($@"[UdConfiguration|List|(1)] item=""{item}""; ex=""{ex}""");
                }
                return new string[0];
            }
        }

        bool IUdConfiguration.Write(string item, string option, byte[] value, bool overwrite)
        {
            lock (configuration)
            {
                try
                {
                    configuration.Seek(0, SeekOrigin.Begin);
                    XmlDocument document = new XmlDocument();
                    try
                    {
                        // Unparseable or empty content is not fatal here. The document is rebuilt
                        // from an empty root, which discards everything stored before.
                        document.Load(configuration);
                    }
                    catch (XmlException ex)
                    {
                        if (failureLog.LogOn)
                        {
                            failureLog.Write(string.Format("[UdConfiguration|Write|(1)] item=\"\"\"{0}\"\"\"; option=\"\"\"{1}\"\"\"; value=\"\"\"{2}\"\"\"; " +
                                                "overwrite=\"{3}\"; exception=\"{4}\"", item, option, value, overwrite, ex));
                        }
                        document.LoadXml("<configuration />");
                    }
                    // Item names are matched ordinally and are case-sensitive. The first match
                    // wins, so duplicate names shadow each other.
                    XmlNode itemNode = select(document, "./*/item", item);
                    if (itemNode == null)
                    {
                        XmlAttribute itemName = document.CreateAttribute("name");
                        itemName.Value = item;
                        itemNode = document.CreateElement("item");
                        itemNode.Attributes.Append(itemName);
                        document.DocumentElement.AppendChild(itemNode);
                    }
                    XmlNode optionNode = select(itemNode, "./option", option);
                    if (optionNode == null)
                    {
                        XmlAttribute optionName = document.CreateAttribute("name");
                        optionName.Value = option;
                        optionNode = document.CreateElement("option");
                        optionNode.Attributes.Append(optionName);
                        itemNode.AppendChild(optionNode);
                    }
                    else if (!overwrite)
                    {
                        // When the option exists and overwriting is not allowed, the method
                        // returns without saving, so the file is left untouched.
                        return false;
                    }
                    // The value is stored as base64 so that arbitrary bytes survive as XML text. A
                    // null value throws here and is reported as false.
                    optionNode.InnerText = Convert.ToBase64String(value);
                    configuration.Seek(0, SeekOrigin.Begin);
                    // The file is truncated before saving, because the new XML can be shorter than
                    // the old content, and leftover bytes would make the file unparseable.
                    configuration.SetLength(0);
                    document.Save(configuration);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        byte[] IUdConfiguration.Read(string item, string option)
        {
            lock (configuration)
            {
                try
                {
                    configuration.Seek(0, SeekOrigin.Begin);
                    XPathDocument document = new XPathDocument(XmlReader.Create(configuration));
                    XPathNavigator itemNode = select(document.CreateNavigator(), "./*/item", item);
                    if (itemNode != null)
                    {
                        XPathNavigator optionNode = select(itemNode, "./option", option);
                        if (optionNode != null)
                        {
                            // Malformed base64 throws FormatException, which the catch turns into
                            // null, the same result as a missing option.
                            return Convert.FromBase64String(optionNode.Value);
                        }
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($@"[UdConfiguration|Read|(1)] item=""{item}""; option=""{option}""; ex=""{ex}""");
                }
                return null;
            }
        }

        bool IUdConfiguration.Delete(string item, string option)
        {
            lock (configuration)
            {
                try
                {
                    configuration.Seek(0, SeekOrigin.Begin);
                    XmlDocument document = new XmlDocument();
                    document.Load(configuration);
                    XPathNavigator itemNode = select(document.CreateNavigator(), "./*/item", item);
                    if (itemNode != null)
                    {
                        XPathNavigator optionNode = select(itemNode, "./option", option);
                        if (optionNode != null)
                        {
                            // The navigator comes from the editable XmlDocument, so DeleteSelf
                            // changes the tree in memory that is saved below.
                            optionNode.DeleteSelf();
                            // An item left with no options is removed as well, so deletes do not
                            // leave empty item elements behind.
                            if (!itemNode.HasChildren)
                            {
                                itemNode.DeleteSelf();
                            }
                            configuration.Seek(0, SeekOrigin.Begin);
                            configuration.SetLength(0);
                            document.Save(configuration);
                            return true;
                        }
                    }
                    // Nothing matched, so the file is not rewritten.
                    return false;
                }
                catch (Exception ex)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($@"[UdConfiguration|Delete|(1)] item=""{item}""; option=""{option}""; ex=""{ex}""");
                }
                return false;
            }
        }

        #endregion

        #region Methods (W3C XML Schema 3 Tree Model)

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Accepted, since we want to access the 'name' attribute based on the current node in the context as optimized as possible. We access the attributes of a node only when there really isn't any possibility left.")]
        private static XmlNode select(XmlNode context, string select, string name)
        {
            XmlNodeList candidates = context.SelectNodes(select);
            foreach (XmlNode candidate in candidates)
            {
                // A candidate without a name attribute throws here, so a single malformed element
                // breaks the lookup for its siblings.
                if (StringComparer.Ordinal.Equals(name, candidate.SelectSingleNode("@name").Value)) // might be null
                {
                    return candidate;
                }
            }
            return null;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Accepted, since we want to access the 'name' attribute based on the current node in the context as optimized as possible. We access the attributes of a node only when there really isn't any possibility left.")]
        private static XPathNavigator select(XPathNavigator context, string select, string name)
        {
            foreach (XPathNavigator candidate in context.Select(select))
            {
                if (StringComparer.Ordinal.Equals(name, candidate.SelectSingleNode("@name").Value)) // might be null
                {
                    // The result is cloned because the iterator reuses its current navigator, and
                    // returning it directly would let later moves change what the caller holds.
                    return candidate.Clone();
                }
            }
            return null;
        }

        #endregion
    }
}

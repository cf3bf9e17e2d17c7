/*
 * Builds an XML report of the differences between two device descriptions, a left one and a right
 * one, and writes it indented as UTF-8 to a stream the caller supplies. The constructor turns both
 * XmlDocument inputs into XDocuments and keeps deferred queries over their Device elements.
 * Process looks up one Device per requested key on each side and nests the differences under a
 * Compare root, behind a Summary of the two panel names. Differences are found by pairing Timeline
 * and other elements by the key Utilities.GetName returns: pairs whose keys differ, plus elements
 * whose key has no partner on the other side. AppendElements renders each pair as a copy of the
 * element with one Panel child per side.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using UdPluginApi.Utilities;

namespace ZalvaRel.Templates
{
    public class XmlReportComparer
    {
        #region Fields

        readonly IUdFailureLog _failureLog;
        /// <summary>
        /// Process writes a complete document here on each call. XmlWriter.Create leaves
        /// CloseOutput false, so the stream stays open afterwards.
        /// </summary>
        readonly Stream _output;

        /// <summary>
        /// Init sets the declaration and stylesheet instruction once. Process replaces only the
        /// root element on each call.
        /// </summary>
        XDocument _report;
        /// <summary>
        /// These are deferred Descendants queries, so every lookup in AppendResult walks the loaded
        /// documents again. They stay null until Init runs.
        /// </summary>
        IEnumerable<XElement> _left = null, _right = null;
        /// <summary>
        /// Display text that goes only into the Summary element.
        /// </summary>
        private string _panelLeftName = string.Empty;
        private string _panelRightName = string.Empty;
        /// <summary>
        /// Values for the name attribute of every Panel element. They mark which side a Panel
        /// belongs to, and because they are public and mutable, a change affects all later output.
        /// </summary>
        public string panelLeftName = "Эталон";
        public string panelRightName = "Проект";

        #endregion

        #region Constructor

        public XmlReportComparer(IUdFailureLog failureLog, string leftName, string rightName, XmlDocument left, XmlDocument right, Stream output)
        {
            this._failureLog = failureLog;
            this._output = output;

            // XDocument.Load reads the nodes into a new tree at this point, so later edits to the
            // XmlDocument arguments do not reach the comparison.
            Init(leftName, rightName, XDocument.Load(new XmlNodeReader(left)), XDocument.Load(new XmlNodeReader(right)));
        }

        #endregion

        #region Misc Functions

        void Init(string leftName, string rightName, XDocument left, XDocument right)
        {
            _panelLeftName = leftName;
            _panelRightName = rightName;

            // Besides the declaration, the document holds a stylesheet instruction with a relative
            // href to compare.xsl. Reloading through XmlDocument keeps it in the written output.
            _report = new XDocument(new XDeclaration("1.0", string.Empty, "yes"),
                new XProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"compare.xsl\""));
            _left = left.Descendants("Device").Select(a => a);
            _right = right.Descendants("Device").Select(a => a);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// In each pair, Key becomes the name attribute of the output Device element and Value is
        /// matched against the device attribute of the input Device elements. The panel pair is
        /// compared with BuildPanelBranch and every device pair with AppendBranch. Any exception is
        /// logged and thrown again.
        /// </summary>
        public void Process(KeyValuePair<string, string> panel, KeyValuePair<string, string>[] devices)
        {
            try
            {
                XElement compare = new XElement("Compare");

                XElement summary = new XElement("Summary",
                    new XElement("Panel", new XAttribute("name", panelLeftName), new XText(_panelLeftName)),
                    new XElement("Panel", new XAttribute("name", panelRightName), new XText(_panelRightName)));

                compare.Add(summary);

                // The panel goes first, so its Device element, if any, comes right after the
                // Summary.
                AppendResult(ref compare, panel.Key, panel.Value, BuildPanelBranch);

                foreach (var device in devices)
                {
                    AppendResult(ref compare, device.Key, device.Value);
                }

                // Removing the previous root lets Process be called again without old Compare elements
                // building up. The stylesheet instruction stays in place.
                _report.Elements().Remove();
                _report.Add(compare);

                byte[] buffer;
                // The report is first saved unformatted into memory, then parsed again so the
                // writer below can apply its own indentation.
                using (MemoryStream stream = new MemoryStream())
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        _report.Save(writer, SaveOptions.DisableFormatting);
                        buffer = stream.ToArray();
                    }
                }

                // Four spaces per level and the platform newline. NewLineHandling.Replace also
                // turns newlines inside text into NewLineChars.
                XmlWriterSettings settings = new XmlWriterSettings() 
                { 
                    Indent = true, 
                    Encoding = Encoding.UTF8, 
                    NewLineChars = Environment.NewLine, NewLineHandling = NewLineHandling.Replace, IndentChars = "\x20\x20\x20\x20"
                };

                XmlDocument doc = new XmlDocument();
                using (MemoryStream stream = new MemoryStream(buffer, false))
                {
                    doc.Load(stream);
                }

                using (XmlWriter writer = XmlWriter.Create(_output, settings))
                {
                    doc.Save(writer);
                }
            }
            catch (Exception e)
            {
                // The failure is written only when logging is on, but the exception always
                // propagates.
                if (this._failureLog.LogOn)
                {
                    this._failureLog.Write(string.Format("Error processing panel -> {0} devices -> {1}. Exception:{2}", panel, devices, e));
                }
                throw e;
            }
        }

        /// <summary>
        /// The delegate binds to the AppendResult overload taking two XElements, so every device
        /// that exists on both sides is compared with AppendBranch.
        /// </summary>
        void AppendResult(ref XElement compare, string sort, string database)
        {
            MergeAction del = AppendResult;

            AppendResult(ref compare, sort, database, del);
        }

        private delegate void MergeAction(ref XElement compare, XElement left, XElement right);

        /// <summary>
        /// SingleOrDefault throws InvalidOperationException when two Device elements on one side
        /// share the same device value. A Device without a device attribute makes .Value throw
        /// NullReferenceException.
        /// </summary>
        void AppendResult(ref XElement compare, string sort, string database, MergeAction del)
        {
            XElement deviceBranch = new XElement("Device", new XAttribute("name", sort));
            XElement deviceLeft = _left.SingleOrDefault(a => a.Attribute("device").Value == database);
            XElement deviceRight = _right.SingleOrDefault(a => a.Attribute("device").Value == database);
            List<XmlNodePair> elements = new List<XmlNodePair>();

            // A device found on one side only is rendered straight onto compare, not under
            // deviceBranch. deviceBranch therefore stays empty and is dropped below. When neither
            // side has the device, nothing is written.
            if (deviceLeft == null && deviceRight != null)
            {
                elements.Add(new XmlNodePair()
                {
                    Original = null,
                    Modified = deviceRight
                });

                AppendElements(ref compare, elements);
            }
            else if(deviceLeft != null && deviceRight == null)
            {
                elements.Add(new XmlNodePair()
                {
                    Original = deviceLeft,
                    Modified = null
                });

                AppendElements(ref compare, elements);
            }
            else if (deviceLeft != null && deviceRight != null)
            {
                del(ref deviceBranch, deviceLeft, deviceRight);
            }

            // A device with no differences leaves no trace in the report.
            if (deviceBranch.HasElements)
            {
                compare.Add(deviceBranch);
            }
        }

        void AppendElements(ref XElement device, List<XmlNodePair> elements)
        {
            foreach (var element in elements)
            {
                // The copy takes its name and attributes from Original when present, otherwise
                // from Modified. The other side only supplies the content of its Panel.
                XElement el = new XElement(element.Original == null ? element.Modified : element.Original);

                // Whether nested or text Panels are built depends only on the copied side. If
                // Original is a leaf but Modified has children, both Panels get plain text, and
                // Modified.Value joins all its descendant text.
                if (el.HasElements)
                {
                    // Setting Value to empty replaces all child nodes but keeps the attributes.
                    // After this, the Panel children are the element's only content.
                    el.Value = string.Empty;
                    
                    if(element.Original != null)
                    {
                        // Passing elements that already have a parent copies them, so the source
                        // documents are left unchanged.
                        el.Add(new XElement("Panel", new XAttribute("name", panelLeftName), element.Original.Elements()));
                    }
                    else
                    {
                        el.Add(new XElement("Panel",  new XAttribute("name", panelLeftName)));
                    }

                    if (element.Modified != null)
                    {
                        el.Add(new XElement("Panel", new XAttribute("name", panelRightName), element.Modified.Elements()));
                    }
                    else
                    {
                        el.Add(new XElement("Panel", new XAttribute("name", panelRightName)));
                    }
                }
                else
                {
                    el.Value = string.Empty;
                    
                    if (element.Original != null)
                    {
                        el.Add(new XElement("Panel", new XAttribute("name", panelLeftName), element.Original.Value));
                    }
                    else
                    {
                        el.Add(new XElement("Panel", new XAttribute("name", panelLeftName)));
                    }

                    if (element.Modified != null)
                    {
                        el.Add(new XElement("Panel", new XAttribute("name", panelRightName), element.Modified.Value));
                    }
                    else
                    {
                        el.Add(new XElement("Panel", new XAttribute("name", panelRightName)));
                    }
                }
                
                device.Add(el);
            }
        }

        /// <summary>
        /// Each side searches all its descendant Timeline elements. With left keys {A,B} and right
        /// keys {A,C}, the cross join gives (A,C), (B,A) and (B,C), and the two outer joins add B
        /// left-only and C right-only. That makes five pairs, and the matching pair (A,A) is never
        /// listed.
        /// </summary>
        List<XmlNodePair> Compare(XElement left, XElement right)
        {
            // The leading dot makes the search start from the given element, so each side sees
            // only the Timeline descendants of that element.
            var leftTimeline = left.XPathSelectElements(".//Timeline");
            var rightTimeline = right.XPathSelectElements(".//Timeline");

            List<XmlNodePair> result = (from l in leftTimeline
                                        from r in rightTimeline
                                        where !Utilities.GetName(l).Equals(Utilities.GetName(r))
                                        select new XmlNodePair
                                        {
                                            Original = l,
                                            Modified = r
                                        }).ToList();

            // A group join kept only where it is empty gives the left elements with no equal key
            // on the right, paired with null.
            List<XmlNodePair> joinPmpIn1 = (from l in leftTimeline
                              join r in rightTimeline on Utilities.GetName(l)
                              equals Utilities.GetName(r) into tempTimeLine
                              from r in tempTimeLine.DefaultIfEmpty()
                              where r == null
                              select new XmlNodePair
                              {
                                  Original = l,
                                  Modified = r
                              }).ToList();
            // This is the mirror case: right elements with no equal key on the left, with Original
            // null.
            List<XmlNodePair> joinPmpIn2 = (from r in rightTimeline
                             join l in leftTimeline on Utilities.GetName(r)
                             equals Utilities.GetName(l) into tempTimeline
                              from l in tempTimeline.DefaultIfEmpty()
                              where l == null
                              select new XmlNodePair
                              {
                                   Original = l,
                                   Modified = r
                              }).ToList();

            result.AddRange(joinPmpIn1);
            result.AddRange(joinPmpIn2);

            return result;
        }

        /// <summary>
        /// Compares only the direct Timeline children of the two elements. Pairs with different
        /// keys become nested branches, and unmatched children are written straight onto compare.
        /// </summary>
        void AppendBranch(ref XElement compare, XElement left, XElement right)
        {
            // XML names are case-sensitive, so this matches only direct children spelled
            // "Timeline", as the XPath queries elsewhere do.
            var timelineLeft = left.Elements("Timeline");
            var timelineRight = right.Elements("Timeline");

            var join1 = from l in timelineLeft
                        from r in timelineRight
                        where !Utilities.GetName(l).Equals(Utilities.GetName(r))
                        select new XmlNodePair
                        {
                            Original = l,
                            Modified = r
                        };
            var join2 = from l in timelineLeft
                        join r in timelineRight on Utilities.GetName(l) 
                        equals Utilities.GetName(r) into tempTimeline
                        from r in tempTimeline.DefaultIfEmpty()
                        where r == null
                        select new XmlNodePair
                        {
                            Original = l,
                            Modified = r
                        };
            var join3 = from r in timelineRight
                        join l in timelineLeft on Utilities.GetName(r)
                        equals Utilities.GetName(l) into tempTimeline
                        from l in tempTimeline.DefaultIfEmpty()
                        where l == null
                        select new XmlNodePair
                        {
                            Original = l,
                            Modified = r
                        };

            // Original is never null in join1, so each branch is a copy of the left Timeline with
            // its content cleared.
            foreach (var element in join1.ToList())
            {
                XElement branch = new XElement(element.Original == null ? element.Modified : element.Original);
                
                branch.Value = string.Empty;

                // The sections are added in this order: all descendants, child Device elements,
                // leaf Timelines, nested Timelines, descendant Timelines, then the Attr branch.
                // The output keeps that order.
                AppendElements(ref branch, WalkDeep(element.Original, element.Modified));
                // The relative XPath Device selects child Device elements, which are keyed with
                // the name argument Timeline.
                AppendElements(ref branch, WalkDeep(element.Original, element.Modified, "Timeline", "Device"));
                // This selects descendant Timelines that have no Timeline children. The next line
                // selects those that have some.
                AppendElements(ref branch, WalkDeep(element.Original, element.Modified, "Timeline", ".//Timeline[count(./Timeline)=0]"));
                AppendElements(ref branch, WalkDeep(element.Original, element.Modified, "Timeline", ".//Timeline[count(./Timeline)>0]"));
                AppendElements(ref branch, Compare(element.Original, element.Modified));
                AppendAttrs(ref branch, element.Original, element.Modified);
                // A branch is kept only if some step added a difference to it.
                if (branch.HasElements)
                {
                    compare.Add(branch);
                }
            }
            {   // Вывод результатов
                // Unmatched children go onto compare itself, not under a branch.
                List<XmlNodePair> joinResult1 = join2.ToList();
                List<XmlNodePair> joinResult2 = join3.ToList();

                AppendElements(ref compare, joinResult1);
                AppendElements(ref compare, joinResult2);
            } // Вывод результатов
        }

        List<XmlNodePair> WalkDeep(XElement left, XElement right)
        {
            // By default every descendant element is compared, keyed with the name argument
            // Timeline.
            return WalkDeep(left, right, "Timeline", ".//*");
        }

        List<XmlNodePair> WalkDeep(XElement left, XElement right, string name, string expr)
        {
            // The XPath results are deferred and are evaluated again each time one of the three
            // joins below is enumerated.
            var LL = left.XPathSelectElements(expr);
            var RR = right.XPathSelectElements(expr);

            var join1 = from l in LL
                        from r in RR
                        where !Utilities.GetName(l, name).Equals(Utilities.GetName(r, name))
                        select new XmlNodePair
                        {
                            Original = l,
                            Modified = r
                        };

            var join2 = from l in LL
                        join r in RR on Utilities.GetName(l, name) equals Utilities.GetName(r, name) into tempTimeline
                        from r in tempTimeline.DefaultIfEmpty()
                        where r == null
                        select new XmlNodePair
                        {
                            Original = l,
                            Modified = r
                        };

            var join3 = from r in RR
                        join l in LL on Utilities.GetName(r, name) equals Utilities.GetName(l, name) into tempTimeline
                        from l in tempTimeline.DefaultIfEmpty()
                        where l == null
                        select new XmlNodePair
                        {
                            Original = l,
                            Modified = r
                        };

            // The pairs come out in a fixed order: different-key pairs first, then left-only, then
            // right-only.
            List<XmlNodePair> result1 = join1.ToList();
            List<XmlNodePair> result2 = join2.ToList();
            List<XmlNodePair> result3 = join3.ToList();

            result1.AddRange(result2);
            result1.AddRange(result3);

            return result1;
        }

        /// <summary>
        /// Only the first Attr descendant on each side is compared. Any further Attr elements are
        /// ignored.
        /// </summary>
        void AppendAttrs(ref XElement device, XElement left, XElement right)
        {
            var attrLeft = left.Descendants("Attr");
            var attrRight = right.Descendants("Attr");
            XElement branch;
            IEnumerable<XElement> attr;

            List<XmlNodePair> elements = new List<XmlNodePair>();

            // The branch element copies the first left Attr when one exists, otherwise the first
            // right one.
            if (attrLeft.Count() == 0)
            {
                attr = attrRight;
            }
            else
            {
                attr = attrLeft;
            }

            // With no Attr on either side, nothing is added.
            if (attr.Count() == 0)
            {
                return;
            }

            branch = new XElement(attr.First());
            branch.Value = string.Empty;

            if (attrLeft.Count() == 0 && attrRight.Count() != 0)
            {
                elements.Add(new XmlNodePair { Original = null, Modified = attrRight.First() });
                AppendElements(ref branch, elements);
            }
            else if (attrLeft.Count() != 0 && attrRight.Count() == 0)
            {
                elements.Add(new XmlNodePair { Original = attrLeft.First(), Modified = null });
                AppendElements(ref branch, elements);
            }
            else
            {
                // When both sides have an Attr, their descendants are compared, and then their
                // direct Timeline children through AppendBranch. AppendBranch may add unmatched
                // Timelines directly onto this branch.
                AppendElements(ref branch, WalkDeep(attrLeft.First(), attrRight.First()));
                AppendBranch(ref branch, attrLeft.First(), attrRight.First());
            }

            if (branch.HasElements)
            {
                device.Add(branch);
            }
        }

        /// <summary>
        /// The panel gets only the Timeline comparison and the descendant walk, with no Attr or
        /// nested Timeline branches. Its results go under the panel's Device element, which the
        /// compare parameter holds here.
        /// </summary>
        void BuildPanelBranch(ref XElement compare, XElement left, XElement right)
        {
            List<XmlNodePair> elements = new List<XmlNodePair>();

            elements.AddRange(Compare(left, right));
            elements.AddRange(WalkDeep(left, right));
            AppendElements(ref compare, elements);
            elements.Clear();
        }

        /// <summary>
        /// Matches the MergeAction signature so that AppendBranch can serve as the default
        /// comparison.
        /// </summary>
        void AppendResult(ref XElement device, XElement left, XElement right)
        {
            AppendBranch(ref device, left, right);
        }

        #endregion
    }
}

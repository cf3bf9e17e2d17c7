/*
 * Produces an XML export by merging a description of panel members, loaded from an embedded
 * result.xml resource, with two inputs: the current panel data and a model stream. The constructor
 * loads all three documents, compiles the member selection expressions, and fixes the panel
 * version and the highest protocol. WriteDocument then walks the description and, for each module
 * found, writes a content element holding one value element per declared member. Each member value
 * comes from a resolver picked by the member's type attribute, which returns null to omit the
 * value, DBNull for an empty element, or the text to write.
 */
using BraleNix.Config;
using BraleNix.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using ZalvaRel;

/// <summary>
/// This class merge the configuration file (extended.xml) with the panel result.
/// </summary>
sealed class ConfigXmlWriter
{
    /// <summary>
    /// Resolver arguments as passed by BuildValue are: the panel version, the member's description
    /// node, the module node (the model module, or the panel module when there is no model module),
    /// the member element found in the data, and the panel module. Returning null writes nothing
    /// for the member, DBNull.Value writes an empty value element, and any other object is written
    /// through ToString.
    /// </summary>
    private delegate object ValueResolver(PanelVersion pv, XPathNavigator explorerNavigator, XPathNavigator panelNavigator, XPathNavigator sref, XPathNavigator cref);
    /// <summary>
    /// This dictionnary define the behavior to follow to build a node depending of its type.
    /// </summary>
    static readonly IDictionary<string, ValueResolver> extractors = new Dictionary<string, ValueResolver>()
    {
        { "search-references", BuildSpecialPCValue },
        { "channel", BuildDOValveIDMeetingMinute },
        { "criteria", BuildReferenceTMeetingMinute },
        { "counted", BuildReferenceNoMeetingMinute },
        { "controlled", BuildPrepayFunctionValue },
        { "notification", BuildServicesDisplayNameValue },
        { "proper", BuildCalledFlagPresenceValue },
        { "hmi-reference", BuildServicesPresenceValue },
        { "hmi-condition", BuildUserDataNamesDisplayValue },
        { "hmi-illumination", BuildCalledNamesDisplayValue },
        { "relay-ref", BuildAccessPointUserCredentialsValue },
        { "relay-update-mask", BuildAccessPointServicesValue },
        { "output-update-mask", BuildLampsOnConditionValue }
    };
    /// <summary>
    /// The description document is parsed from the embedded resource. Every XPath run through
    /// explorerNavigator resolves its prefixes through namespaceManager.
    /// </summary>
    readonly XPathDocument docExtended;
    readonly XPathNavigator explorerNavigator;
    readonly IXmlNamespaceResolver namespaceManager;
    /// <summary>
    /// The current panel data is supplied by the caller and searched through sourceNavigator.
    /// </summary>
    readonly XPathDocument docCurrentPanel;
    readonly XPathNavigator sourceNavigator;
    readonly XPathDocument docModel;
    readonly XPathNavigator modelNavigator;
    /// <summary>
    /// The output writer belongs to the caller, and this class never closes it.
    /// </summary>
    readonly XmlWriter writer;
    readonly XPathExpression memberPath; // This variable is mostly for optimization
    readonly XPathExpression memberCompletePath; // This variable is mostly for optimization
    /// <summary>
    /// Read from the model's LastProtocol node. It keeps the enum default when that node is absent
    /// or the model is marked meeting-minutes-only.
    /// </summary>
    readonly ProtocolVersion maxProtocol;
    readonly PanelVersion version;
    internal ConfigXmlWriter(XPathDocument currentPanelData, Stream model, XmlWriter msgWriter, string panelVersion)
    {
        // The resource stream is disposed as soon as parsing ends, since XPathDocument holds the
        // whole content in memory.
        using (LoaderStream stream = new LoaderStream("BraleNix.PanelManager.LegacyReport.result.xml"))
            docExtended = new XPathDocument(stream);

        explorerNavigator = docExtended.CreateNavigator();
        // The manager is built on the description navigator's name table and binds the "ns" prefix
        // used by the compiled member expressions.
        XmlNamespaceManager ns = new XmlNamespaceManager(explorerNavigator.NameTable);
        ns.AddNamespace("ns", "http://www.syteno.com/ns/cltesmexparameters");
        namespaceManager = ns;

        docCurrentPanel = currentPanelData;
        sourceNavigator = docCurrentPanel.CreateNavigator();

        docModel = new XPathDocument(model);
        modelNavigator = docModel.CreateNavigator();

        writer = msgWriter;

        // An explicit panelVersion takes precedence. Otherwise version is filled from the model's
        // LastProtocol below. If neither source supplies one, version stays null, and resolvers
        // that compare v.Protocol need it set.
        if (panelVersion != null)
        {
            version = new PanelVersion(panelVersion);
        }

        // The first name attribute anywhere in the description supplies the left side of both
        // member predicates. They are compiled once so that every node's Select reuses them.
        XPathNavigator namenav = explorerNavigator.SelectSingleNode("//@name", namespaceManager);
        string memberXpath = string.Format("ns:panel/ns:member[ {0} = ''Member.Identifier'']", namenav.Value);
        memberPath = XPathExpression.Compile(memberXpath, namespaceManager);
        memberXpath = string.Format("ns:panel/ns:member[ {0} = ''{1}'']", namenav);
        memberCompletePath = XPathExpression.Compile(memberXpath, namespaceManager);

        // A model carrying a DBESMeetingMinutesOnly element skips the protocol lookup, so both
        // version and maxProtocol keep their current values.
        if (modelNavigator.SelectSingleNode("//DBESMeetingMinutesOnly") == null)
        {
            XPathNavigator navProtocolVersion = modelNavigator.SelectSingleNode("//Panel/LastProtocol");
            if (navProtocolVersion != null)
            {
                // maxProtocol always comes from LastProtocol, even when an explicit panelVersion
                // already set version.
                PanelVersion pv = new PanelVersion(navProtocolVersion.Value);
                if (version == null)
                    version = pv;
                maxProtocol = pv.Protocol;
            }
        }
    }

    /// <summary>
    /// Builds an XPath from fixed text, the given name, and one predicate part per key member
    /// listed in the description, then closes it with ']'. The result is run against the other
    /// document to find the module whose key members hold the same values as this one. A key member
    /// missing from model formats as an empty string, because AppendFormat writes a null argument
    /// as empty.
    /// </summary>
    static string BuildMemberXPath(string name, XPathNodeIterator keys, XPathNavigator model)
    {
        StringBuilder builder = new StringBuilder(StringTable.ki(-700287849));
        builder.AppendFormat(StringTable.ki(-700287819), name);
        foreach (XPathNavigator key in keys)
        {
            // Each key member of the module is located by its Member.Identifier. The navigator
            // found is formatted through its string value.
            string expr = string.Format("member[Member.Identifier='{0}']", key.Value);
            XPathNavigator value = model.SelectSingleNode(expr);
            builder.AppendFormat(StringTable.ki(-700288150), expr, value);
        }
        builder.Append(']');
        return builder.ToString();
    }

    #region BuildValue methods dealing with panelVersion

    /// <summary>
    /// Three-way rule used for pass-through values: a missing element gives defaultValue, an empty
    /// element gives DBNull.Value (an empty value element), and otherwise the element's text is
    /// returned.
    /// </summary>
    private static object BuildDBNullValue(XPathNavigator n, XPathNavigator extracted, string defaultValue)
    {
        if (extracted == null)
            return defaultValue;


        if (extracted.IsEmptyElement)
            return DBNull.Value;

        return extracted.Value;
    }

    /// <summary>
    /// Below the required protocol, or when validate rejects the module node, the data value passes
    /// through BuildDBNullValue with no default, so a missing element writes nothing. Otherwise a
    /// missing or empty element falls back to defaultValue. Example with PROTOCOL_4002: on an older
    /// panel an absent member produces no value element, while on a newer one it produces
    /// defaultValue.
    /// </summary>
    static object BuildValue(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, ProtocolVersion protocol, Predicate<XPathNavigator> validate, string defaultValue)
    {
        if (v.Protocol < protocol)
            return BuildDBNullValue(exref, sref, null);

        if (validate != null && !validate(mref))
            return BuildDBNullValue(exref, sref, null);
        if (sref == null) return defaultValue;

        // if the element is empty take the default value
        if (sref.IsEmptyElement)
            return defaultValue;

        return sref.Value;
    }

    /// <summary>
    /// The default resolver uses the description node's own type attribute as the fallback. A
    /// member whose type is not a table key and whose data element is missing is therefore written
    /// with that type text. Without a type attribute, a missing element writes nothing.
    /// </summary>
    static object BuildCounterValue(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        XPathNavigator tmp = exref.SelectSingleNode("@type");
        return BuildDBNullValue(exref, sref, tmp != null ? tmp.Value : null);
    }

    static object BuildSpecialPCValue(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        // Up to and including PROTOCOL_1000 nothing is written. A non-empty data element wins.
        if (v.Protocol <= ProtocolVersion.PROTOCOL_1000)
        {
            return null;
        }
        if (sref != null && !sref.IsEmptyElement)
        {
            return sref.Value;
        }
        // Otherwise the result derives from the module's ASTT child. A missing ASTT gives the
        // number 0, two compared values give 30, and every other value gives the first compared
        // constant.
        XPathNavigator refastt = mref.SelectSingleNode("./ASTT");
        string astt = refastt != null ? refastt.Value : null;
        if (astt == null)
            return 0;

        if (astt == StringTable.ki(-700307450) || astt == StringTable.ki(-700288221))
            return StringTable.ki(-700307450);

        if (astt == StringTable.ki(-700307503) || astt == StringTable.ki(-700307490))
            return 30;

        return StringTable.ki(-700307450);
    }

    /// <summary>
    /// Extract Valve ID in the meeting minute
    /// </summary>
    static object BuildDOValveIDMeetingMinute(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        if (v.Protocol <= ProtocolVersion.PROTOCOL_1000)
        {
            return null;
        }

        if (sref != null && !sref.IsEmptyElement)
        {
            return sref.Value;
        }

        // The module must have a numeric Member.Identifier descendant, otherwise the lookup or the
        // parse throws. Identifiers up to 8 give 1, up to 16 give 2, and higher ones give 4. For
        // example, channel 12 gives 2 and channel 20 gives 4.
        int number_channel = int.Parse(mref.SelectSingleNode(".//Member.Identifier").Value);
        if (number_channel <= 8) return 1;
        if (number_channel <= 16) return 2;
        return 4;
    }

    static object BuildReferenceTMeetingMinute(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        if (v.Protocol <= ProtocolVersion.PROTOCOL_1000)
        {
            return null;
        }

        if (sref != null && !sref.IsEmptyElement)
        {
            return sref.Value;
        }

        // Identifiers up to 16 give 1. Above that, each block of 32 starting at 17 counts up: 48
        // gives 31/32+1 = 1, and 49 gives 32/32+1 = 2.
        int number_channel = int.Parse(mref.SelectSingleNode(".//Member.Identifier").Value);
        if (number_channel <= 16) return 1;
        return ((number_channel - 17) / 32) + 1;
    }

    static object BuildReferenceNoMeetingMinute(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        if (v.Protocol <= ProtocolVersion.PROTOCOL_1000)
        {
            return null;
        }

        if (sref != null && !sref.IsEmptyElement)
        {
            return sref.Value;
        }

        // This gives the position inside the group numbered by BuildReferenceTMeetingMinute. Up to
        // 8 the identifier is returned itself, from 9 to 16 it is reduced by 8 (12 gives 4), and
        // from 17 it cycles through 1 to 32: 48 gives 31%32+1 = 32, and 49 gives 0+1 = 1.
        int number_channel = int.Parse(mref.SelectSingleNode(".//Member.Identifier").Value);
        if (number_channel <= 8) return number_channel;
        if (number_channel <= 16) return number_channel - 8;
        return ((number_channel - 17) % 32) + 1;
    }

    static object BuildPrepayFunctionValue(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        // No protocol check applies here. For the member with identifier 1, when a panel module
        // exists, the value is taken from that module's member named by the data element's name
        // attribute, or by the description node's text when there is no data element. If that
        // lookup finds nothing, the original element is kept. ValueAsInt throws on non-integer
        // text.
        if (mref.SelectSingleNode(".//Member.Identifier").ValueAsInt == 1 && cref != null)
        {
            string channel_is_sp = sref != null ? sref.SelectSingleNode("@name").Value : exref.Value;
            string param_type = string.Format("member[Member.Identifier='{0}']", channel_is_sp);
            XPathNavigator nav = cref.SelectSingleNode(param_type);
            if (nav != null)
                sref = nav;
        }
        if (sref != null && !sref.IsEmptyElement)
        {
            return sref.Value;
        }

        // With no value, DBNull yields an empty value element instead of omitting it.
        return DBNull.Value;
    }

    static object BuildServicesDisplayNameValue(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        // Before PROTOCOL_3000 the data value passes through unchanged: a missing element writes
        // nothing and an empty element writes an empty value.
        if (v.Protocol < ProtocolVersion.PROTOCOL_3000)
        {
            return BuildDBNullValue(exref, sref, null);
        }
        string res = null;
        if (sref != null && !sref.IsEmptyElement)
            res = sref.Value;

        // The plug limit is read from Service.Limit.Plug, falling back to Limit.Plug when the
        // first is missing or empty. An empty fallback counts as absent.
        XPathNavigator plugdef = mref.SelectSingleNode("./Service.Limit.Plug");
        if (plugdef == null || plugdef.IsEmptyElement)
        {
            plugdef = mref.SelectSingleNode("./Limit.Plug");
            if (plugdef != null && plugdef.IsEmptyElement)
                plugdef = null;
        }

        // The data value is kept only when the limit is at least 3000 and the value is non-empty.
        // For example, a limit of 2500, or no limit at all, discards the data value and lets
        // EE_Service decide.
        if (plugdef != null && plugdef.ValueAsInt >= 3000 && !string.IsNullOrEmpty(res))
            return res;


        // The EE_Service mapping sends one value to itself and another to a third constant.
        // Anything else, including a missing element, gives the last constant.
        XPathNavigator auxref = mref.SelectSingleNode("./EE_Service");
        string auxstr = auxref != null ? auxref.Value : null;
        if (auxstr == StringTable.ki(-700307450))
            return StringTable.ki(-700307450);
        if (auxstr == StringTable.ki(-700288442))
            return StringTable.ki(-700288417);
        return StringTable.ki(-700307503);
    }

    static object BuildServicesPresenceValue(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        if (v.Protocol < ProtocolVersion.PROTOCOL_3000)
        {
            return null;
        }
        string res = null;
        if (sref != null && !sref.IsEmptyElement)
            res = sref.Value;

        // A CCIFF child holding either listed value forces a fixed result, even over a data value.
        // Otherwise the data value is used, or a default when it is missing or empty.
        XPathNavigator auxref = mref.SelectSingleNode("./CCIFF");
        string auxstr = auxref != null ? auxref.Value : null;
        if (auxstr == StringTable.ki(-700307503) || auxstr == StringTable.ki(-700288417))
            return StringTable.ki(-700307490);
        return res ?? StringTable.ki(-700288221);
    }

    static object BuildCalledFlagPresenceValue(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        // Same pattern as BuildServicesPresenceValue, but gated at PROTOCOL_4005, and only one
        // CCIFF value forces the fixed result.
        if (v.Protocol < ProtocolVersion.PROTOCOL_4005)
        {
            return null;
        }

        string res = null;
        if (sref != null && !sref.IsEmptyElement)
            res = sref.Value;


        XPathNavigator auxref = mref.SelectSingleNode("./CCIFF");
        string auxstr = auxref != null ? auxref.Value : null;
        if (auxstr == StringTable.ki(-700288417))
            return StringTable.ki(-700307490);
        return res ?? StringTable.ki(-700288221);
    }

    static object BuildUserDataNamesDisplayValue(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        // Same pattern again, gated at PROTOCOL_4001, with three CCIFF values forcing the fixed
        // result.
        if (v.Protocol < ProtocolVersion.PROTOCOL_4001)
        {
            return null;
        }

        string res = null;
        if (sref != null && !sref.IsEmptyElement)
            res = sref.Value;


        XPathNavigator auxref = mref.SelectSingleNode("./CCIFF");
        string auxstr = auxref != null ? auxref.Value : null;
        if (auxstr == StringTable.ki(-700307450) || auxstr == StringTable.ki(-700307503) || auxstr == StringTable.ki(-700288417))
            return StringTable.ki(-700307490);
        return res ?? StringTable.ki(-700288221);
    }

    static object BuildCalledNamesDisplayValue(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        // There is no default: below PROTOCOL_2000, or with a missing or empty data element,
        // nothing is written.
        if (v.Protocol < ProtocolVersion.PROTOCOL_2000)
        {
            return null;
        }
        if (sref == null || sref.IsEmptyElement)
        {
            return null;
        }
        return sref.Value;
    }

    static object BuildAccessPointUserCredentialsValue(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        // From PROTOCOL_4002 onward, a missing or empty element writes the constant. Older panels
        // pass the data value through unchanged.
        return BuildValue(v, exref, mref, sref, ProtocolVersion.PROTOCOL_4002, null, StringTable.ki(-700307450));
    }

    static object BuildAccessPointServicesValue(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        // Same rule as the credentials value, with a different default constant.
        return BuildValue(v, exref, mref, sref, ProtocolVersion.PROTOCOL_4002, null, StringTable.ki(-700288221));
    }

    static object BuildLampsOnConditionValue(PanelVersion v, XPathNavigator exref, XPathNavigator mref, XPathNavigator sref, XPathNavigator cref)
    {
        if (v.Protocol < ProtocolVersion.PROTOCOL_4004)
        {
            return null;
        }

        if (sref != null && !sref.IsEmptyElement)
            return sref.Value;

        // Lamp.State.On is a child of the module node. A missing element or empty text gives the
        // first constant, and any text gives the second.
        XPathNavigator s = mref.SelectSingleNode("Lamp.State.On");
        return string.IsNullOrEmpty(s != null ? s.Value : null) ? StringTable.ki(-700307450) : StringTable.ki(-700307503);
    }
    #endregion

    // This method is the entry point
    internal void WriteDocument(IDictionary<string, string> models, ProtocolVersion maxProtocol)
    {
        // Serialize root element
        writer.WriteStartElement("export");
        writer.WriteStartAttribute("source");
        writer.WriteValue("BraleNix");
        writer.WriteEndAttribute();

        // This attribute records the maxProtocol argument, while the container filter below
        // compares against the field read from the model. The two can differ.
        writer.WriteStartAttribute("max-protocol");
        writer.WriteValue((int)maxProtocol);
        writer.WriteEndAttribute();

        // The Panel node is written first, so its constraint values appear before any container.
        IndexPresence(explorerNavigator.SelectSingleNode("//Panel", namespaceManager), models);

        foreach (XPathNavigator nav in explorerNavigator.Select("//node[@type='container']", namespaceManager))
        {
            XPathNavigator n = nav.SelectSingleNode("./@maxprotocol");
            if (n != null)
            {
                int i;
                // A maxprotocol value that is not a plain integer is read through IntegerIterator,
                // and its first item is used.
                if (!int.TryParse(n.Value, out i))
                {
                    i = (new IntegerIterator(n.Value)).First();
                }
                // Filtering applies only when the model gave a protocol above Unknown. A container
                // requiring a newer protocol is written by RemoveNode from panel data alone and
                // skips the normal path.
                if (this.maxProtocol > ProtocolVersion.Unknown && i > (int)this.maxProtocol)
                {
                    RemoveNode(nav);
                    continue;
                }
            }

            // Call the right method depending of the type
            string type = nav.SelectSingleNode("@type").Value;
            if (type == "container") BuildContainer(nav);
            else if (type == "resources") BuildResources(nav);
            else if (type == "resource") BuildResource(nav);
        }
        // Closes export. Every WriteElementStart written inside was already paired with
        // WriteElementEnd, so this end matches the root.
        writer.WriteEndElement();
    }

    #region Elements Serialization

    void BuildResource(XPathNavigator source)
    {
        // Only these two resource names write anything; any other name produces no output.
        string content = source.SelectSingleNode("@name").Value;
        switch (content)
        {
            case "Member.Model.Status":
                LoadModelStatusElements(source);
                break;
            case "Channel.Status":
                LoadChannelStatusElements(source);
                break;
        }
    }

    /// <summary>
    /// Opens a content element named after the module. Each call must be paired with
    /// WriteElementEnd, which closes whatever element is currently open.
    /// </summary>
    void WriteElementStart(string name)
    {
        writer.WriteStartElement("content");
        writer.WriteStartAttribute("name");
        writer.WriteValue(name);
        writer.WriteEndAttribute();
    }

    void WriteElementEnd()
    {
        writer.WriteEndElement();
    }

    void Write(string name, string value)
    {
        // A null value yields an empty value element, which is how DBNull results appear in the
        // output.
        writer.WriteStartElement("value");
        writer.WriteStartAttribute("name");
        writer.WriteValue(name);
        writer.WriteEndAttribute();
        if (value != null) writer.WriteValue(value);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes one content element per matching module in the model. A member named in models is
    /// written with that string verbatim, bypassing resolvers and protocol checks. reference is the
    /// first matching module in the current panel and is shared by every model module, and the
    /// model module is passed first so its values take precedence.
    /// </summary>
    void IndexPresence(XPathNavigator nav, IDictionary<string, string> models)
    {
        string name = nav.SelectSingleNode("@name").Value;
        XPathNodeIterator pathes = nav.Select(memberPath);
        string expr = string.Format("{0}.Module", name);
        XPathNavigator reference = sourceNavigator.SelectSingleNode(expr);
        foreach (XPathNavigator rootNav in modelNavigator.Select(expr))
        {
            WriteElementStart(name);
            foreach (XPathNavigator explorerReference in pathes)
            {
                string declaredName = explorerReference.Value;
                string constraint;

                // Test if a constraint has to be applied
                if (models.TryGetValue(declaredName, out constraint))
                    Write(declaredName, constraint);
                else
                    BuildValue(explorerReference, rootNav, reference);
            }
            WriteElementEnd();
        }
    }

    /// <summary>
    /// Iterates the model's modules and, for each one, finds the panel module with the same key
    /// members through BuildMemberXPath. Member values are looked up in the model module first and
    /// in the panel module second. When no panel module matches, reference is null and only model
    /// values are used.
    /// </summary>
    void BuildContainer(XPathNavigator nav)
    {
        string content = nav.SelectSingleNode("@name").Value;
        XPathNodeIterator contents = nav.Select(memberPath);
        XPathNodeIterator pathes = nav.Select(memberCompletePath);
        string expr = string.Format("{0}.Module", content);
        foreach (XPathNavigator rootNav in modelNavigator.Select(expr))
        {
            WriteElementStart(content);
            string xpath = BuildMemberXPath(content, pathes, rootNav);
            XPathNavigator reference = sourceNavigator.SelectSingleNode(xpath);
            BuildValue(contents, rootNav, reference);
            WriteElementEnd();
        }
    }

    /// <summary>
    /// The roles are reversed compared with BuildContainer: this iterates panel modules and looks
    /// up the matching model module. When none matches, values come from the panel module alone,
    /// and resolvers receive the panel module as their module node.
    /// </summary>
    void BuildResources(XPathNavigator nav)
    {
        string name = nav.SelectSingleNode("@name").Value;
        XPathNodeIterator contents = nav.Select(memberPath);
        XPathNodeIterator pathes = nav.Select(memberCompletePath);
        string expr = string.Format("{0}.Module", name);
        foreach (XPathNavigator rootNav in sourceNavigator.Select(expr))
        {
            WriteElementStart(name);
            string xpath = BuildMemberXPath(name, pathes, rootNav);
            XPathNavigator modelRoot = modelNavigator.SelectSingleNode(xpath);
            BuildValue(contents, modelRoot, rootNav);
            WriteElementEnd();
        }
    }

    /// <summary>
    /// Writes one content element per node of two fixed selections, first from panel data and then
    /// from the model. Because the model argument is null, each node is both the lookup source and
    /// the resolvers' module node.
    /// </summary>
    void LoadModelStatusElements(XPathNavigator nav)
    {
        string content = nav.SelectSingleNode("@name").Value;
        XPathNodeIterator contents = nav.Select(memberPath);
        foreach (XPathNavigator rootNav in sourceNavigator.Select(StringTable.ki(-700288660)))
        {
            WriteElementStart(content);
            BuildValue(contents, null, rootNav);
            WriteElementEnd();
        }
        foreach (XPathNavigator rootNav in modelNavigator.Select(StringTable.ki(-700288717)))
        {
            WriteElementStart(content);
            BuildValue(contents, null, rootNav);
            WriteElementEnd();
        }
    }

    /// <summary>
    /// Pairs panel modules with model modules exactly as BuildResources does, under the resource's
    /// own name.
    /// </summary>
    void LoadChannelStatusElements(XPathNavigator nav)
    {
        string content = nav.SelectSingleNode("@name").Value;
        XPathNodeIterator contents = nav.Select(memberPath);
        XPathNodeIterator pathes = nav.Select(memberCompletePath);
        string expr = string.Format("{0}.Module", content);
        foreach (XPathNavigator rootNav in sourceNavigator.Select(expr))
        {
            WriteElementStart(content);
            string xpath = BuildMemberXPath(content, pathes, rootNav);
            XPathNavigator modelRoot = modelNavigator.SelectSingleNode(xpath);
            BuildValue(contents, modelRoot, rootNav);
            WriteElementEnd();
        }
    }
    #endregion

    #region QueryModels Serialization

    /// <summary>
    /// Writes the container's modules from panel data alone. Passing null as the model node means
    /// no model lookup or model fallback happens, and resolvers see the panel module as their
    /// module node.
    /// </summary>
    private void RemoveNode(XPathNavigator nav)
    {
        string content = nav.SelectSingleNode("@name").Value;
        XPathNodeIterator contents = nav.Select(memberPath);
        string expr = string.Format("{0}.Module", content);
        foreach (XPathNavigator rootNav in sourceNavigator.Select(expr))
        {
            WriteElementStart(content);
            BuildValue(contents, null, rootNav);
            WriteElementEnd();
        }
    }
    #endregion

    #region BuildValue method

    /// <summary>
    /// Extract the value provided to explore the received panel xml data and get the extracted value
    /// </summary>
    /// <param name="source">Path to explore the meeting-minutes.xml file navigator</param>
    /// <param name="reference">xpath to explore the panel xml data navigator</param>
    void BuildValue(XPathNavigator source, XPathNavigator n, XPathNavigator reference)
    {
        // n2 is taken before the maxprotocol check can clear n. Resolvers therefore still receive
        // the model module as their module node even when its member values are ignored.
        XPathNavigator n2 = n ?? reference;
        string key = source.Value;

        // Test for optimization purpose
        XPathNavigator protocol = source.SelectSingleNode("./@maxprotocol");
        if (protocol != null)
        {
            // A member requiring a newer protocol skips the model lookup and takes its value from
            // the panel module only. int.Parse throws on non-integer text, unlike the container
            // check in WriteDocument.
            if (maxProtocol > ProtocolVersion.Unknown && int.Parse(protocol.Value) > (int)maxProtocol)
                n = null;
        }

        string expr = string.Format("member[Member.Identifier='{0}']", key);
        // The lookup order is model module first, panel module second. For example, a member
        // present in both is written with the model's text.
        XPathNavigator sourceRef = n != null ? n.SelectSingleNode(expr) : null;
        if (sourceRef == null && reference != null)
            sourceRef = reference.SelectSingleNode(expr);

        XPathNavigator type = source.SelectSingleNode(@"@type");
        string value = type != null ? type.Value : null;
        ValueResolver extract;
        if (value == null || !extractors.TryGetValue(value, out extract))
            extract = BuildCounterValue;

        // A null result writes nothing, DBNull writes an empty value element, and any other object
        // is written through ToString, so an int 30 becomes "30".
        var v = extract(version, source, n2, sourceRef, reference);

        // Serialize result as needed.
        if (v != null)
        {
            if (v == DBNull.Value)
                Write(key, null);
            else if (v != null)
                Write(key, v.ToString());
        }
    }

    void BuildValue(XPathNodeIterator sources, XPathNavigator n, XPathNavigator reference)
    {
        // Resolves every member of the iterator against the same module pair, in document order.
        foreach (XPathNavigator nav in sources)
        {
            BuildValue(nav, n, reference);
        }
    }
    #endregion
}

/*
 * Loads an XML configuration document, selects entry nodes with a namespace-qualified XPath, and
 * hands them out one at a time as a name plus parallel arrays of numbers and texts. IsEnabled
 * filters nodes and their children against the loader context's explicit flag, defined classes and
 * variant. Each entry's type attribute decides how its children become number/text pairs:
 * location-based numbering through the location parser, numeric ranges, plain texts, or texts
 * formatted with an attribute value. Every form except the plain one passes child texts through
 * getText. A hash of the whole document is computed once at load time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;

internal sealed partial class XmlConfigLoader
{
    private readonly IUdFailureLog log;
    private readonly XmlNodeList nodes;
    /// <summary>
    /// Position of the next candidate node. Only NextNode advances it, so entries are read forward
    /// once and cannot be restarted.
    /// </summary>
    private int nodeIndex;
    private readonly XmlLocationParser locationParser;
    private readonly GetTextDelegate getText;
    private readonly Guid hash;
    private readonly ILoaderContext context;

    internal XmlConfigLoader(IUdFailureLog log, Stream stream, ILoaderContext context, XmlLocationParser locationParser, GetTextDelegate getText, string namespaceUri)
    {
        this.log = log;
        this.locationParser = locationParser;
        XmlDocument document = new XmlDocument();
        // With no XmlResolver, loading does not fetch external entities or DTDs.
        document.XmlResolver = null;
        document.Load(stream);
        // The hash covers the whole loaded document, including nodes that IsEnabled later filters
        // out.
        hash = UdHash.CalculateXmlDocumentHash(document);
        XmlElement root = document.DocumentElement;
        XmlNamespaceManager namespaces = new XmlNamespaceManager(document.NameTable);
        namespaces.AddNamespace(StringTable.Get(-649238063), namespaceUri);
        nodes = root.SelectNodes(StringTable.Get(-649232767), namespaces);
        // Without a text delegate, texts pass through unchanged.
        this.getText = getText ?? new GetTextDelegate(Identity);
        this.context = context;
    }

    internal Guid Hash()
    {
        return hash;
    }

    private static string Identity(string text)
    {
        return text;
    }

    private bool IsEnabled(XmlNode node)
    {
        XmlNode attribute = node.Attributes.GetNamedItem(StringTable.Get(-649232725));
        string mode = attribute != null ? attribute.Value : null;
        // A node is disabled when its mode attribute equals the string chosen for the current
        // explicit setting.
        if (StringComparer.Ordinal.Equals(mode, context.GetExplicit() ? StringTable.Get(-649238565) : StringTable.Get(-649239298)))
        {
            return false;
        }
        // Class and variant conditions are checked only in explicit mode; otherwise every node
        // that passes the mode check is enabled.
        if (context.GetExplicit())
        {
            attribute = node.Attributes.GetNamedItem(StringTable.Get(-649237514));
            if (attribute != null)
            {
                string className = attribute.Value;
                // With the marker prefix, one character is dropped and the node is kept only when
                // that class is not defined.
                bool defined = className.StartsWith(StringTable.Get(-649235883))
                    ? !context.IsClassDefined(className.Substring(1))
                    : context.IsClassDefined(className);
                if (!defined)
                {
                    return false;
                }
            }
            attribute = node.Attributes.GetNamedItem(StringTable.Get(-649233238));
            if (attribute != null)
            {
                string variants = attribute.Value;
                bool negated = variants.StartsWith(StringTable.Get(-649235883));
                if (negated)
                {
                    variants = variants.Substring(1);
                }
                int variant = context.GetVariant();
                int minimum;
                // A plain integer acts as a minimum, so 3 keeps the node for variants 3 and up;
                // any other value is parsed as an IntegerIterator and tested for membership. The
                // negation prefix flips the outcome, so variant 5 against a negated 3 disables the
                // node.
                bool matches = int.TryParse(variants, out minimum) ? variant >= minimum : new IntegerIterator(variants).Contains(variant);
                if (negated ? matches : !matches)
                {
                    return false;
                }
            }
        }
        return true;
    }

    private XmlNode NextNode()
    {
        while (nodeIndex < nodes.Count)
        {
            // The index advances before the check, so a disabled node is passed over for good.
            XmlNode node = nodes[nodeIndex++];
            if (IsEnabled(node))
            {
                return node;
            }
        }
        return null;
    }

    internal bool TryGetEntries(out string name, out string[] texts, out int[] numbers)
    {
        XmlNode node = NextNode();
        // A null node means no enabled nodes remain.
        if (node == null)
        {
            name = null;
            texts = null;
            numbers = null;
            return false;
        }
        XmlNode nameAttribute = node.Attributes.GetNamedItem(StringTable.Get(-649235344));
        // A false result here does not mean the list is exhausted: nodeIndex has already moved
        // past this node, so a later call continues with the next one.
        if (nameAttribute == null)
        {
            name = null;
            texts = null;
            numbers = null;
            return false;
        }
        XmlNode typeAttribute = node.Attributes.GetNamedItem(StringTable.Get(-649232732));
        string type = typeAttribute != null ? typeAttribute.Value : null;
        name = nameAttribute.Value;
        XmlNodeList children = node.ChildNodes;
        if (children == null)
        {
            name = null;
            texts = null;
            numbers = null;
            return false;
        }
        try
        {
            IList<KeyValuePair<int, string>> entries;
            // The type attribute selects how children are read; a missing or unrecognized type
            // falls through to the formatted form.
            if (type == StringTable.Get(-649232719))
            {
                entries = ReadLocationEntries(locationParser.Get(StringTable.Get(-649232719)), children);
            }
            else if (type == StringTable.Get(-649232690))
            {
                entries = ReadLocationEntries(locationParser.Get(StringTable.Get(-649232690)), children);
            }
            else if (type == StringTable.Get(-649235395))
            {
                entries = ReadRangeEntries(children);
            }
            else if (type == StringTable.Get(-649232679))
            {
                entries = ReadPlainEntries(children);
            }
            else
            {
                entries = ReadFormattedEntries(children);
            }
            // The range and location readers return null for unusable content, and that becomes a
            // false result.
            if (entries == null)
            {
                name = null;
                texts = null;
                numbers = null;
                return false;
            }
            // Splits the pairs into two parallel arrays, so texts[i] belongs to numbers[i].
            int count = entries.Count;
            texts = new string[count];
            numbers = new int[count];
            for (int index = 0; index < count; index++)
            {
                numbers[index] = entries[index].Key;
                texts[index] = entries[index].Value;
            }
            return true;
        }
        catch (Exception ex)
        {
            // Any exception while reading children, such as a missing number attribute or a
            // non-numeric value, is logged with the entry name when logging is on. The name was
            // set before the try block, so it is available for the message.
            if (log.LogOn)
            {
                log.Write(string.Format(StringTable.Get(-649232683), name, ex));
            }
            name = null;
            texts = null;
            numbers = null;
            return false;
        }
    }

    private IList<KeyValuePair<int, string>> ReadFormattedEntries(XmlNodeList children)
    {
        List<KeyValuePair<int, string>> entries = new List<KeyValuePair<int, string>>();
        foreach (XmlNode child in children)
        {
            if (IsEnabled(child))
            {
                XmlNode numberAttribute = child.Attributes.GetNamedItem(StringTable.Get(-649232615));
                XmlNode formatAttribute = child.Attributes.GetNamedItem(StringTable.Get(-649235395));
                // The number attribute is required; when it is missing, the resulting exception is
                // caught in TryGetEntries.
                int number = Convert.ToInt32(numberAttribute.Value, CultureInfo.InvariantCulture);
                string text = getText.Invoke(child.InnerText);
                // The format attribute value fills placeholder {0} of the text; for example, text
                // "Zone {0}" with value "A" gives "Zone A".
                string value = formatAttribute != null ? string.Format(text, formatAttribute.Value) : text;
                entries.Add(new KeyValuePair<int, string>(number, value));
            }
        }
        return entries;
    }

    private IList<KeyValuePair<int, string>> ReadPlainEntries(XmlNodeList children)
    {
        List<KeyValuePair<int, string>> entries = new List<KeyValuePair<int, string>>();
        foreach (XmlNode child in children)
        {
            if (IsEnabled(child))
            {
                // Plain entries keep their inner text exactly as it is, without getText or
                // formatting.
                int number = Convert.ToInt32(child.Attributes.GetNamedItem(StringTable.Get(-649232615)).Value, CultureInfo.InvariantCulture);
                entries.Add(new KeyValuePair<int, string>(number, child.InnerText));
            }
        }
        return entries;
    }

    private IList<KeyValuePair<int, string>> ReadRangeEntries(XmlNodeList children)
    {
        List<KeyValuePair<int, string>> entries = new List<KeyValuePair<int, string>>();
        foreach (XmlNode child in children)
        {
            // A child with no attributes makes the whole range entry unusable, even if valid
            // children came before it.
            if (child.Attributes.Count == 0)
            {
                return null;
            }
            if (IsEnabled(child))
            {
                XmlNode fromAttribute = child.Attributes.GetNamedItem(StringTable.Get(-649232615));
                XmlNode toAttribute = child.Attributes.GetNamedItem(StringTable.Get(-649232598));
                int from = Convert.ToInt32(fromAttribute.Value);
                // Without an end attribute, the range covers only the start number. For example,
                // from 5 to 7 yields three entries, 5, 6 and 7, each formatted from the number and
                // the text.
                int to = toAttribute != null ? Convert.ToInt32(toAttribute.Value) : from;
                getText.Invoke(child.InnerText);
                for (int number = from; number <= to; number++)
                {
                    string text = getText.Invoke(child.InnerText);
                    entries.Add(new KeyValuePair<int, string>(number, string.Format(StringTable.Get(-649239836), number, text)));
                }
            }
        }
        return entries;
    }

    /// <summary>
    /// Looks up each number of a child's range both in the locations expanded per device and in the
    /// device-less locations, then formats the text with the device and item numbers or with the
    /// item number alone.
    /// </summary>
    private IList<KeyValuePair<int, string>> ReadLocationEntries(DeviceLocation[] locations, XmlNodeList children)
    {
        List<KeyValuePair<int, string>> entries = new List<KeyValuePair<int, string>>();
        foreach (XmlNode child in children)
        {
            if (IsEnabled(child))
            {
                XmlNode fromAttribute = child.Attributes.GetNamedItem(StringTable.Get(-649232615));
                XmlNode toAttribute = child.Attributes.GetNamedItem(StringTable.Get(-649232598));
                int from = Convert.ToInt32(fromAttribute.Value);
                int to = toAttribute != null ? Convert.ToInt32(toAttribute.Value) : from;
                string text = getText.Invoke(child.InnerText);
                for (int number = from; number <= to; number++)
                {
                    int deviceNo, itemNo;
                    bool deviceFound = TryFindLocation(ExpandLocations(locations), number, out deviceNo, out itemNo);
                    int plainDeviceNo, plainItemNo;
                    bool plainFound = TryFindLocation(PlainLocations(locations), number, out plainDeviceNo, out plainItemNo);
                    string deviceText = null;
                    string plainText = null;
                    if (deviceFound)
                    {
                        // In the device form, {0} is the device number and {1} is the item number.
                        deviceText = string.Format(text, deviceNo, itemNo);
                    }
                    if (plainFound)
                    {
                        try
                        {
                            plainText = string.Format(text, plainItemNo);
                        }
                        catch (FormatException)
                        {
                            plainText = null;
                            plainFound = false;
                        }
                    }
                    if (deviceFound | plainFound)
                    {
                        // When both forms succeed, the plain text wins; a number found in neither
                        // location set is left out.
                        entries.Add(new KeyValuePair<int, string>(number, plainText ?? deviceText));
                    }
                }
            }
        }
        // An empty result is treated as unusable and reported as null.
        if (entries.Count <= 0)
        {
            return null;
        }
        return entries;
    }

    private static bool TryFindLocation(IEnumerable<DeviceLocation> locations, int number, out int deviceNo, out int itemNo)
    {
        foreach (DeviceLocation location in locations)
        {
            // Matches the half-open range [StartGlobalNo, StartGlobalNo + ItemsCount). Item
            // numbers count from 1 and are shifted by SecondGlobalNo; for example, start 100, 8
            // items, offset 8 and number 103 give item 12.
            if (number >= location.StartGlobalNo && number < location.StartGlobalNo + location.ItemsCount)
            {
                // A location without a positive device number reports device -1.
                deviceNo = location.DeviceNo > 0 ? location.DeviceNo : -1;
                itemNo = number - location.StartGlobalNo + 1 + location.SecondGlobalNo;
                return true;
            }
        }
        deviceNo = -1;
        itemNo = -1;
        return false;
    }

    private static IEnumerable<DeviceLocation> ExpandLocations(DeviceLocation[] locations)
    {
        foreach (DeviceLocation location in locations)
        {
            // Locations with a DeviceNo of 0 or less produce nothing here; PlainLocations covers
            // them instead.
            for (int deviceNo = 1; deviceNo <= location.DeviceNo; deviceNo++)
            {
                // Each device gets its own block of ItemsCount numbers after the previous device's
                // block, so start 100 with 8 items puts device 2 at 108.
                yield return new DeviceLocation(location.Location, deviceNo, location.ItemsCount, (deviceNo - 1) * location.ItemsCount + location.StartGlobalNo, 0);
                if (location.SecondGlobalNo > 0)
                {
                    // The second block, present when SecondGlobalNo is positive, starts from
                    // SecondGlobalNo in the same way and passes ItemsCount as its offset, so its
                    // items are numbered 9 to 16 for 8 items.
                    yield return new DeviceLocation(location.Location, deviceNo, location.ItemsCount, (deviceNo - 1) * location.ItemsCount + location.SecondGlobalNo, location.ItemsCount);
                }
            }
        }
    }

    private static IEnumerable<DeviceLocation> PlainLocations(DeviceLocation[] locations)
    {
        return locations.Where(IsPlainLocation);
    }

    /// <summary>
    /// A location without devices (device number 0) numbers its items directly from its start.
    /// </summary>
    private static bool IsPlainLocation(DeviceLocation location)
    {
        return location.DeviceNo == 0;
    }
}

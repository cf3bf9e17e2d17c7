/*
 * Reads module templates from an XML stream and builds, for each template's GUID attribute, an
 * array of device locations taken from the attributes of its child elements. All parsing happens
 * in the constructor, and numeric attributes are turned into integers by the caller's converter.
 * GetGuid yields a key combining a hash of the loaded document with one derived from the
 * converter; it is computed on the first call and cached after that. Get hands out copies of the
 * stored arrays by GUID string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ZalvaRel.Configuration;

public sealed class XmlLocationParser
{
    private readonly IDictionary<string, DeviceLocation[]> items = new Dictionary<string, DeviceLocation[]>();
    private Func<Guid> getKey;

    public XmlLocationParser(Stream dataStream, string nameSpace, Func<string, int> converter)
    {
        var doc = new XmlDocument();
        doc.Load(dataStream);

        // Nothing is hashed here; the lambda keeps the document so the key is computed only if
        // GetGuid is called.
        getKey = () => GetGuid(doc, converter);

        var docEl = doc.DocumentElement;
        if (docEl is not null)
        {
            var tableMgr = new XmlNamespaceManager(doc.NameTable);
            // XPath needs a prefix to match namespaced elements, so templates outside the caller's
            // namespace are not found; "//" matches them at any depth.
            tableMgr.AddNamespace("x", nameSpace);

            foreach (var node in docEl.SelectNodes("//x:ModuleTemplate", tableMgr))
            {
                if (node is not XmlNode node1)
                {
                    continue;
                }
            
                // Templates without a GUID attribute are skipped, and a later template with the
                // same GUID replaces the earlier entry.
                var key = node1.Attributes?.GetNamedItem("GUID");
                if (key is null)
                {
                    continue;
                }
            
                var locations = new List<DeviceLocation>();
                
                foreach (var childNode in node1.ChildNodes)
                {
                    // Text, comment and whitespace nodes are skipped, so each element child yields
                    // exactly one location.
                    if (childNode is not XmlElement childNode1)
                    {
                        continue;
                    }
                
                    // Attributes missing from an element leave these defaults in place.
                    var location = ELocation.liPanel;
                    var down = 0;
                    var right = 0;
                    var startIndex = 0;
                    var subPanel = 0;
                    string v;
                    string n;

                    foreach (XmlNode attrNode in childNode1.Attributes)
                    {
                        v = attrNode.InnerText;
                        n = attrNode.Name;
                        
                        switch (n)
                        {
                            case "Location":
                                // IsDefined with a string matches declared names case-sensitively,
                                // so an unknown name falls back to liPanel instead of making Parse
                                // throw.
                                location = (Enum.IsDefined(typeof(ELocation), v))
                                    ? (ELocation) Enum.Parse(typeof(ELocation), v)
                                    : ELocation.liPanel;
                                break;
                            case "Down":
                                // Any exception from the converter propagates out of the
                                // constructor.
                                down = converter(v);
                                break;
                            case "StartIndex":
                                right = converter(v);
                                break;
                            case "SortKey":
                                startIndex = converter(v);
                                break;
                            case "SubPanel":
                                subPanel = converter(v);
                                break;
                        }
                    }
            
                    locations.Add(new DeviceLocation(location, down, right, startIndex, subPanel));
                }
                
                //add to dictionary
                items[key.Value] = locations.ToArray();
            }
        }
    }

    internal Guid GetGuid()
    {
        return getKey();
    }
    
    private Guid GetGuid(XmlDocument document, Func<string,int> converter)
    {
        var fileHash = UdHash.CalculateXmlDocumentHash(document);
        // The converter's delegate type GUID and hash code feed the key, so it depends on both the
        // document and the converter passed in.
        var converterHash = UdHash.CreateGuidFromName(converter.GetType().GUID, converter.GetHashCode().ToString());
        var ret = UdHash.CalculateAggregateHash(fileHash, converterHash);
        // Replacing getKey caches the result, so later calls return the same Guid without
        // rehashing.
        getKey = () => ret;
        return ret;
    }

    /// <summary>
    /// get the device locations for a module template key
    /// </summary>
    /// <param name="key"></param>
    /// <returns>null if the key was not found</returns>
    public DeviceLocation[] Get(string key)
    {
        // A null key makes the dictionary throw ArgumentNullException.
        if (items.TryGetValue(key, out var locs))
        {
            // Cloning keeps callers from replacing or reordering entries in the stored array.
            return locs is null ? null : (DeviceLocation[])locs.Clone();
        }
        return null;
    }
}

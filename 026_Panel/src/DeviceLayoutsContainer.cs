/*
 * Gathers device status messages for several device specs read from XML. Each spec contributes
 * only those addresses from the current iterator that it includes. Collect works on a clone of the
 * context so that replacing its iterator leaves the caller's context alone. It builds an address
 * list per spec, asks that spec's table for statuses, and merges them so that the first spec to
 * report a key keeps it. ConfigEntry2 holds a name, an index, a start and an optional span read
 * from another node's attributes, next to a static map from resolved keys to CLR types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Ace;
using Classic.Panel;

sealed partial class DeviceMessageCollector
{
    private readonly List<DeviceSpec> mySpecs;

    public DeviceMessageCollector()
    {
        mySpecs = new List<DeviceSpec>();
    }

    public void AddEntry(XmlNode node)
    {
        DeviceSpec spec = new DeviceSpec(node);
        mySpecs.Add(spec);
    }

    public Dictionary<int, IMessage> Collect(ExecutionContext context, DeviceNames names)
    {
        Dictionary<int, IMessage> deviceStatus = new Dictionary<int, IMessage>();
        // One clone is made and reused for every spec, each of which simply replaces its iterator.
        ExecutionContext deviceContext = context.Clone();
        foreach (var spec in mySpecs)
        {
            // Every address the spec includes is turned to text and joined with the resolved
            // separator. IntegerIterator then parses the text back, splitting on ',' and ':'. An
            // empty result means the spec has nothing to query and is skipped.
            string addressString = string.Join(StringResolver.ResolveString(-296945583), context.GetIterator().Where(i => spec.Includes(i)).Select(i => i.ToString()).ToArray());
            if (string.IsNullOrWhiteSpace(addressString))
            {
                continue;
            }
            deviceContext.SetIterator(new ZalvaRel.IntegerIterator(addressString, ',', ':'));
            var dict = spec.GetTable(names).GetDeviceStatus(deviceContext);
            MergeDictionaries(deviceStatus, dict);
        }
        return deviceStatus;
    } // Collect

    void MergeDictionaries(Dictionary<int, IMessage> result, Dictionary<int, IMessage> merge)
    {
        foreach (int key in merge.Keys)
        {
            // The merge is first wins: a key already collected from an earlier spec is never
            // replaced by a later one.
            if (!result.ContainsKey(key))
            {
                result.Add(key, merge[key]);
            }
        }
    } // MergeDictionaries

    private sealed partial class DeviceSpec
    {
        private string myName;
        private string myLineXpath;
        private string myAddressType;
        private int myOutDevice;
        private int myInDevice;

        public DeviceSpec(XmlNode node)
        {
            // All five attributes are required. A missing one yields a null attribute and throws
            // on .Value, and the last two must parse as int.
            SetName(node.Attributes[StringResolver.ResolveString(-296959442)].Value);
            SetLineXpath(node.Attributes[StringResolver.ResolveString(-296957328)].Value);
            SetAddressType(node.Attributes[StringResolver.ResolveString(-296956930)].Value);

            SetOutDevice(int.Parse(node.Attributes[StringResolver.ResolveString(-296956970)].Value));
            SetInDevice(int.Parse(node.Attributes[StringResolver.ResolveString(-296957140)].Value));
        }
    } // DeviceSpec
} // DeviceMessageCollector

class ConfigEntry2
{
    string myName;
    int myIndex;
    int myStart;
    int mySpan;

    public ConfigEntry2(XmlNode node)
    {
        myName = node.Attributes[StringResolver.ResolveString(-296959442)].Value;

        myIndex = int.Parse(node.Attributes[StringResolver.ResolveString(-296956970)].Value);
        myStart = int.Parse(node.Attributes[StringResolver.ResolveString(-296957140)].Value);

        // Only the span is optional and defaults to 0. The cast requires an element node, and any
        // other node type throws here.
        if (((XmlElement)node).HasAttribute(StringResolver.ResolveString(-296956942)))
        {
            mySpan = int.Parse(node.Attributes[StringResolver.ResolveString(-296956942)].Value);
        }
        else
        {
            mySpan = 0;
        }
    }

    internal static Dictionary<string, Type> TypeMap = new Dictionary<string, Type>() 
    {
        {StringResolver.ResolveString(-296947629), typeof(Int32)},
        {StringResolver.ResolveString(-296957150), typeof(Boolean)},
        {StringResolver.ResolveString(-296947971), typeof(String)},
        {StringResolver.ResolveString(-296948055), typeof(Char[])}
    };

    public string Name()
    {
        return myName;
    }

    public int Index()
    {
        return myIndex;
    }

    public int Start()
    {
        return myStart;
    }

    public int Span()
    {
        return mySpan;
    }
} // ConfigEntry2

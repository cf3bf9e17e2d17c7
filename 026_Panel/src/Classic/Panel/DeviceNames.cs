/*
 * Keeps an ordered list of request rules, each built from an XML element carrying a device name
 * and a property name/value pair, and picks the first rule whose IsOfType test passes. GetRequest
 * tests the custom buffer data alone and returns that rule's device name. GetResponse also passes
 * the message and returns the message's own Info.Id. Both return null when no rule matches, and
 * rules are tried in the order Add received them.
 */
using System.Collections.Generic;
using System.Xml;
using Ace;

namespace Classic.Panel
{
    public partial class DeviceNames
    {
        readonly List<RequestRule> _names;

        public DeviceNames()
        {
            _names = new List<RequestRule>();
        }
            
        public void Add(XmlNode node)
        {
            // All three attributes must be present; for a missing one the indexer yields null and
            // reading Value throws.
            string deviceName = node.Attributes[StringResolver.ResolveString(-296957314)].Value;
            string devicePropertyName = node.Attributes[StringResolver.ResolveString(-296957328)].Value;
            string devicePropertyValue = node.Attributes[StringResolver.ResolveString(-296957373)].Value;

            RequestRule dev = new RequestRule(deviceName, devicePropertyName, devicePropertyValue);
            _names.Add(dev);
        }

        public string GetRequest(Dictionary<string, object> customBufferData)
        {
            foreach (RequestRule name in _names)
            {
                if (name.IsOfType(customBufferData, null))
                {
                    return name.GetDeviceName();
                }
            }

            return null;
        }

        public string GetResponse(Dictionary<string, object> customBufferData, IMessage msg)
        {
            foreach (RequestRule name in _names)
            {
                if (name.IsOfType(customBufferData, msg))
                {
                    return msg.Info.Id;
                }
            }

            return null;
        }

        private sealed partial class RequestRule
        {
            private string _name;
            private string _propertyName;
            private string _propertyValue;

            public RequestRule(string name, string propertyName, string propertyValue)
            {
                SetName(name);
                SetPropertyName(propertyName);
                SetPropertyValue(propertyValue);
            }
        }
    }
}

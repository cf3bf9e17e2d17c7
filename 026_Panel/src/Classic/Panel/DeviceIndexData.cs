/*
 * Holds naming data for a device index, read once from the attributes of one XML element: a name,
 * a SQL name and a message property name. DevicePropertyData.IsEnable reads that property from
 * slot 0 as an int when a state rule refers to it. Unmatched attributes are ignored and absent
 * ones leave the value null. The setters are private, so the values do not change after
 * construction.
 */
using System.Xml;

namespace Classic.Panel
{
    public class DeviceIndexData
    {
        private string _name;
        private string _sqlName;
        private string _propertyName;

        public DeviceIndexData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                string attrName = attr.Name;
                if (attrName == StringResolver.ResolveString(-296959442))
                {
                    SetName(attr.Value);
                }
                else if (attrName == StringResolver.ResolveString(-296957245))
                {
                    SetSQLName(attr.Value);
                }
                else if (attrName == StringResolver.ResolveString(-296946758))
                {
                    SetPropertyName(attr.Value);
                }
            }
        }

        public string Name
        {
            get { return _name; }
        }

        private void SetName(string value)
        {
            _name = value;
        }

        public string SQLName
        {
            get { return _sqlName; }
        }

        private void SetSQLName(string value)
        {
            _sqlName = value;
        }

        public string PropertyName
        {
            get { return _propertyName; }
        }

        private void SetPropertyName(string value)
        {
            _propertyName = value;
        }
    }
}

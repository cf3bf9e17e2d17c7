/*
 * Turns the attributes of one XML element into a rule that decides from a single value whether a
 * property counts as enabled. The constructor fills in the rule and falls back to a resolved
 * default comparison type and operator when attributes are missing. Check tests the value against
 * each comma-separated entry of the condition. It returns the inverse of the default flag on the
 * first match and the default flag otherwise. DevicePropertyData builds one of these for each
 * state child element and evaluates it through IsEnable.
 */
using System;
using System.Xml;

namespace Classic.Panel.Connection.Connection
{
    public class DevicePropertyDataState
    {
        /// <summary>
        /// Result when no condition entry matches; a match returns its inverse, so one rule can
        /// express either enable-on-match or disable-on-match.
        /// </summary>
        private readonly bool _default;
        private readonly string _condition;
        private readonly string _comparison;
        private readonly string _comparisonType;
        private string _stateProperty;

        public DevicePropertyDataState(XmlNode node, bool defaultValue)
        {
            _default = defaultValue;
            _comparisonType = StringResolver.ResolveString(-296947629);
            _comparison = StringResolver.ResolveString(-296946775);

            // Attributes that match none of the four resolved names are ignored; XML allows each
            // attribute name only once per element, so no field is set twice.
            foreach (XmlAttribute attr in node.Attributes)
            {
                string attrName = attr.Name;
                if (attrName == StringResolver.ResolveString(-296946758))
                {
                    SetPropertyName(attr.Value);
                }
                else if (attrName == StringResolver.ResolveString(-296946803))
                {
                    _condition = attr.Value;
                }
                else if (attrName == StringResolver.ResolveString(-296947773))
                {
                    _comparisonType = attr.Value;
                }
                else if (attrName == StringResolver.ResolveString(-296946815))
                {
                    _comparison = attr.Value;
                }
            }
        }

        public string PropertyName
        {
            get { return _stateProperty; }
        }

        private void SetPropertyName(string value)
        {
            _stateProperty = value;
        }

        /// <summary>
        /// Each entry is parsed according to the comparison type and compared with value, which
        /// must unbox to exactly int or bool to match that branch. For example, condition "1,3" on
        /// the integer equality branch returns !_default for value 3 once the first entry fails. An
        /// operator the branch does not know returns _default at once, without trying later
        /// entries. A comparison type matching neither branch runs past every entry to _default.
        /// </summary>
        public bool Check(object value)
        {
            foreach (string item in _condition.Split(new[] { ',' }))
            {
                if (_comparisonType == StringResolver.ResolveString(-296947629))
                {
                    if (_comparison == StringResolver.ResolveString(-296946775))
                    {
                        if (int.Parse(item) == (int)value)
                        {
                            return !_default;
                        }
                    }
                    else if (_comparison == StringResolver.ResolveString(-296946716))
                    {
                        // Less-than branch: matches when value is below the entry, so with entries
                        // "5,10" a value of 7 fails the first entry and matches the second.
                        if ((int)value < int.Parse(item))
                        {
                            return !_default;
                        }
                    }
                    else
                    {
                        return _default;
                    }
                }
                else if (_comparisonType == StringResolver.ResolveString(-296946799))
                {
                    if (_comparison == StringResolver.ResolveString(-296946775))
                    {
                        if (bool.Parse(item) == (bool)value)
                        {
                            return !_default;
                        }
                    }
                    else
                    {
                        return _default;
                    }
                }
            }

            return _default;
        }
    }
}

/*
 * Describes one device property mapped between a message and SQL storage, configured from an XML
 * element whose name gives the property type and whose attributes give names, index, null
 * placeholder and flags. GetPropertyValue reads the value by DrvPropertyName, turning null into
 * the parsed placeholder and, when flagged, encrypting strings through the cipher.
 * SetPropertyValue goes the other way: it coerces the value to the property type and can decrypt
 * through the cipher. IsEnable consults an optional state rule, read either from the index
 * property or from another property in the same list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Ace;
using Classic.Panel.Connection.Connection;
using UdPluginApi.Utilities;

namespace Classic.Panel
{
    public class DevicePropertyData
    {
        private string _propertyTypeName;
        private string _name;
        private string _sqlName;
        private string _request;
        private string _propertyName;
        private string _nullValue;
        /// <summary>
        /// Together with _defaultIndex, chooses the message slot: the index attribute sets both,
        /// while a second resolved attribute sets only the flag, pinning reads to Index, which
        /// stays 0 unless an index attribute is also present.
        /// </summary>
        private int _index;
        private bool _defaultIndex;
        private bool _encrypted;
        private DevicePropertyDataState _state;
        private string _drvPropertyName;
        public DevicePropertyData(XmlNode node)
        {
            // Defaults are applied before the attributes so any attribute present overrides them;
            // the element name itself becomes the type name used as the ConfigEntry2.TypeMap key.
            SetState(null);
            SetPropertyTypeName(node.Name);
            SetIndex(0);
            SetDrvPropertyName(string.Empty);
            SetDefaultIndex(false);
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
                else if (attrName == StringResolver.ResolveString(-296957314))
                {
                    SetRequestName(attr.Value);
                }
                else if (attrName == StringResolver.ResolveString(-296946758))
                {
                    SetPropertyName(attr.Value);
                }
                else if (attrName == StringResolver.ResolveString(-296954456))
                {
                    SetNullValue(attr.Value);
                }
                else if (attrName == StringResolver.ResolveString(-296956930))
                {
                    SetIndex(int.Parse(attr.Value));
                    SetDefaultIndex(true);
                }
                else if (attrName == StringResolver.ResolveString(-296954440))
                {
                    SetDrvPropertyName(attr.Value);
                }
                else if (attrName == StringResolver.ResolveString(-296954486))
                {
                    SetDefaultIndex(true);
                }
                else if (attrName == StringResolver.ResolveString(-296954468))
                {
                    SetEncrypted(true);
                }
            }
            // If there are several state children, the last one wins. One child name builds a rule
            // defaulting to false, so a match enables; the other builds a rule defaulting to true,
            // so a match disables.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                string childName = childNode.Name;
                if (childName == StringResolver.ResolveString(-296954388))
                {
                    SetState(new DevicePropertyDataState(childNode, false));
                }
                else if (childName == StringResolver.ResolveString(-296954399))
                {
                    SetState(new DevicePropertyDataState(childNode, true));
                }
            }
            // Without an explicit driver name, the message is accessed by PropertyName; this runs
            // after all attributes so it sees the final PropertyName.
            if (string.IsNullOrEmpty(DrvPropertyName))
            {
                SetDrvPropertyName(PropertyName);
            }
        }

        public string PropertyTypeName
        {
            get { return _propertyTypeName; }
        }

        private void SetPropertyTypeName(string value)
        {
            _propertyTypeName = value;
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

        public string RequestName
        {
            get { return _request; }
        }

        private void SetRequestName(string value)
        {
            _request = value;
        }

        public string PropertyName
        {
            get { return _propertyName; }
        }

        private void SetPropertyName(string value)
        {
            _propertyName = value;
        }

        public string NullValue
        {
            get { return _nullValue; }
        }

        private void SetNullValue(string value)
        {
            this._nullValue = value;
        }

        public int Index
        {
            get { return _index; }
        }

        private void SetIndex(int value)
        {
            this._index = value;
        }

        public bool DefaultIndex
        {
            get { return _defaultIndex; }
        }

        private void SetDefaultIndex(bool value)
        {
            this._defaultIndex = value;
        }

        public bool Encrypted
        {
            get { return _encrypted; }
        }

        private void SetEncrypted(bool value)
        {
            _encrypted = value;
        }

        public DevicePropertyDataState DeviceState
        {
            get { return _state; }
        }

        private void SetState(DevicePropertyDataState value)
        {
            _state = value;
        }

        public string DrvPropertyName
        {
            get { return _drvPropertyName; }
        }

        private void SetDrvPropertyName(string value)
        {
            _drvPropertyName = value;
        }
        /// <summary>
        /// With no state rule the property is always enabled. When the rule names the index
        /// property, that value is read from slot 0 as int. Otherwise the named property is looked
        /// up in properties and read through its GetPropertyValue, so a null placeholder or
        /// encryption on it applies before Check sees the value.
        /// </summary>
        public bool IsEnable(IUdPocketCipher pocketCipher, List<DevicePropertyData> properties, IMessage msg, DeviceIndexData index)
        {
            if (DeviceState == null)
            {
                return true;
            }

            if (index.PropertyName == DeviceState.PropertyName)
            {
                return DeviceState.Check(msg.GetProperty(index.PropertyName, 0, typeof(int)));
            }
            DevicePropertyData data = properties.Find((DevicePropertyData pdata) => pdata.PropertyName == DeviceState.PropertyName);
            return DeviceState.Check(data.GetPropertyValue(pocketCipher, msg));
        }

        public object GetPropertyValue(IUdPocketCipher pocketCipher, IMessage msg)
        {
            return GetPropertyValue(pocketCipher, msg, 0);
        }
        
        /// <summary>
        /// The target type is looked up in ConfigEntry2.TypeMap by PropertyTypeName; with
        /// DefaultIndex set, the fixed Index replaces the index argument.
        /// </summary>
        public object GetPropertyValue(IUdPocketCipher pocketCipher, IMessage msg, int index)
        {
            object propData = null;
            try
            {
                if (!DefaultIndex)
                {
                    propData = msg.GetProperty(DrvPropertyName, index, ConfigEntry2.TypeMap[PropertyTypeName]);
                }
                else
                {
                    propData = msg.GetProperty(DrvPropertyName, Index, ConfigEntry2.TypeMap[PropertyTypeName]);
                }
                // A null read becomes the placeholder parsed as int, so placeholder "-1" yields
                // -1; with no placeholder, null is returned. Encryption applies only to non-null
                // values: an empty string or a non-string becomes DBNull.Value, and any other
                // string becomes the cipher's output.
                if (propData == null)
                {
                    if (!string.IsNullOrEmpty(NullValue))
                    {
                        propData = int.Parse(NullValue);
                    }
                }
                else if (Encrypted)
                {
                    string data = propData as string;
                    object encryptValue;
                    if (string.IsNullOrEmpty(data))
                    {
                        encryptValue = DBNull.Value;
                    }
                    else
                    {
                        encryptValue = pocketCipher.EncryptData(data);
                    }
                    propData = encryptValue;
                }
                return propData;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Always reads the status at the fixed Index, unlike the two-argument overload; any
        /// exception from the message is reported as InValid rather than thrown.
        /// </summary>
        public PropertyStatus GetPropertyStatus(IMessage msg)
        {
            try
            {
                return msg.GetPropertyStatus(DrvPropertyName, Index);
            }
            catch (Exception)
            {
                return PropertyStatus.InValid;
            }
        }

        /// <summary>
        /// With DefaultIndex set, the caller's index is ignored, so Index 2 with index 5 checks
        /// slot 2.
        /// </summary>
        public PropertyStatus GetPropertyStatus(IMessage msg,int index)
        {
            int _index = index;
            if (DefaultIndex)
                _index = this.Index;
            try
            {
                return msg.GetPropertyStatus(DrvPropertyName, _index);
            }
            catch (Exception)
            {
                return PropertyStatus.InValid;
            }
        }

        /// <summary>
        /// Writes to slot Index whether or not DefaultIndex is set.
        /// </summary>
        public void SetPropertyValue(IUdPocketCipher pocketCipher, IMessage msg, object value)
        {
            SetPropertyValue(pocketCipher, msg, value, this.Index);
        }

        /// <summary>
        /// Unlike the reads, this overload uses index as given even when DefaultIndex is set.
        /// </summary>
        public void SetPropertyValue(IUdPocketCipher pocketCipher, IMessage msg, object value, int index)
        {
            // Grows msg.Count so the target slot exists; Count is never reduced here.
            if (msg.Count < index)
            {
                msg.Count = index;
            }
            // With a placeholder configured, a null value, empty text, or text equal to the
            // placeholder is stored as null, so placeholder "0" with value 0 clears the slot.
            // Without a placeholder, even null goes on to the type conversion below.
            if ((NullValue != null) && ((string.IsNullOrEmpty((value ?? string.Empty).ToString()) || value.ToString().Equals(NullValue))))
            {
                msg.SetProperty(DrvPropertyName, index, null);
            }
            else
            {
                try
                {
                    string propertyType = PropertyTypeName;

                    // This type branch converts to int: text that does not parse becomes 0, so
                    // "12" stores 12 and "abc" stores 0.
                    if (propertyType == StringResolver.ResolveString(-296947629))
                    {
                        int intValue = 0;
                        if (int.TryParse(value.ToString(), out intValue))
                        {
                            value = intValue;
                        }
                        else
                        {
                            value = 0;
                        }
                    }
                    else if (propertyType == StringResolver.ResolveString(-296957150))
                    {
                        // This type branch converts to bool: a bool passes unchanged, null becomes
                        // false, and any other value is true only when its text parses as byte 1,
                        // so "1" is true while "2" or "yes" is false.
                        if (value == null)
                        {
                            value = false;
                        }
                        else if (!(value is bool))
                        {
                            byte byteValue = 0;
                            if (byte.TryParse(value.ToString(), out byteValue))
                            {
                                value = byteValue == 1;
                            }
                            else
                            {
                                value = false;
                            }
                        }
                    }
                    else if (propertyType == StringResolver.ResolveString(-296947971))
                    {
                        // When the value's type name matches the resolved name and the property is
                        // encrypted, the value is decrypted through the cipher as a byte array;
                        // otherwise it is stored as trimmed text, and types outside these branches
                        // pass through unconverted.
                        if (value.GetType().Name.Equals(StringResolver.ResolveString(-296954381), StringComparison.InvariantCultureIgnoreCase) && Encrypted)
                        {
                            value = pocketCipher.DecryptData(value as byte[]);
                        }
                        else
                        {
                            value = value.ToString().Trim();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Conversion and write failures are wrapped separately, so the message text
                    // shows which step failed; this one also includes the message id and the
                    // offending value.
                    throw new Exception(StringResolver.ResolveString(-296954428) + msg.Info.Id + StringResolver.ResolveString(-296954587) + DrvPropertyName + StringResolver.ResolveString(-296954576) + (value ?? StringResolver.ResolveString(-296956756)).ToString() + StringResolver.ResolveString(-296954624) + e.Message);
                }
                // The write is kept apart from conversion, so its failure text names the property
                // but not the value.
                try
                {
                    msg.SetProperty(DrvPropertyName, index, value);
                }
                catch (Exception e2)
                {
                    throw new Exception(StringResolver.ResolveString(-296954514) + DrvPropertyName + StringResolver.ResolveString(-296954624) + e2.Message);
                }
            }
        }
    }
}

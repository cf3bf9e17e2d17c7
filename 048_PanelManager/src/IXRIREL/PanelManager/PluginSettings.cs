using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows.Forms.Design;
using System.Xml;
using System.Xml.Serialization;

using UdPluginApi.Framework;
using IXRIREL.Config;

namespace IXRIREL.PanelManager
{
    /// <summary>
    /// The plug-in's settings (joined from the EvteTix family's PluginSettings). Settings are persisted with XmlSerializer, so only public read/write members without
    /// XmlIgnore reach the file.
    /// </summary>
    [Serializable]
    public class PluginSettings : UdPluginApi.Plugin.IPluginSettingsData
    {
        [XmlIgnore]
        public ZalvaRel.Configuration.TypeMaker FullTypeMaker;

        /// <summary>
        /// The backing fields are public and marked XmlIgnore so they are not written twice next to
        /// the properties.
        /// </summary>
        [XmlIgnore]
        public string _xmlReportsLocation = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        [XmlIgnore]
        public string _htmlReportsLocation = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public PluginSettings()
        {
            CardPresentationFormat = 1;
        }

        /// <summary>
        /// The settings file sits in the host's settings folder under one fixed name.
        /// </summary>
        private static string GetSettingsFilePath(IUdEnvironmentInfo environmentInfo)
        {
            return Path.Combine(environmentInfo.SettingsLocation, "PanelManagerSettings.xml");
        }

        #region local serializing/deserializing
        public static PluginSettings Load(IUdEnvironmentInfo environmentInfo)
        {
            string settingsFilePath = GetSettingsFilePath(environmentInfo);

            // A missing file, or content the serializer cannot read, gives default settings rather
            // than an error.
            if (File.Exists(settingsFilePath))
            {
                using (XmlTextReader reader = new XmlTextReader(settingsFilePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(PluginSettings));

                    // CanDeserialize checks only the root element; a bad body still throws from
                    // Deserialize.
                    if (serializer.CanDeserialize(reader))
                        return (PluginSettings)serializer.Deserialize(reader);
                }
            }

            return new PluginSettings();
        }


        public static void Save(IUdEnvironmentInfo environmentInfo, PluginSettings settings)
        {
            // Validate either returns true or throws, so an invalid folder throws FormatException
            // here and nothing is written.
            if (settings.Validate())
            {
                // StreamWriter overwrites an existing file.
                using (StreamWriter writer = new StreamWriter(GetSettingsFilePath(environmentInfo)))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(PluginSettings));
                    serializer.Serialize(writer, settings);
                }
            }
        }
        #endregion

        #region user interface properties
        [global::System.Xml.Serialization.XmlElementAttribute(ElementName = "xmlReportsLocation")]
        [PluginSettings.LocCategory("settingsReports"),
            Editor(typeof(FolderNameEditor), typeof(UITypeEditor)),
            LocDisplayName("settingsXmlLocation")]
        public string xmlReportsLocation
        {
            get
            {
                return _xmlReportsLocation;
            }
            set
            {
                _xmlReportsLocation = value;
            }
        }

        [PluginSettings.LocCategory("settingsReports")]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        [LocDisplayName("settingsHtmlLocation")]
        public string htmlReportsLocation
        {
            get
            {
                // An empty or null value falls back to the Documents folder, so this getter never
                // returns empty, unlike xmlReportsLocation.
                return string.IsNullOrEmpty(_htmlReportsLocation)
                           ? Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                           : _htmlReportsLocation;
            }
            set
            {
                _htmlReportsLocation = string.IsNullOrEmpty(value)
                    ? Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    : value;
            }
        }

        /// <summary>
        /// The stored value is an int, shown and edited in the grid by its name through the
        /// converter.
        /// </summary>
        [PluginSettings.LocCategory("settingsGUI"),
            LocDisplayName("settingsCardPresentationFormat"),
            TypeConverter(typeof(CardPresentationFormatConverter))]
        public int CardPresentationFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Both folders must exist at validation time; only their existence is checked.
        /// </summary>
        public bool Validate()
        {
            //Must have validated report locations
            if (!Directory.Exists(xmlReportsLocation))
                throw new FormatException(CultureResources.GetString("errorsTitle") + Environment.NewLine + "Directory \"" + xmlReportsLocation + "\" does not exist.");

            if (!Directory.Exists(htmlReportsLocation))
                throw new FormatException(CultureResources.GetString("errorsTitle") + Environment.NewLine + "Directory \"" + htmlReportsLocation + "\" does not exist.");

            return true;
        }
        /// <summary>
        /// Localized category attribute, 
        /// </summary>
        [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
        public class LocCategoryAttribute : CategoryAttribute
        {
            public LocCategoryAttribute(string resourceName)
                : base(CultureResources.GetString(resourceName))
            {
            }
        }

        /// <summary>
        /// Localized display name attribute
        /// </summary>
        public class LocDisplayNameAttribute : DisplayNameAttribute
        {
            /// <summary>
            /// Creates a DisplayName attribute filled with a localized name pulled from a resource name
            /// </summary>
            /// <param name="resourceName">Name of the localized resource string</param>
            /// <example>settingsGUI</example>
            public LocDisplayNameAttribute(string resourceName)
            {
                _resourceName = resourceName;
            }

            public override string DisplayName
            {
                get
                {
                    // A missing resource makes the user see the raw resource key instead of a
                    // failure.
                    try
                    {
                        return CultureResources.GetString(_resourceName);
                    }
                    //any resource exception is probably related to a missing language resource
                    catch
                    {
                        return _resourceName;
                    }
                }
            }

            private readonly string _resourceName;
        }

        public class CardPresentationFormatConverter : DescriptiveIntConverter
        {
            public CardPresentationFormatConverter() : base("DisplayMode")
            {
            }
        }

        public class DescriptiveIntConverter : TypeConverter
        {
            private readonly string _localizedEnum;
            private Type _enumType;

            public DescriptiveIntConverter(string localizedEnum)
            {
                _localizedEnum = localizedEnum;
            }

            /// <summary>
            /// The enum type is resolved once, on the first call whose context points at a
            /// PluginSettings with a FullTypeMaker, then cached.
            /// </summary>
            private void Initialize(ITypeDescriptorContext context)
            {
                //initialize the enumerated values from unimodules from the xml definition files
                if (_enumType == null && context != null)
                {
                    PluginSettings pluginSettings = context.Instance as PluginSettings;

                    if (pluginSettings != null && pluginSettings.FullTypeMaker != null)
                        _enumType = pluginSettings.FullTypeMaker.GetDefType(_localizedEnum);
                }
            }

            #region TypeConverter Overrides
            public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
            {
                Initialize(context);

                return true;
            }

            public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
            {
                Initialize(context);

                return true;
            }

            public override TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
            {
                Initialize(context);

                List<int> values = new List<int>();

                // Enum.GetValues throws on a null type, which happens when no context provided a
                // FullTypeMaker.
                foreach (object i in Enum.GetValues(_enumType))
                    values.Add((int)i);

                return new TypeConverter.StandardValuesCollection(values);
            }

            public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destType)
            {
                Initialize(context);

                return destType == typeof(string);
            }

            public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
            {
                Initialize(context);

                // Returns null for an int with no named member.
                return Enum.GetName(_enumType, value);
            }

            public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type srcType)
            {
                Initialize(context);

                return srcType == typeof(string);
            }

            public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                Initialize(context);
                // Enum.Parse is case-sensitive here and throws ArgumentException on an unknown
                // name.
                return (int)Enum.Parse(_enumType, (string)value);
            }
            #endregion
        }
        #endregion
    }
}

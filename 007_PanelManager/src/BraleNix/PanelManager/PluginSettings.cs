/*
 * Holds the plugin's user settings, stores them as XML in the host's settings location, and
 * describes them to a property grid. Load returns the deserialized file, or a fresh instance with
 * constructor defaults when the file is absent or not a PluginSettings document. Save writes only
 * after Validate passes. The nested attributes fetch localized category and display names through
 * CultureResources. The converters turn the int properties into dropdown choices:
 * DescriptiveIntConverter maps them to members of an enum type obtained from FullTypeMaker, and
 * EnumIntConverter offers a fixed list of numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using BraleNix.Config;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;

namespace BraleNix.PanelManager
{
    [Serializable()]
    public class PluginSettings : UdPluginApi.Plugin.IPluginSettingsData
    {
        /// <summary>
        /// Not serialized. DescriptiveIntConverter reads this field from the settings instance
        /// being edited, so it must be assigned before the property grid asks for standard values.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public TypeMaker FullTypeMaker = null;

        /// <summary>
        /// The serializer ignores the backing fields because the public properties below carry the
        /// values. Both locations start at the user's Personal folder.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string _xmlReportsLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        [System.Xml.Serialization.XmlIgnore]
        public string _htmlReportsLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// XmlSerializer runs this constructor before applying the file's elements, so any setting
        /// missing from the file keeps these defaults. The value 10 is the highest one
        /// MaxPinLenCoverter offers.
        /// </summary>
        public PluginSettings()
        {
            CardPresentationFormat = 1;
            GenerateCardMethod = 0;
            GenerateCardType = 0;
            MakeStandardDoors = 0;
            MaximumPinLengthFromClassic = 10;
        }

        private static string GetSettingsFileLocation(IUdEnvironmentInfo environmentInfo)
        {
            // The path is the host's settings folder joined with a file name kept in the
            // resources.
            return Path.Combine(environmentInfo.SettingsLocation, Properties.Resources.fileSettingsXml);
        }

        /// <summary>
        /// Never returns null. A missing file, or one whose root CanDeserialize rejects, yields a
        /// new instance with defaults. A file that passes the root check but has bad content still
        /// throws from Deserialize.
        /// </summary>
        public static PluginSettings Load(IUdEnvironmentInfo environmentInfo)
        {
            string path = GetSettingsFileLocation(environmentInfo);

            if (File.Exists(path))
            {
                using (System.Xml.XmlTextReader tr = new System.Xml.XmlTextReader(path))
                {
                    // With DTD processing prohibited, a file that contains a DOCTYPE makes the
                    // reader throw XmlException instead of reading on.
                    tr.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                    System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(PluginSettings));
                    if (xmlSerializer.CanDeserialize(tr))
                    {
                        return (PluginSettings)xmlSerializer.Deserialize(tr);
                    }
                }
            }

            return new PluginSettings();
        }
        /// <summary>
        /// Validate either returns true or throws, so Save either rewrites the settings file
        /// completely or leaves it untouched and passes the FormatException to the caller.
        /// </summary>
        public static void Save(IUdEnvironmentInfo environmentInfo, PluginSettings settings)
        {
            if (settings.Validate())
            {
                // A StreamWriter opened on a path creates the file or truncates an existing one.
                using (StreamWriter tw = new StreamWriter(GetSettingsFileLocation(environmentInfo)))
                {
                    System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(PluginSettings));
                    xmlSerializer.Serialize(tw, settings);
                }
            }
        }

        /// <summary>
        /// Serialized under the element name xmlReportsLocation. Unlike the HTML location, any
        /// value, including null or empty, is stored as given, and Validate rejects it unless it
        /// names an existing directory.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "xmlReportsLocation")]
        [PluginSettings.LocCategoryAttribute("settingsReports")]
        [LocDisplayName("settingsXmlLocation")]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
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

        [PluginSettings.LocCategoryAttribute("settingsReports")]
        [LocDisplayName("settingsHtmlLocation")]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string htmlReportsLocation
        {
            // A null or empty value falls back to the Personal folder on both read and write, so
            // this location is never reported as empty. For example, setting "" stores the
            // Personal folder path.
            get
            {
                if (!string.IsNullOrEmpty(_htmlReportsLocation))
                {
                    return _htmlReportsLocation;
                }
                else
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    _htmlReportsLocation = value;
                    return;
                }
                _htmlReportsLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        /// <summary>
        /// The settings are stored as plain ints, and each property's TypeConverter decides how the
        /// grid shows and parses it.
        /// </summary>
        [LocDisplayName("settingsCardPresentationFormat")]
        [LocCategory("settingsGUI")]
        [TypeConverter(typeof(CardPresentationFormatConverter))]
        public int CardPresentationFormat { get; set; }

        [LocDisplayName("settingsGenerateCardMethod")]
        [LocCategory("settingsImportMaster")]
        [TypeConverter(typeof(GenerateCardMethodConverter))]
        public int GenerateCardMethod { get; set; }

        [LocDisplayName("settingsGenerateCardType")]
        [LocCategory("settingsImportMaster")]
        [TypeConverter(typeof(GenerateCardTypeConverter))]
        public int GenerateCardType { get; set; }


        [LocDisplayName("settingsMakeStandardDoors")]
        [LocCategory("settingsImportMaster")]
        [TypeConverter(typeof(BoolDefinedConverter))]
        public int MakeStandardDoors { get; set; }

        [LocDisplayName("settingsMaximumPINfromClassic")]
        [LocCategory("settingsImportMaster")]
        [TypeConverter(typeof(MaxPinLenCoverter))]
        public int MaximumPinLengthFromClassic { get; set; }

        /// <summary>
        /// Checks that both folders exist, the XML folder first. Returns true only when both exist
        /// and otherwise throws FormatException with the failing path in quotes in the message.
        /// </summary>
        public bool Validate()
        {
            if (!Directory.Exists(xmlReportsLocation))
            {
                throw new FormatException(CultureResources.GetString("xmlreportslocationnotexists") + Environment.NewLine + "'" + xmlReportsLocation + "'" + CultureResources.GetString("wasnotfound"));
            }
            else if (!Directory.Exists(htmlReportsLocation))
            {
                throw new FormatException(CultureResources.GetString("xmlreportslocationnotexists") + Environment.NewLine + "'" + htmlReportsLocation + "'" + CultureResources.GetString("wasnotfound"));
            }

            return true;
        }

        public class BoolDefinedConverter : DescriptiveIntConverter
        {
            public BoolDefinedConverter()
                : base("TBoolDefined")
            {
            }
        }
        public class CardPresentationFormatConverter : DescriptiveIntConverter
        {
            public CardPresentationFormatConverter()
                : base("TCardPresentationFormat")
            {
            }
        }

        /// <summary>
        /// The category text is looked up once, when reflection constructs the attribute, using the
        /// culture current at that moment.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
        public class LocCategoryAttribute : System.ComponentModel.CategoryAttribute
        {
            public LocCategoryAttribute(string resourceName)
                : base(CultureResources.GetString(resourceName))
            {
            }
        }

        /// <summary>
        /// Unlike the category, the display name is looked up on every read. Any exception during
        /// the lookup falls back to the raw resource name, for example "settingsXmlLocation".
        /// </summary>
        public class LocDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
        {
            private readonly string resourceName;

            public LocDisplayNameAttribute(string resourceName)
            {
                this.resourceName = resourceName;
            }

            public override string DisplayName
            {
                get
                {
                    try
                    {
                        return CultureResources.GetString(this.resourceName);
                    }
                    catch
                    {
                        return this.resourceName;
                    }
                }
            }
        }
        /// <summary>
        /// Shows an int property as the name of a member of an enum type, found by name through the
        /// edited object's FullTypeMaker. Every override resolves that type first, and each
        /// converter instance keeps it once it has been found.
        /// </summary>
        public class DescriptiveIntConverter : TypeConverter
        {
            private readonly string localizedEnum;

            private Type EnumType;

            public DescriptiveIntConverter(string localizedEnum)
            {
                this.localizedEnum = localizedEnum;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                GetTypeMakerEnum(context);

                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                GetTypeMakerEnum(context);

                return true;
            }

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                GetTypeMakerEnum(context);

                // Discover the valid values for the enum.
                List<int> values = new List<int>();
                // Needs EnumType to be resolved. With no context or no FullTypeMaker it stays
                // null, and Enum.GetValues then throws ArgumentNullException.
                foreach (int value in Enum.GetValues(EnumType))
                {
                    values.Add(value);
                }

                return new TypeConverter.StandardValuesCollection(values);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
            {
                GetTypeMakerEnum(context);

                return destType == typeof(string);
            }

            /// <summary>
            /// Returns the name of the enum member whose value equals the int. Enum.GetName gives
            /// null when no member has that value.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
            {
                GetTypeMakerEnum(context);

                return Enum.GetName(EnumType, value);
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
            {
                GetTypeMakerEnum(context);

                return srcType == typeof(string);
            }

            /// <summary>
            /// Parses a member name back into the enum and casts it to int, so the property keeps
            /// its int type. A name that is not in the enum makes Enum.Parse throw
            /// ArgumentException.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                GetTypeMakerEnum(context);

                return (int)Enum.Parse(EnumType, (string)value);
            }

            /// <summary>
            /// Acts only while EnumType is still null and a context exists. A null result from
            /// GetDefType leaves EnumType null, so a later call tries again.
            /// </summary>
            private void GetTypeMakerEnum(ITypeDescriptorContext context)
            {
                if ((EnumType == null) &&
                    (context != null))
                {
                    PluginSettings ps = context.Instance as PluginSettings;
                    if (ps != null &&
                        ps.FullTypeMaker != null)
                    {
                        EnumType = ps.FullTypeMaker.GetDefType(localizedEnum);
                    }
                }
            }
        }
        /// <summary>
        /// Offers a fixed list of ints as an exclusive dropdown and converts each value to and from
        /// its decimal text.
        /// </summary>
        public class EnumIntConverter : TypeConverter
        {
            private readonly int[] _values;

            protected EnumIntConverter(params int[] values)
            {
                _values = values;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new TypeConverter.StandardValuesCollection(_values);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
            {
                return destType == typeof(string);
            }

            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
            {
                return value.ToString();
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
            {
                return srcType == typeof(string);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                // int.Parse throws FormatException or OverflowException for text that is not an
                // int within range.
                return int.Parse((string)value);
            }
        }
        /// <summary>
        /// Each of these subclasses only supplies the enum name that FullTypeMaker resolves.
        /// </summary>
        public class GenerateCardMethodConverter : DescriptiveIntConverter
        {
            public GenerateCardMethodConverter()
                : base("TGenerateCardMethod")
            {
            }
        }
        public class GenerateCardTypeConverter : DescriptiveIntConverter
        {
            public GenerateCardTypeConverter()
                : base("TGenerateCardType")
            {
            }
        }

        public class ImportClassicPinConverter : DescriptiveIntConverter
        {
            public ImportClassicPinConverter()
                : base("TImportClassicPIN")
            {
            }
        }

        /// <summary>
        /// Offers the PIN length choices 4 through 10 inclusive.
        /// </summary>
        public class MaxPinLenCoverter : EnumIntConverter
        {
            public MaxPinLenCoverter()
                : base(4, 5, 6, 7, 8, 9, 10)
            {
            }
        }
    }
}

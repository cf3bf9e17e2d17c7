/*
 * Holds the plugin's user-editable settings, persisted as XML and shown in a property grid. Load
 * reads the settings file under the environment's settings location when it exists and the
 * serializer accepts it; otherwise it returns fresh defaults. Save writes the file only after
 * Validate, which throws when either report folder is missing. The integer card settings are shown
 * through DescriptiveIntConverter, which turns numbers into member names of a type obtained from
 * FullTypeMaker. That field is not serialized, so it must be set on the loaded instance before the
 * grid queries the converters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using ZENBEZA.Utilities;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

using ZalvaRel.Configuration;

namespace ZENBEZA.PanelManager
{
  /// <summary>
  /// XmlSerializer builds instances through the parameterless constructor and then sets only the
  /// elements present, so field initializers and the constructor supply values for anything missing
  /// from the file.
  /// </summary>
  [Serializable]
  public class PluginSettings : IPluginSettingsData, IZenbezaSettings
  {
    public PluginSettings()
    {
      // Defaults are format 1 and 0 for the other three; Load returns these when no usable file
      // exists.
      this.CardPresentationFormat = 1;

      this.GenerateCardMethod = 0;
      this.GenerateCardType = 0;

      this.MakeStandardDoors = 0;
    }

    /// <summary>
    /// Excluded from XML, so a deserialized instance always has it null until the host assigns it;
    /// the converters read it through the grid's instance.
    /// </summary>
    [XmlIgnore]
		public TypeMaker FullTypeMaker;

		/// <summary>
		/// Defaults to the user's Personal folder; unlike the HTML location, this setter stores
		/// null or empty values as given.
		/// </summary>
		private string _xmlReportsLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		[XmlElement(ElementName = "xmlReportsLocation"), Editor(typeof(FolderNameEditor), typeof(UITypeEditor)),
			PluginSettings.LocCategory("settingsReports"), PluginSettings.LocDisplayName("settingsXmlLocation")]
		public string xmlReportsLocation
		{
			get { return _xmlReportsLocation; }
			set { _xmlReportsLocation = value; }
		}

    private string _htmlReportsLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    [Editor(typeof(FolderNameEditor), typeof(UITypeEditor)),
      PluginSettings.LocCategory("settingsReports"), PluginSettings.LocDisplayName("settingsHtmlLocation")]
    public string htmlReportsLocation 
    {
      get 
      {
        // Null or empty falls back to the Personal folder on read as well as on write, so Validate
        // never checks an empty path for this property.
        return string.IsNullOrEmpty(_htmlReportsLocation) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : _htmlReportsLocation;
      }
      set 
      {
        _htmlReportsLocation = string.IsNullOrEmpty(value) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : value;
      } 
    }

    /// <summary>
    /// Stored as a plain int; the converter supplies the names that the grid shows.
    /// </summary>
    [TypeConverter(typeof(CardPresentationFormatConverter)),
        PluginSettings.LocCategory("settingsGUI"), PluginSettings.LocDisplayName("settingsCardPresentationFormat")]
    public int CardPresentationFormat { get; set; }

    [PluginSettings.LocCategory("settingsImportMaster"), TypeConverter(typeof(GenerateCardMethodConverter)), PluginSettings.LocDisplayName("settingsGenerateCardMethod")]
    public int GenerateCardMethod { get; set; }
    [TypeConverter(typeof(GenerateCardTypeConverter)),
      PluginSettings.LocCategory("settingsImportMaster"), PluginSettings.LocDisplayName("settingsGenerateCardType")]
    public int GenerateCardType { get; set; } 

    [TypeConverter(typeof(BoolDefinedConverter)), PluginSettings.LocDisplayName("settingsMakeStandardDoors"), PluginSettings.LocCategory("settingsImportMaster")]
    public int MakeStandardDoors { get; set; }
    
    /// <summary>
    /// Load and Save share this path, so they always address the same file.
    /// </summary>
    private static string GetSettingsFilePath(IUdEnvironmentInfo environmentInfo)
    {
      return Path.Combine(environmentInfo.SettingsLocation, Plugin.SettingsCacheFileName);
    }

		public static PluginSettings Load(IUdEnvironmentInfo environmentInfo)
		{
			string fname = GetSettingsFilePath(environmentInfo);

      if (File.Exists(fname))
      {
        using (var xmlTextReader = new System.Xml.XmlTextReader(fname))
        {
          // A DTD in the file makes the reader throw instead of being processed, and the exception
          // is not caught here.
          xmlTextReader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
          var mySerializer = new XmlSerializer(typeof(PluginSettings));
          // If the serializer reports that it cannot read the content, defaults are returned just
          // as when the file is missing.
          if (mySerializer.CanDeserialize(xmlTextReader))
          {
            // Errors while deserializing an accepted file propagate to the caller.
            return (PluginSettings)mySerializer.Deserialize(xmlTextReader);
          }
        }
      }

      return new PluginSettings();
		}

    public static void Save(IUdEnvironmentInfo environmentInfo, PluginSettings settings)
    {
      // Validate either returns true or throws, so Save ends either in a write or in a
      // FormatException.
      if (settings.Validate())
      {
        // StreamWriter creates the file or overwrites an existing one.
        using (var fileStream = new StreamWriter(GetSettingsFilePath(environmentInfo)))
        {
          var mySerializer = new XmlSerializer(typeof(PluginSettings));          
          mySerializer.Serialize(fileStream, settings);
        }
      }
    }

    public bool Validate()
    {
      // The XML folder is checked first, so when both folders are missing only its message is
      // reported.
      if (!Directory.Exists(this.xmlReportsLocation))
      {
        // The message is the invalid-settings text, a line break, then the quoted path followed
        // directly by the not-exists text.
        throw new FormatException(Properties.Resources.InvalidSettingsMessage + Environment.NewLine +
          "\"" + this.xmlReportsLocation + "\"" + Properties.Resources.DirectoryNotExistsSettingsMessage);
      }

      if (!Directory.Exists(this.htmlReportsLocation))
      {
        throw new FormatException(Properties.Resources.InvalidSettingsMessage + Environment.NewLine +
          "\"" + this.htmlReportsLocation + "\"" + Properties.Resources.DirectoryNotExistsSettingsMessage);
      }

      return true;
    }

    /// <summary>
    /// Each converter subclass only names the type that FullTypeMaker should resolve for its
    /// property.
    /// </summary>
    public class BoolDefinedConverter : DescriptiveIntConverter { public BoolDefinedConverter() : base("boolDefined") { } }
    public class CardPresentationFormatConverter : DescriptiveIntConverter { public CardPresentationFormatConverter() : base("cardPresentationFormat") { } }

    /// <summary>
    /// Lets int properties be edited as named values in a property grid. The type that holds the
    /// names is resolved through InitType on every entry point and cached per converter instance.
    /// </summary>
    public class DescriptiveIntConverter : TypeConverter
    {
      private readonly string enumTypeName;
      private Type type;

      public DescriptiveIntConverter(string localizedEnum)
      {
        this.enumTypeName = localizedEnum;
      }

      public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context)
      {
        this.InitType(context);
        return true;
      }

      /// <summary>
      /// Returning true makes the grid offer only the listed values instead of free text.
      /// </summary>
      public override Boolean GetStandardValuesExclusive(ITypeDescriptorContext context)
      {
        this.InitType(context);
        return true;
      }

      /// <summary>
      /// Needs InitType to have found a type; with a null context or no FullTypeMaker, the type
      /// stays unset and the Enum calls receive null.
      /// </summary>
      public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
        this.InitType(context);

        var list = new List<int>();
        foreach (var value in Enum.GetValues(this.type))
        {
          // Each value is unboxed to int, so the resolved type must have int as its underlying
          // type.
          list.Add((int)value);
        }

        return new StandardValuesCollection(list);
      }

      public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destType)
      {
        this.InitType(context);
        return destType == typeof(string);
      }

      public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destType)
      {
        this.InitType(context);
        // Example: with CardPresentationFormat at its default of 1, the grid shows the name of the
        // member whose value is 1; an undefined number yields null.
        return Enum.GetName(this.type, value);
      }

      public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type srcType)
      {
        this.InitType(context);
        return srcType == typeof(string);
      }

      public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
      {
        this.InitType(context);
        // Reverses ConvertTo: the chosen name is parsed back and stored as its int value, and an
        // unknown name makes Enum.Parse throw.
        return (int)Enum.Parse(type, (string)value);
      }

      private void InitType(ITypeDescriptorContext context)
      {
        // Resolves at most once per converter; after a type is found, later contexts are ignored.
        if (this.type == null && context != null)
        {
          var type = context.Instance;
          {
            var f = type as PluginSettings;
            if (f != null)
            {
              // Without FullTypeMaker the type stays null, so a later call with a context can try
              // again.
              if (f.FullTypeMaker != null)
                this.type = f.FullTypeMaker.GetDefType(this.enumTypeName);
            }
          }
        }
      }
    }

    public class GenerateCardMethodConverter : DescriptiveIntConverter { public GenerateCardMethodConverter() : base("generateCardMethod") { } }
    public class GenerateCardTypeConverter : DescriptiveIntConverter { public GenerateCardTypeConverter() : base("generateCardType") { } }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class LocCategoryAttribute : CategoryAttribute
    {
      /// <summary>
      /// The category text is looked up once, when the attribute is constructed.
      /// </summary>
      public LocCategoryAttribute(string resourceName) : base(Properties.Resources.ResourceManager.GetString(resourceName)) { }
    }

    public class LocDisplayNameAttribute : DisplayNameAttribute
    {
      private readonly string resourceName;

      public LocDisplayNameAttribute(string resourceName)
      {
        this.resourceName = resourceName;
      }

      /// <summary>
      /// Looked up on every read; if the resource lookup throws, the raw resource key is shown
      /// instead.
      /// </summary>
      public override string DisplayName
      {
        get
        {
          try
          {
            return Properties.Resources.ResourceManager.GetString(this.resourceName);
          }
          catch
          {
            return this.resourceName;
          }
        }
      }
    }
  }
}

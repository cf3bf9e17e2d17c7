/*
 * Exposes the panel configuration template to the plugin API, named after ConfigurationString with
 * a resource-string description; Load parses the template resource as XML and returns an in-memory
 * copy.
 */
using System.IO;
using System.Xml;
using SYTELOR.Config;
using UdPluginApi.Data;

internal sealed class TemplateInfo : IUdTemplateInfo
{
   #region Constructors
   internal TemplateInfo()
   {
   }
   #endregion

   #region Methods
   string IUdTemplateInfo.Name => GetDisplayName();

   string IUdTemplateInfo.Description => GetDescription();

   public string GetDescription() => ResourceStrings.GetTemplateDescription();

   public string GetResourcePath() => ConfigurationString.name;

   public string GetDisplayName() => ConfigurationString.name;

   Stream IUdTemplateInfo.Load()
   {
      return this.LoadXmlStream();
   }

   internal Stream LoadXmlStream()
   {
      // The loader closes when the block ends, so the XML is copied into a MemoryStream that the
      // caller then owns.
      using (var loader = new LoaderStream(GetResourcePath()))
      {
         var strm = new MemoryStream();

         var doc = new XmlDocument();
         doc.Load(loader);
         doc.Save(strm);

         // Rewound after saving so readers start from the beginning.
         strm.Seek(0, SeekOrigin.Begin);
         return strm;
      }
   }

   /// <summary>Converts to a string representation</summary>
   /// <returns>The result of the operation</returns>
   public override string ToString() => GetDescription();
   #endregion
}

using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode()]
internal sealed class ResourceStrings
{
   private static System.Resources.ResourceManager resourceMan;
   private static System.Globalization.CultureInfo resourceCulture;

   [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
   internal ResourceStrings()
   {
   }

   /// <summary>
   ///   Returns the cached ResourceManager instance used by this class.
   /// </summary>
   internal static System.Resources.ResourceManager GetResourceManager()
   {
      if (object.ReferenceEquals(resourceMan, null))
      {
         System.Resources.ResourceManager temp = new System.Resources.ResourceManager("SYTELOR.Config.Resources", typeof(ResourceStrings).Assembly);
         resourceMan = temp;
      }
      return resourceMan;
   }

   /// <summary>
   ///   Gets the culture used for resource lookups.
   /// </summary>
   internal static System.Globalization.CultureInfo GetCulture()
   {
      return resourceCulture;
   }

   /// <summary>
   ///   Overrides the current thread's CurrentUICulture property for all
   ///   resource lookups using this strongly typed resource class.
   /// </summary>
   internal static void SetCulture(System.Globalization.CultureInfo culture)
   {
      resourceCulture = culture;
   }

   internal static string GetDefaultText()
   {
      return GetResourceManager().GetString("DefaultText", resourceCulture);
   }

   internal static string GetPromptText()
   {
      return GetResourceManager().GetString("PromptText", resourceCulture);
   }

   internal static string GetTitleText()
   {
      return GetResourceManager().GetString("TitleText", resourceCulture);
   }

   internal static string GetTemplateDescription()
   {
      return GetResourceManager().GetString("DescriptionText", resourceCulture);
   }

   internal static string GetVersionMismatchMessage()
   {
      return GetResourceManager().GetString("UnsupportedTemplateText", resourceCulture);
   }

   internal static string GetLoadErrorMessage()
   {
      return GetResourceManager().GetString("LoadErrorText", resourceCulture);
   }

   internal static string GetSaveErrorMessage()
   {
      return GetResourceManager().GetString("SaveErrorText", resourceCulture);
   }

   internal static string GetCancelCaption()
   {
      return GetResourceManager().GetString("CancelCaption", resourceCulture);
   }

   internal static string GetOkCaption()
   {
      return GetResourceManager().GetString("OkCaption", resourceCulture);
   }

   internal static string GetUnknownErrorMessage()
   {
      return GetResourceManager().GetString("UnknownErrorText", resourceCulture);
   }

   internal static string GetButtonText()
   {
      return GetResourceManager().GetString("ButtonText", resourceCulture);
   }

   internal static string GetHeaderText()
   {
      return GetResourceManager().GetString("HeaderText", resourceCulture);
   }

   internal static string GetFooterText()
   {
      return GetResourceManager().GetString("FooterText", resourceCulture);
   }

   internal static string GetWarningText()
   {
      return GetResourceManager().GetString("WarningText", resourceCulture);
   }

   internal static string GetInfoText()
   {
      return GetResourceManager().GetString("InfoText", resourceCulture);
   }

   internal static string GetConfirmText()
   {
      return GetResourceManager().GetString("ConfirmText", resourceCulture);
   }
}

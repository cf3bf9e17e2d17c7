using SYTELOR.Utilities;

/// <summary>
/// Immutable pair of template name and panel version, both fixed at construction.
/// </summary>
internal sealed class PanelInfo
{
   #region Fields
   private readonly string _templateName;
   private readonly PanelVersion _version;
   #endregion

   #region Constructors
   /// <summary>Initializes a new instance of the PanelInfo class</summary>
   /// <param name="templateName">The template name</param>
   /// <param name="version">The panel version</param>
   internal PanelInfo(string templateName, PanelVersion version)
   {
      // Neither argument is checked, so a null name or version is stored as is.
      _templateName = templateName;
      _version = version;
   }
   #endregion

   #region Methods
   /// <summary>Gets the template name</summary>
   /// <returns>The template name</returns>
   internal string GetTemplateName() => _templateName;

   /// <summary>Gets the panel version</summary>
   /// <returns>The panel version</returns>
   internal PanelVersion GetVersion() => _version;
   #endregion
}

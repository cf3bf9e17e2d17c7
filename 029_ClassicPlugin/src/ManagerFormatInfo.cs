using System;
using UdPluginApi.Data;

/// <summary>
/// Plugin export structure.
/// </summary>
internal struct ManagerFormatInfo : IUdManagerFormatInfo
{
    #region Public methods
    /// <summary>
    /// Describes file at import dialog.
    /// </summary>
    string IUdManagerFormatInfo.Description => LocalizedStrings.GetStringResource41();

    /// <summary>
    /// Filter to be complied on import dialog.
    /// </summary>
    string IUdManagerFormatInfo.Filter => "*.udc";

    /// <summary>
    /// Identifier of the format.
    /// </summary>
    Guid IUdManagerFormatInfo.FormatIdentifier => new Guid("{F8F6030E-32F8-4D8A-8CA2-2A888E6AA2DF}");

    /// <summary>
    /// Native format.
    /// </summary>
    bool IUdManagerFormatInfo.Native => true;
    #endregion
}

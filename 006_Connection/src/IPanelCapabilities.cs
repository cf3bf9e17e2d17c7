/*
 * Reports which operations a panel supports, plus its capability details.
 */
using BraleNix.Utilities;

internal interface IPanelCapabilities
{
    bool SupportsUpload();
    bool SupportsDownload();
    bool SupportsControl();
    bool SupportsDiagnostics();
    PanelCapabilityInfo GetCapabilityInfo();
}

/*
 * Maps each permission type to a localized access-denied message for display. Each listed
 * permission has its own resource string. Any other value falls back to a generic message.
 */
using System.Windows.Forms;
using UdPluginApi.Data;
using System.Diagnostics;
using ConfigurationConfig.Properties;

static class PermissionMessages
{
    internal static string GetAccessDeniedMessage(UdPermissionType type)
    {
        switch (type)
        {
            case UdPermissionType.RemoveRestorePoints:
                return Resources.AccessDeniedRemoveRestorePoints;
            case UdPermissionType.ConnectPanel:
                return Resources.AccessDeniedConnectToPanel;
            case UdPermissionType.RemovePanels:
                return Resources.AccessDeniedRemovePanel;
            case UdPermissionType.NewPanel:
                return Resources.AccessDeniedCreateNewPanel;
            case UdPermissionType.ExportToFile:
                return Resources.AccessDeniedExportToFile;
            case UdPermissionType.TaskScheduler:
                return Resources.AccessDeniedTaskScheduler;
            case UdPermissionType.CommMonitor:
                return Resources.AccessDeniedCommunicationMonitor;
            case UdPermissionType.GuiClient:
                return Resources.AccessDeniedGUIClient;
            case UdPermissionType.ConfigManager:
                return Resources.AccessDeniedConfigurationManager;
            case UdPermissionType.CustomerSite:
                return Resources.AccessDeniedCustomersAndSites;
            case UdPermissionType.Operators:
                return Resources.AccessDeniedOperatorsManager;
            case UdPermissionType.ActivePanels:
                return Resources.AccessDeniedAllPanels;
            case UdPermissionType.ActiveUsers:
                return Resources.AccessDeniedEditUsersInPanel;
            case UdPermissionType.TakePictures:
                return Resources.AccessDeniedTakePictures;
            // Unlisted permission values fail the assertion in debug builds to flag the missing
            // mapping. Release builds skip the assertion and return the generic "no access" text.
            default:
                Debug.Assert(false);
                return Resources.UserDoesNotHaveAccess;
        }
    }
}

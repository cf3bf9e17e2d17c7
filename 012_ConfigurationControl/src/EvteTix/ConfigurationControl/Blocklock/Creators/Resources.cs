using System.Globalization;
using System.Resources;

namespace EvteTix.ConfigurationControl.Blocklock.Creators
{
    /// <summary>
    /// The lock wizard's strongly-typed resources (SQL texts, parameter names and messages). Their
    /// .resx is not in the tree: an empty one is embedded, so every text reads as null and the
    /// wizard stops at its first query.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("EvteTix.ConfigurationControl.Blocklock.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string BlocklockElementalCreatedFilter => ResourceManager.GetString("BlocklockElementalCreatedFilter", Culture);
        internal static string BlocklockSetConfirmFilterDesc => ResourceManager.GetString("BlocklockSetConfirmFilterDesc", Culture);
        internal static string BlocklockTamperFilterDesc => ResourceManager.GetString("BlocklockTamperFilterDesc", Culture);
        internal static string ErrorDeviceFailedToCreate => ResourceManager.GetString("ErrorDeviceFailedToCreate", Culture);
        internal static string ErrorDeviceFailedTryAgain => ResourceManager.GetString("ErrorDeviceFailedTryAgain", Culture);
        internal static string GenBlocklockCap => ResourceManager.GetString("GenBlocklockCap", Culture);
        internal static string LimitReached => ResourceManager.GetString("LimitReached", Culture);
        internal static string MovementSensorEnclosed => ResourceManager.GetString("MovementSensorEnclosed", Culture);
        internal static string ParamOolFormat => ResourceManager.GetString("ParamOolFormat", Culture);
        internal static string PrmAdrFormat => ResourceManager.GetString("PrmAdrFormat", Culture);
        internal static string PrmMaskFormat => ResourceManager.GetString("PrmMaskFormat", Culture);
        internal static string SQLCheckAreaZoneRelation => ResourceManager.GetString("SQLCheckAreaZoneRelation", Culture);
        internal static string SQLCreateAreaZoneRelation => ResourceManager.GetString("SQLCreateAreaZoneRelation", Culture);
        internal static string SQLInsertIntoRAS_ARSTATE => ResourceManager.GetString("SQLInsertIntoRAS_ARSTATE", Culture);
        internal static string SQLInsertintoRas_Area => ResourceManager.GetString("SQLInsertintoRas_Area", Culture);
        internal static string SQLParamIDAREA => ResourceManager.GetString("SQLParamIDAREA", Culture);
        internal static string SQLParamIDRAS => ResourceManager.GetString("SQLParamIDRAS", Culture);
        internal static string SQLParamIDZONE => ResourceManager.GetString("SQLParamIDZONE", Culture);
        internal static string SQLParamPanelId => ResourceManager.GetString("SQLParamPanelId", Culture);
        internal static string SQLSelectFilterId => ResourceManager.GetString("SQLSelectFilterId", Culture);
        internal static string SQLSelectFromRAS_ARSTATE => ResourceManager.GetString("SQLSelectFromRAS_ARSTATE", Culture);
        internal static string SQLSelectFromRas_Area => ResourceManager.GetString("SQLSelectFromRas_Area", Culture);
        internal static string SQLgetItemIdForIndex => ResourceManager.GetString("SQLgetItemIdForIndex", Culture);
        internal static string SQLparamIndex => ResourceManager.GetString("SQLparamIndex", Culture);
        internal static string Tamper => ResourceManager.GetString("Tamper", Culture);
        internal static string TamperAndBD => ResourceManager.GetString("TamperAndBD", Culture);
        internal static string UpdateComaString => ResourceManager.GetString("UpdateComaString", Culture);
        internal static string UpdateCommandString => ResourceManager.GetString("UpdateCommandString", Culture);
        internal static string askIfMax256Devices => ResourceManager.GetString("askIfMax256Devices", Culture);
    }

    /// <summary>
    /// The lock wizard's message formats and field names, from the same missing resources.
    /// </summary>
    internal static class Constants
    {
        /// <summary>Device type of the output users, whose used and free numbers the add dialog lists.</summary>
        internal const string OUTPUT_USER_TABLE_NAME = nameof(EvteTix.Utilities.ATSDevices.OUTPUT_USR);
        internal static string STR_ADM_NUMBER => Resources.ResourceManager.GetString("STR_ADM_NUMBER", Resources.Culture);
        internal static string STR_CREATE_ERROR => Resources.ResourceManager.GetString("STR_CREATE_ERROR", Resources.Culture);
        internal static string STR_CREATE_PREFIX => Resources.ResourceManager.GetString("STR_CREATE_PREFIX", Resources.Culture);
        internal static string STR_CREATE_SUCCESS => Resources.ResourceManager.GetString("STR_CREATE_SUCCESS", Resources.Culture);
        internal static string STR_CREATE_SUFFIX => Resources.ResourceManager.GetString("STR_CREATE_SUFFIX", Resources.Culture);
        internal static string STR_ENTRY_TIME => Resources.ResourceManager.GetString("STR_ENTRY_TIME", Resources.Culture);
        internal static string STR_ERROR => Resources.ResourceManager.GetString("STR_ERROR", Resources.Culture);
        internal static string STR_EXIT_TIME => Resources.ResourceManager.GetString("STR_EXIT_TIME", Resources.Culture);
        internal static string STR_IODEVDT_TYPE => Resources.ResourceManager.GetString("STR_IODEVDT_TYPE", Resources.Culture);
        internal static string STR_MODE => Resources.ResourceManager.GetString("STR_MODE", Resources.Culture);
        internal static string STR_NAME => Resources.ResourceManager.GetString("STR_NAME", Resources.Culture);
        internal static string STR_PANEL_ID => Resources.ResourceManager.GetString("STR_PANEL_ID", Resources.Culture);
        internal static string STR_RESTORE_MODE => Resources.ResourceManager.GetString("STR_RESTORE_MODE", Resources.Culture);
        internal static string STR_TAMPER_RESPONSE => Resources.ResourceManager.GetString("STR_TAMPER_RESPONSE", Resources.Culture);
        internal static string STR_TRANSACTION_ROLLBACK => Resources.ResourceManager.GetString("STR_TRANSACTION_ROLLBACK", Resources.Culture);
        internal static string STR_ZONE_NUMBER => Resources.ResourceManager.GetString("STR_ZONE_NUMBER", Resources.Culture);
    }
}

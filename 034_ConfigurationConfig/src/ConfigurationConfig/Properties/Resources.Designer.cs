namespace ConfigurationConfig.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ConfigurationConfig.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AccessDeniedAllPanels {
            get {
                return ResourceManager.GetString("AccessDeniedAllPanels", resourceCulture);
            }
        }
        
        public static string AccessDeniedCommunicationMonitor {
            get {
                return ResourceManager.GetString("AccessDeniedCommunicationMonitor", resourceCulture);
            }
        }
        
        public static string AccessDeniedConfigurationManager {
            get {
                return ResourceManager.GetString("AccessDeniedConfigurationManager", resourceCulture);
            }
        }
        
        public static string AccessDeniedConnectToPanel {
            get {
                return ResourceManager.GetString("AccessDeniedConnectToPanel", resourceCulture);
            }
        }
        
        public static string AccessDeniedCreateNewPanel {
            get {
                return ResourceManager.GetString("AccessDeniedCreateNewPanel", resourceCulture);
            }
        }
        
        public static string AccessDeniedCustomersAndSites {
            get {
                return ResourceManager.GetString("AccessDeniedCustomersAndSites", resourceCulture);
            }
        }
        
        public static string AccessDeniedEditUsersInPanel {
            get {
                return ResourceManager.GetString("AccessDeniedEditUsersInPanel", resourceCulture);
            }
        }
        
        public static string AccessDeniedExportToFile {
            get {
                return ResourceManager.GetString("AccessDeniedExportToFile", resourceCulture);
            }
        }
        
        public static string AccessDeniedGUIClient {
            get {
                return ResourceManager.GetString("AccessDeniedGUIClient", resourceCulture);
            }
        }
        
        public static string AccessDeniedOperatorsManager {
            get {
                return ResourceManager.GetString("AccessDeniedOperatorsManager", resourceCulture);
            }
        }
        
        public static string AccessDeniedRemovePanel {
            get {
                return ResourceManager.GetString("AccessDeniedRemovePanel", resourceCulture);
            }
        }
        
        public static string AccessDeniedRemoveRestorePoints {
            get {
                return ResourceManager.GetString("AccessDeniedRemoveRestorePoints", resourceCulture);
            }
        }
        
        public static string AccessDeniedTakePictures {
            get {
                return ResourceManager.GetString("AccessDeniedTakePictures", resourceCulture);
            }
        }
        
        public static string AccessDeniedTaskScheduler {
            get {
                return ResourceManager.GetString("AccessDeniedTaskScheduler", resourceCulture);
            }
        }
        
        public static string AccessDeniedText {
            get {
                return ResourceManager.GetString("AccessDeniedText", resourceCulture);
            }
        }
        
        public static string AccessToAllPanelsText {
            get {
                return ResourceManager.GetString("AccessToAllPanelsText", resourceCulture);
            }
        }
        
        public static string ActivitiBackupNotGenerated {
            get {
                return ResourceManager.GetString("ActivitiBackupNotGenerated", resourceCulture);
            }
        }
        
        public static string ActivityReportTitle {
            get {
                return ResourceManager.GetString("ActivityReportTitle", resourceCulture);
            }
        }
        
        public static string AdminRolesText {
            get {
                return ResourceManager.GetString("AdminRolesText", resourceCulture);
            }
        }
        
        public static string AllActivationText {
            get {
                return ResourceManager.GetString("AllActivationText", resourceCulture);
            }
        }
        
        public static string allChangeTypes {
            get {
                return ResourceManager.GetString("allChangeTypes", resourceCulture);
            }
        }
        
        public static string allCustomers {
            get {
                return ResourceManager.GetString("allCustomers", resourceCulture);
            }
        }
        
        public static string allOperatorsText {
            get {
                return ResourceManager.GetString("allOperatorsText", resourceCulture);
            }
        }
        
        public static string allPanelsText {
            get {
                return ResourceManager.GetString("allPanelsText", resourceCulture);
            }
        }
        
        public static string allSites {
            get {
                return ResourceManager.GetString("allSites", resourceCulture);
            }
        }
        
        public static string AllText {
            get {
                return ResourceManager.GetString("AllText", resourceCulture);
            }
        }
        
        public static string BrowsePanelDataText {
            get {
                return ResourceManager.GetString("BrowsePanelDataText", resourceCulture);
            }
        }
        
        public static string CannotRemoveSitesOrCustomers {
            get {
                return ResourceManager.GetString("CannotRemoveSitesOrCustomers", resourceCulture);
            }
        }
        
        public static string CategoryUnassigned {
            get {
                return ResourceManager.GetString("CategoryUnassigned", resourceCulture);
            }
        }
        
        public static string ChangePasswordForUserTitle {
            get {
                return ResourceManager.GetString("ChangePasswordForUserTitle", resourceCulture);
            }
        }
        
        public static string CheckAllText {
            get {
                return ResourceManager.GetString("CheckAllText", resourceCulture);
            }
        }
        
        public static string clNameTitle {
            get {
                return ResourceManager.GetString("clNameTitle", resourceCulture);
            }
        }
        
        public static string CloseButtonTitle {
            get {
                return ResourceManager.GetString("CloseButtonTitle", resourceCulture);
            }
        }
        
        public static string clPanelIdTitle {
            get {
                return ResourceManager.GetString("clPanelIdTitle", resourceCulture);
            }
        }
        
        public static string CommandAndControlActionsText {
            get {
                return ResourceManager.GetString("CommandAndControlActionsText", resourceCulture);
            }
        }
        
        public static string CommandAndControlFlagSetupText {
            get {
                return ResourceManager.GetString("CommandAndControlFlagSetupText", resourceCulture);
            }
        }
        
        public static string CommandAndControlViewText {
            get {
                return ResourceManager.GetString("CommandAndControlViewText", resourceCulture);
            }
        }
        
        public static string ConfirmTitle {
            get {
                return ResourceManager.GetString("ConfirmTitle", resourceCulture);
            }
        }
        
        public static string ConnectToPanelText {
            get {
                return ResourceManager.GetString("ConnectToPanelText", resourceCulture);
            }
        }
        
        public static string ContactPersonLookUp {
            get {
                return ResourceManager.GetString("ContactPersonLookUp", resourceCulture);
            }
        }
        
        public static string CountIdTitle {
            get {
                return ResourceManager.GetString("CountIdTitle", resourceCulture);
            }
        }
        
        public static string CreatingPanelsText {
            get {
                return ResourceManager.GetString("CreatingPanelsText", resourceCulture);
            }
        }
        
        public static string CSVFileDialogFilter {
            get {
                return ResourceManager.GetString("CSVFileDialogFilter", resourceCulture);
            }
        }
        
        public static string CurrentUserPasswordText {
            get {
                return ResourceManager.GetString("CurrentUserPasswordText", resourceCulture);
            }
        }
        
        public static string CustomersAndSitesPermissionsTitle {
            get {
                return ResourceManager.GetString("CustomersAndSitesPermissionsTitle", resourceCulture);
            }
        }
        
        public static string CustomersDataWillBeLostWarning {
            get {
                return ResourceManager.GetString("CustomersDataWillBeLostWarning", resourceCulture);
            }
        }
        
        public static string DeletedOlderThan {
            get {
                return ResourceManager.GetString("DeletedOlderThan", resourceCulture);
            }
        }
        
        public static string DeleteGroupsConfirmation {
            get {
                return ResourceManager.GetString("DeleteGroupsConfirmation", resourceCulture);
            }
        }
        
        public static string DeleteUser {
            get {
                return ResourceManager.GetString("DeleteUser", resourceCulture);
            }
        }
        
        public static string DeletingPanelsText {
            get {
                return ResourceManager.GetString("DeletingPanelsText", resourceCulture);
            }
        }
        
        public static string DeletingSelectedActivityEvents {
            get {
                return ResourceManager.GetString("DeletingSelectedActivityEvents", resourceCulture);
            }
        }
        
        public static string DiagnosticsText {
            get {
                return ResourceManager.GetString("DiagnosticsText", resourceCulture);
            }
        }
        
        public static string EditCustomersAndSitesText {
            get {
                return ResourceManager.GetString("EditCustomersAndSitesText", resourceCulture);
            }
        }
        
        public static string EditOperatorsText {
            get {
                return ResourceManager.GetString("EditOperatorsText", resourceCulture);
            }
        }
        
        public static string EditPanelConfigurationDataText {
            get {
                return ResourceManager.GetString("EditPanelConfigurationDataText", resourceCulture);
            }
        }
        
        public static string EditUserGroupsInPanelText {
            get {
                return ResourceManager.GetString("EditUserGroupsInPanelText", resourceCulture);
            }
        }
        
        public static string EditUsersInPanelText {
            get {
                return ResourceManager.GetString("EditUsersInPanelText", resourceCulture);
            }
        }
        
        public static string EmptyName {
            get {
                return ResourceManager.GetString("EmptyName", resourceCulture);
            }
        }
        
        public static string ErrorCustomerNotExist {
            get {
                return ResourceManager.GetString("ErrorCustomerNotExist", resourceCulture);
            }
        }
        
        public static string ErrorCustomerNotSelected {
            get {
                return ResourceManager.GetString("ErrorCustomerNotSelected", resourceCulture);
            }
        }
        
        public static string ErrorEmptyGroupName {
            get {
                return ResourceManager.GetString("ErrorEmptyGroupName", resourceCulture);
            }
        }
        
        public static string ErrorEnterCorrectPassword {
            get {
                return ResourceManager.GetString("ErrorEnterCorrectPassword", resourceCulture);
            }
        }
        
        public static string ErrorEnteredPasswordsAreDifferent {
            get {
                return ResourceManager.GetString("ErrorEnteredPasswordsAreDifferent", resourceCulture);
            }
        }
        
        public static string ErrorEnterPassword {
            get {
                return ResourceManager.GetString("ErrorEnterPassword", resourceCulture);
            }
        }
        
        public static string ErrorEnterUserName {
            get {
                return ResourceManager.GetString("ErrorEnterUserName", resourceCulture);
            }
        }
        
        public static string ErrorGroupAlreadyExists {
            get {
                return ResourceManager.GetString("ErrorGroupAlreadyExists", resourceCulture);
            }
        }
        
        public static string ErrorGroupAssignedUsers {
            get {
                return ResourceManager.GetString("ErrorGroupAssignedUsers", resourceCulture);
            }
        }
        
        public static string ErrorGroupNameTooLong {
            get {
                return ResourceManager.GetString("ErrorGroupNameTooLong", resourceCulture);
            }
        }
        
        public static string ErrorGroupNameTooShort {
            get {
                return ResourceManager.GetString("ErrorGroupNameTooShort", resourceCulture);
            }
        }
        
        public static string ErrorInvalidCommonUsersDuress {
            get {
                return ResourceManager.GetString("ErrorInvalidCommonUsersDuress", resourceCulture);
            }
        }
        
        public static string ErrorInvalidCommonUserSettings {
            get {
                return ResourceManager.GetString("ErrorInvalidCommonUserSettings", resourceCulture);
            }
        }
        
        public static string ErrorInvalidCommonUsersMaxUserIndex {
            get {
                return ResourceManager.GetString("ErrorInvalidCommonUsersMaxUserIndex", resourceCulture);
            }
        }
        
        public static string ErrorInvalidCommonUsersMinUserIndex {
            get {
                return ResourceManager.GetString("ErrorInvalidCommonUsersMinUserIndex", resourceCulture);
            }
        }
        
        public static string ErrorInvalidCommonUsersPinLen {
            get {
                return ResourceManager.GetString("ErrorInvalidCommonUsersPinLen", resourceCulture);
            }
        }
        
        public static string ErrorInvalidPassword {
            get {
                return ResourceManager.GetString("ErrorInvalidPassword", resourceCulture);
            }
        }
        
        public static string ErrorInvalidPasswordLengthLong {
            get {
                return ResourceManager.GetString("ErrorInvalidPasswordLengthLong", resourceCulture);
            }
        }
        
        public static string ErrorInvalidPasswordLengthShort {
            get {
                return ResourceManager.GetString("ErrorInvalidPasswordLengthShort", resourceCulture);
            }
        }
        
        public static string ErrorInvalidUserName {
            get {
                return ResourceManager.GetString("ErrorInvalidUserName", resourceCulture);
            }
        }
        
        public static string ErrorInvalidUserNameLengthLong {
            get {
                return ResourceManager.GetString("ErrorInvalidUserNameLengthLong", resourceCulture);
            }
        }
        
        public static string ErrorInvalidUserNameLengthShort {
            get {
                return ResourceManager.GetString("ErrorInvalidUserNameLengthShort", resourceCulture);
            }
        }
        
        public static string ErrorOperatorPasswordNotDefined {
            get {
                return ResourceManager.GetString("ErrorOperatorPasswordNotDefined", resourceCulture);
            }
        }
        
        public static string ErrorReenterPassword {
            get {
                return ResourceManager.GetString("ErrorReenterPassword", resourceCulture);
            }
        }
        
        public static string ErrorTitle {
            get {
                return ResourceManager.GetString("ErrorTitle", resourceCulture);
            }
        }
        
        public static string ErrorUserAccountHasExpired {
            get {
                return ResourceManager.GetString("ErrorUserAccountHasExpired", resourceCulture);
            }
        }
        
        public static string ErrorUserAccountLocked {
            get {
                return ResourceManager.GetString("ErrorUserAccountLocked", resourceCulture);
            }
        }
        
        public static string ErrorUserAccountWillExpire {
            get {
                return ResourceManager.GetString("ErrorUserAccountWillExpire", resourceCulture);
            }
        }
        
        public static string ErrorUserAlreadyExists {
            get {
                return ResourceManager.GetString("ErrorUserAlreadyExists", resourceCulture);
            }
        }
        
        public static string ErrorUserGroupNotExist {
            get {
                return ResourceManager.GetString("ErrorUserGroupNotExist", resourceCulture);
            }
        }
        
        public static string ErrorUserGroupNotSelected {
            get {
                return ResourceManager.GetString("ErrorUserGroupNotSelected", resourceCulture);
            }
        }
        
        public static string ExpiredText {
            get {
                return ResourceManager.GetString("ExpiredText", resourceCulture);
            }
        }
        
        public static string ExportingSelectedActivityEvents {
            get {
                return ResourceManager.GetString("ExportingSelectedActivityEvents", resourceCulture);
            }
        }
        
        public static string ExportPanelConfigurationText {
            get {
                return ResourceManager.GetString("ExportPanelConfigurationText", resourceCulture);
            }
        }
        
        public static string FailedToChangeUserPassword {
            get {
                return ResourceManager.GetString("FailedToChangeUserPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap filter_color {
            get {
                object obj = ResourceManager.GetObject("filter_color", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string GeneratedByText {
            get {
                return ResourceManager.GetString("GeneratedByText", resourceCulture);
            }
        }
        
        public static string GeneratedOnText {
            get {
                return ResourceManager.GetString("GeneratedOnText", resourceCulture);
            }
        }
        
        public static string GlobalRolesText {
            get {
                return ResourceManager.GetString("GlobalRolesText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap GroupImage {
            get {
                object obj = ResourceManager.GetObject("GroupImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string HtmlCsvFileDialogFilter {
            get {
                return ResourceManager.GetString("HtmlCsvFileDialogFilter", resourceCulture);
            }
        }
        
        public static string HtmlFileDialogFilter {
            get {
                return ResourceManager.GetString("HtmlFileDialogFilter", resourceCulture);
            }
        }
        
        public static string MaximumNumberOfGroupsHasBeenReached {
            get {
                return ResourceManager.GetString("MaximumNumberOfGroupsHasBeenReached", resourceCulture);
            }
        }
        
        public static string MissingCustomerForLostSites {
            get {
                return ResourceManager.GetString("MissingCustomerForLostSites", resourceCulture);
            }
        }
        
        public static string MoveMultipleSitesToCustomer {
            get {
                return ResourceManager.GetString("MoveMultipleSitesToCustomer", resourceCulture);
            }
        }
        
        public static string MoveSiteConfirmation {
            get {
                return ResourceManager.GetString("MoveSiteConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap no_filter_color {
            get {
                object obj = ResourceManager.GetObject("no_filter_color", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string NoLimitText {
            get {
                return ResourceManager.GetString("NoLimitText", resourceCulture);
            }
        }
        
        public static string OperatorsActivityBackupReport {
            get {
                return ResourceManager.GetString("OperatorsActivityBackupReport", resourceCulture);
            }
        }
        
        public static string OperatorsActivityReportText {
            get {
                return ResourceManager.GetString("OperatorsActivityReportText", resourceCulture);
            }
        }
        
        public static string PanelRelatedRolesText {
            get {
                return ResourceManager.GetString("PanelRelatedRolesText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap PasswordImage {
            get {
                object obj = ResourceManager.GetObject("PasswordImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PermissionsHasBeenModifiedWarning {
            get {
                return ResourceManager.GetString("PermissionsHasBeenModifiedWarning", resourceCulture);
            }
        }
        
        public static string PreventGroupMessage {
            get {
                return ResourceManager.GetString("PreventGroupMessage", resourceCulture);
            }
        }
        
        public static string PreventMessage {
            get {
                return ResourceManager.GetString("PreventMessage", resourceCulture);
            }
        }
        
        public static string ReadAndWriteToPanelText {
            get {
                return ResourceManager.GetString("ReadAndWriteToPanelText", resourceCulture);
            }
        }
        
        public static string ReadFromPanelText {
            get {
                return ResourceManager.GetString("ReadFromPanelText", resourceCulture);
            }
        }
        
        public static string ReadingActivityLogToClean {
            get {
                return ResourceManager.GetString("ReadingActivityLogToClean", resourceCulture);
            }
        }
        
        public static string RemoveItems {
            get {
                return ResourceManager.GetString("RemoveItems", resourceCulture);
            }
        }
        
        public static string RemovingRestorePointsText {
            get {
                return ResourceManager.GetString("RemovingRestorePointsText", resourceCulture);
            }
        }
        
        public static string Report {
            get {
                return ResourceManager.GetString("Report", resourceCulture);
            }
        }
        
        public static string RoleColumnName {
            get {
                return ResourceManager.GetString("RoleColumnName", resourceCulture);
            }
        }
        
        public static string rpActionNameText {
            get {
                return ResourceManager.GetString("rpActionNameText", resourceCulture);
            }
        }
        
        public static string rpDateText {
            get {
                return ResourceManager.GetString("rpDateText", resourceCulture);
            }
        }
        
        public static string rpDeviceIdText {
            get {
                return ResourceManager.GetString("rpDeviceIdText", resourceCulture);
            }
        }
        
        public static string rpDeviceNameText {
            get {
                return ResourceManager.GetString("rpDeviceNameText", resourceCulture);
            }
        }
        
        public static string rpEntityIdText {
            get {
                return ResourceManager.GetString("rpEntityIdText", resourceCulture);
            }
        }
        
        public static string rpEntityIndexText {
            get {
                return ResourceManager.GetString("rpEntityIndexText", resourceCulture);
            }
        }
        
        public static string rpOperatorText {
            get {
                return ResourceManager.GetString("rpOperatorText", resourceCulture);
            }
        }
        
        public static string rpPcIdText {
            get {
                return ResourceManager.GetString("rpPcIdText", resourceCulture);
            }
        }
        
        public static string RunCommunicationMonitorGUIText {
            get {
                return ResourceManager.GetString("RunCommunicationMonitorGUIText", resourceCulture);
            }
        }
        
        public static string RunConfigurationManagerGUIText {
            get {
                return ResourceManager.GetString("RunConfigurationManagerGUIText", resourceCulture);
            }
        }
        
        public static string RunGUIClientText {
            get {
                return ResourceManager.GetString("RunGUIClientText", resourceCulture);
            }
        }
        
        public static string RunTaskSchedulerGUIText {
            get {
                return ResourceManager.GetString("RunTaskSchedulerGUIText", resourceCulture);
            }
        }
        
        public static string SaveButtonTitle {
            get {
                return ResourceManager.GetString("SaveButtonTitle", resourceCulture);
            }
        }
        
        public static string SecureAccessText {
            get {
                return ResourceManager.GetString("SecureAccessText", resourceCulture);
            }
        }
        
        public static string selActivationText {
            get {
                return ResourceManager.GetString("selActivationText", resourceCulture);
            }
        }
        
        public static string selChangeTypeText {
            get {
                return ResourceManager.GetString("selChangeTypeText", resourceCulture);
            }
        }
        
        public static string selCriteriaText {
            get {
                return ResourceManager.GetString("selCriteriaText", resourceCulture);
            }
        }
        
        public static string selCustomerText {
            get {
                return ResourceManager.GetString("selCustomerText", resourceCulture);
            }
        }
        
        public static string selDeviceText {
            get {
                return ResourceManager.GetString("selDeviceText", resourceCulture);
            }
        }
        
        public static string selEndDateText {
            get {
                return ResourceManager.GetString("selEndDateText", resourceCulture);
            }
        }
        
        public static string selOperatorsText {
            get {
                return ResourceManager.GetString("selOperatorsText", resourceCulture);
            }
        }
        
        public static string selPanelFilterText {
            get {
                return ResourceManager.GetString("selPanelFilterText", resourceCulture);
            }
        }
        
        public static string selPanelText {
            get {
                return ResourceManager.GetString("selPanelText", resourceCulture);
            }
        }
        
        public static string selSiteText {
            get {
                return ResourceManager.GetString("selSiteText", resourceCulture);
            }
        }
        
        public static string selStartDateText {
            get {
                return ResourceManager.GetString("selStartDateText", resourceCulture);
            }
        }
        
        public static string TakingPicturesText {
            get {
                return ResourceManager.GetString("TakingPicturesText", resourceCulture);
            }
        }
        
        public static string UncheckAllText {
            get {
                return ResourceManager.GetString("UncheckAllText", resourceCulture);
            }
        }
        
        public static string UploadingPanelEventLogText {
            get {
                return ResourceManager.GetString("UploadingPanelEventLogText", resourceCulture);
            }
        }
        
        public static string UserActivityFormTitle {
            get {
                return ResourceManager.GetString("UserActivityFormTitle", resourceCulture);
            }
        }
        
        public static string UserDoesNotHaveAccess {
            get {
                return ResourceManager.GetString("UserDoesNotHaveAccess", resourceCulture);
            }
        }
        
        public static string UserIsDeleted {
            get {
                return ResourceManager.GetString("UserIsDeleted", resourceCulture);
            }
        }
        
        public static string UsersDoNotExist {
            get {
                return ResourceManager.GetString("UsersDoNotExist", resourceCulture);
            }
        }
        
        public static string WarningTitle {
            get {
                return ResourceManager.GetString("WarningTitle", resourceCulture);
            }
        }

        internal static string InvalidFilePath {
            get {
                return ResourceManager.GetString("InvalidFilePath", resourceCulture);
            }
        }

        internal static string CategorisationMandatoryError {
            get {
                return ResourceManager.GetString("CategorisationMandatoryError", resourceCulture);
            }
        }

        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
    }
}

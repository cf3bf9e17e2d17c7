using System.Drawing;
using System.Globalization;
using System.Resources;

namespace GUIClient.Properties
{
    /// <summary>
    /// The client's strings (Resources.resx, embedded) and images. The images of the client are not in the
    /// tree: each image is a blank placeholder of the usual tool strip size.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new ResourceManager("GUIClient.Properties.Resources", typeof(Resources).Assembly);
                return resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        private static string GetString(string name) => ResourceManager.GetString(name, Culture);

        private static Bitmap Blank() => new Bitmap(16, 16);

        internal static string ATS8520Downloader => GetString("ATS8520Downloader");

        internal static string AccountCodeExists => GetString("AccountCodeExists");

        internal static string AccountCodeValidationError => GetString("AccountCodeValidationError");

        internal static string AddAllPanel => GetString("AddAllPanel");

        internal static string AddNewPanel => GetString("AddNewPanel");

        internal static string AddSelectedPanel => GetString("AddSelectedPanel");

        internal static string AllCommServicesNotResponding => GetString("AllCommServicesNotResponding");

        internal static string AppAbout => GetString("AppAbout");

        internal static string AppHelp => GetString("AppHelp");

        internal static string AppLog => GetString("AppLog");

        internal static string AppNotificationsMenuTitle => GetString("AppNotificationsMenuTitle");

        internal static string AppQuit => GetString("AppQuit");

        internal static string AppTermination => GetString("AppTermination");

        internal static string ApplicationEvent => GetString("ApplicationEvent");

        internal static string ApplicationLogEvent => GetString("ApplicationLogEvent");

        internal static string ApplicationLogView => GetString("ApplicationLogView");

        internal static string AssignedDeviceDetails => GetString("AssignedDeviceDetails");

        internal static string AsyncSelectPanelsCanceled => GetString("AsyncSelectPanelsCanceled");

        internal static string Backups => GetString("Backups");

        internal static string BoolPropFalse => GetString("BoolPropFalse");

        internal static string BoolPropTrue => GetString("BoolPropTrue");

        internal static string C4UsersByCardsFileFormatDescription => GetString("C4UsersByCardsFileFormatDescription");

        internal static string C4UsersFileFormatDescription => GetString("C4UsersFileFormatDescription");

        internal static string CancelingConnectioToService => GetString("CancelingConnectioToService");

        internal static string CannotDisconnect => GetString("CannotDisconnect");

        internal static string CannotRemove => GetString("CannotRemove");

        internal static string CommServiceConnectionLost => GetString("CommServiceConnectionLost");

        internal static string CommServiceNotFound => GetString("CommServiceNotFound");

        internal static string CommServicesLimitReached => GetString("CommServicesLimitReached");

        internal static string CommandNotRecognized => GetString("CommandNotRecognized");

        internal static string CommonUserIndex => GetString("CommonUserIndex");

        internal static string CommonUserNewFullName => GetString("CommonUserNewFullName");

        internal static string CommonUserPropAreaCode => GetString("CommonUserPropAreaCode");

        internal static string CommonUserPropCard => GetString("CommonUserPropCard");

        internal static string CommonUserPropCity => GetString("CommonUserPropCity");

        internal static string CommonUserPropCompany => GetString("CommonUserPropCompany");

        internal static string CommonUserPropCountry => GetString("CommonUserPropCountry");

        internal static string CommonUserPropDepartment => GetString("CommonUserPropDepartment");

        internal static string CommonUserPropEMail => GetString("CommonUserPropEMail");

        internal static string CommonUserPropExtendedAccess => GetString("CommonUserPropExtendedAccess");

        internal static string CommonUserPropExtendedAccessHint => GetString("CommonUserPropExtendedAccessHint");

        internal static string CommonUserPropFax => GetString("CommonUserPropFax");

        internal static string CommonUserPropFirstName => GetString("CommonUserPropFirstName");

        internal static string CommonUserPropFullName => GetString("CommonUserPropFullName");

        internal static string CommonUserPropLastName => GetString("CommonUserPropLastName");

        internal static string CommonUserPropMobilePhone => GetString("CommonUserPropMobilePhone");

        internal static string CommonUserPropMobilePhoneHint => GetString("CommonUserPropMobilePhoneHint");

        internal static string CommonUserPropPhone => GetString("CommonUserPropPhone");

        internal static string CommonUserPropPin => GetString("CommonUserPropPin");

        internal static string CommonUserPropPrivileged => GetString("CommonUserPropPrivileged");

        internal static string CommonUserPropStreet => GetString("CommonUserPropStreet");

        internal static string CommonUserPropTrace => GetString("CommonUserPropTrace");

        internal static string CommonUserServiceErrorInvalidCard => GetString("CommonUserServiceErrorInvalidCard");

        internal static string CommonUserServiceErrorInvalidPin => GetString("CommonUserServiceErrorInvalidPin");

        internal static string CommonUserServiceErrorTooManyPins => GetString("CommonUserServiceErrorTooManyPins");

        internal static string CommonUserServiceErrorUserAlreadyExists => GetString("CommonUserServiceErrorUserAlreadyExists");

        internal static string CommonUserServiceErrorUserDoesNotExists => GetString("CommonUserServiceErrorUserDoesNotExists");

        internal static string CommonUserServiceErrorUserIndexToHigh => GetString("CommonUserServiceErrorUserIndexToHigh");

        internal static string CommonUserServiceErrorUserIndexToLow => GetString("CommonUserServiceErrorUserIndexToLow");

        internal static string CommonUserServiceErrorUserLimitReached => GetString("CommonUserServiceErrorUserLimitReached");

        internal static string CommonUsersAssign => GetString("CommonUsersAssign");

        internal static string CommonUsersChange => GetString("CommonUsersChange");

        internal static string CommonUsersDetach => GetString("CommonUsersDetach");

        internal static string CommonUsersMenuName => GetString("CommonUsersMenuName");

        internal static string CommonUsersSiteNotSupported => GetString("CommonUsersSiteNotSupported");

        internal static string CommonUsersWriteStatusPending => GetString("CommonUsersWriteStatusPending");

        internal static string CommunicationError => GetString("CommunicationError");

        internal static string Compare => GetString("Compare");

        internal static string ComparisonReport => GetString("ComparisonReport");

        internal static string ConfigOptions => GetString("ConfigOptions");

        internal static string ConfirmTitle => GetString("ConfirmTitle");

        internal static string ConflictDeviceDetails => GetString("ConflictDeviceDetails");

        internal static string Connected => GetString("Connected");

        internal static string ConnectedDeviceGroupAssigned => GetString("ConnectedDeviceGroupAssigned");

        internal static string ConnectedDeviceGroupConflict => GetString("ConnectedDeviceGroupConflict");

        internal static string ConnectedDeviceGroupUnassigned => GetString("ConnectedDeviceGroupUnassigned");

        internal static string ConnectedToServiceInfo => GetString("ConnectedToServiceInfo");

        internal static string ConnectingToService => GetString("ConnectingToService");

        internal static string Connection => GetString("Connection");

        internal static string ConnectionLost => GetString("ConnectionLost");

        internal static string ConnectionTest => GetString("ConnectionTest");

        internal static string Current => GetString("Current");

        internal static string CustomerSite => GetString("CustomerSite");

        internal static string DefaultConnectionYes => GetString("DefaultConnectionYes");

        internal static string DefaultNativeExportFileDescription => GetString("DefaultNativeExportFileDescription");

        internal static string Delete => GetString("Delete");

        internal static string DeletePanel => GetString("DeletePanel");

        internal static string DeviceAlreadyAssigned => GetString("DeviceAlreadyAssigned");

        internal static string DeviceRestoreConfirmation => GetString("DeviceRestoreConfirmation");

        internal static string DevicesNotResponding => GetString("DevicesNotResponding");

        internal static string DevicesNotRespondingNoFailureLog => GetString("DevicesNotRespondingNoFailureLog");

        internal static string Disconnect => GetString("Disconnect");

        internal static string Discover => GetString("Discover");

        internal static string DiscoverHint => GetString("DiscoverHint");

        internal static string EmptyName => GetString("EmptyName");

        internal static string ErrorCannotRestoreConnectedDevice => GetString("ErrorCannotRestoreConnectedDevice");

        internal static string ErrorClientIsNotResponding => GetString("ErrorClientIsNotResponding");

        internal static string ErrorCommonUsersLongBusy => GetString("ErrorCommonUsersLongBusy");

        internal static string ErrorDatabaseSetup => GetString("ErrorDatabaseSetup");

        internal static string ErrorDeviceNotSupported => GetString("ErrorDeviceNotSupported");

        internal static string ErrorNoAccessToBrowseDevice => GetString("ErrorNoAccessToBrowseDevice");

        internal static string ErrorTitle => GetString("ErrorTitle");

        internal static string ErrorUserAccountHasExpired => GetString("ErrorUserAccountHasExpired");

        internal static string ErrorUserAccountWillExpire => GetString("ErrorUserAccountWillExpire");

        internal static string ExpectedOneTaskToImport => GetString("ExpectedOneTaskToImport");

        internal static string ExpectedTaskForOneDevice => GetString("ExpectedTaskForOneDevice");

        internal static string Export => GetString("Export");

        internal static string Files => GetString("Files");

        internal static string FinalBackup => GetString("FinalBackup");

        internal static string HtmlFileDialogFilter => GetString("HtmlFileDialogFilter");

        internal static string Import => GetString("Import");

        internal static string InitialBackup => GetString("InitialBackup");

        internal static string InterimBackup => GetString("InterimBackup");

        internal static string Logged => GetString("Logged");

        internal static string MINETECMultiuserDownloader => GetString("MINETECMultiuserDownloader");

        internal static string MINETECStandaloneDownloader => GetString("MINETECStandaloneDownloader");

        internal static string Monitor => GetString("Monitor");

        internal static string MonitorHint => GetString("MonitorHint");

        internal static string New => GetString("New");

        internal static string NoCSDefined => GetString("NoCSDefined");

        internal static string NoCommSevice => GetString("NoCommSevice");

        internal static string NoDeviceAvaialble => GetString("NoDeviceAvaialble");

        internal static string NoDeviceHeartBeat => GetString("NoDeviceHeartBeat");

        internal static string NoOHDefined => GetString("NoOHDefined");

        internal static string NoPanelMessage => GetString("NoPanelMessage");

        internal static string NoSiteAssigned => GetString("NoSiteAssigned");

        internal static string NotAllCommServicesResponding => GetString("NotAllCommServicesResponding");

        internal static string OHCallback => GetString("OHCallback");

        internal static string OHCallbackNotsupported => GetString("OHCallbackNotsupported");

        internal static string OHNotResponding => GetString("OHNotResponding");

        internal static string OperationInProgress => GetString("OperationInProgress");

        internal static string Panel => GetString("Panel");

        internal static string PanelAssignments => GetString("PanelAssignments");

        internal static string PanelCredentialsMenuHint => GetString("PanelCredentialsMenuHint");

        internal static string PanelCredentialsMenuText => GetString("PanelCredentialsMenuText");

        internal static string PanelLocked => GetString("PanelLocked");

        internal static string PanelNumbersLimitReached => GetString("PanelNumbersLimitReached");

        internal static string Panels => GetString("Panels");

        internal static string RPFinalCreate => GetString("RPFinalCreate");

        internal static string RPInitialCreate => GetString("RPInitialCreate");

        internal static string RPInterimCreate => GetString("RPInterimCreate");

        internal static string ReadFromFile => GetString("ReadFromFile");

        internal static string RemoveAllPanel => GetString("RemoveAllPanel");

        internal static string RemovePanel => GetString("RemovePanel");

        internal static string RemoveSelectedPanel => GetString("RemoveSelectedPanel");

        internal static string ReportFiles => GetString("ReportFiles");

        internal static string RequestSucceeded => GetString("RequestSucceeded");

        internal static string RestartApplicationToApplySettingsChange => GetString("RestartApplicationToApplySettingsChange");

        internal static string RestorePoint => GetString("RestorePoint");

        internal static string RestorePointInfoForComparing => GetString("RestorePointInfoForComparing");

        internal static string RestorePoints => GetString("RestorePoints");

        internal static string RingingTime0Hint => GetString("RingingTime0Hint");

        internal static string SafetelConnectionPortDisplay => GetString("SafetelConnectionPortDisplay");

        internal static string SafetelTimeoutConnectionDisplay => GetString("SafetelTimeoutConnectionDisplay");

        internal static string SafetelTimeoutLoginDisplay => GetString("SafetelTimeoutLoginDisplay");

        internal static string SafetelTimeoutPingDisplay => GetString("SafetelTimeoutPingDisplay");

        internal static string SafetelTimeoutPongDisplay => GetString("SafetelTimeoutPongDisplay");

        internal static string SafetelTimeoutQuitDisplay => GetString("SafetelTimeoutQuitDisplay");

        internal static string Scheduler => GetString("Scheduler");

        internal static string SchedulerHint => GetString("SchedulerHint");

        internal static string SelectedDatabaseHasIncorrectVersion => GetString("SelectedDatabaseHasIncorrectVersion");

        internal static string SelectedInvalidTemplate => GetString("SelectedInvalidTemplate");

        internal static string ServiceConnectionProblem => GetString("ServiceConnectionProblem");

        internal static string ServiceError => GetString("ServiceError");

        internal static string SetOfPanelLimit => GetString("SetOfPanelLimit");

        internal static string SetOfPanelLimitNQ => GetString("SetOfPanelLimitNQ");

        internal static string StoreInFile => GetString("StoreInFile");

        internal static string TaskImportError => GetString("TaskImportError");

        internal static string TaskNotFound => GetString("TaskNotFound");

        internal static string Templates => GetString("Templates");

        internal static string UnassignedDeviceDetails => GetString("UnassignedDeviceDetails");

        internal static string UndefinedError => GetString("UndefinedError");

        internal static string UniversalTemplateFormatInfo => GetString("UniversalTemplateFormatInfo");

        internal static string WaitingForPanel => GetString("WaitingForPanel");

        internal static string WarningReassingDevice => GetString("WarningReassingDevice");

        internal static string WarningTitle => GetString("WarningTitle");

        internal static string WorkingPanelsView => GetString("WorkingPanelsView");

        internal static string WriteCommonUsersTaskDescription => GetString("WriteCommonUsersTaskDescription");

        internal static string XmlFileDialogFilter => GetString("XmlFileDialogFilter");

        internal static string cmdOfflineUnavailable => GetString("cmdOfflineUnavailable");

        internal static string cmdParamsCodeInvalid => GetString("cmdParamsCodeInvalid");

        internal static string cmdParamsDuplicated => GetString("cmdParamsDuplicated");

        internal static string cmdParamsInvalidMode => GetString("cmdParamsInvalidMode");

        internal static string cmdParamsInvalidNoCode => GetString("cmdParamsInvalidNoCode");

        internal static string cmdParamsInvalidNoPanel => GetString("cmdParamsInvalidNoPanel");

        internal static string cmdParamsInvalidNoPanelReadOnly => GetString("cmdParamsInvalidNoPanelReadOnly");

        internal static string cmdParamsInvalidStatusFile => GetString("cmdParamsInvalidStatusFile");

        internal static string cmdParamsInvalidTask => GetString("cmdParamsInvalidTask");

        internal static string cmdParamsInvalidUnknown => GetString("cmdParamsInvalidUnknown");

        internal static string cmdReadUnavailable => GetString("cmdReadUnavailable");

        internal static string cmdUnavailable => GetString("cmdUnavailable");

        internal static string restorePointCompared => GetString("restorePointCompared");

        internal static string restorePointCreated => GetString("restorePointCreated");

        internal static string restorePointExported => GetString("restorePointExported");

        internal static string restorePointRemoved => GetString("restorePointRemoved");

        internal static string restorePointRestored => GetString("restorePointRestored");

        internal static string tbFilter => GetString("tbFilter");

        internal static Bitmap AddNewImage => Blank();

        internal static Bitmap Animation => Blank();

        internal static Bitmap ApplicationLog => Blank();

        internal static Bitmap CloseImage => Blank();

        internal static Bitmap CommonUsersImage => Blank();

        internal static Bitmap CompareImage => Blank();

        internal static Bitmap ConnectedImage => Blank();

        internal static Bitmap ConnectionsImage => Blank();

        internal static Bitmap CreateNewConnectionImage => Blank();

        internal static Bitmap CredentialsImage => Blank();

        internal static Bitmap CustomerImage => Blank();

        internal static Bitmap DisconnectImage => Blank();

        internal static Bitmap EditTagsImage => Blank();

        internal static Bitmap ExportImage => Blank();

        internal static Bitmap HelpImage => Blank();

        internal static Bitmap ImportImage => Blank();

        internal static Bitmap MessageImage => Blank();

        internal static Bitmap PanelsImage => Blank();

        internal static Bitmap PasswordImage => Blank();

        internal static Bitmap RemoveImage => Blank();

        internal static Bitmap RestorePontsImage => Blank();

        internal static Bitmap SchedulerImage => Blank();

        internal static Bitmap ServersImage => Blank();

        internal static Bitmap WarningSmall => Blank();

        internal static Bitmap about => Blank();

        internal static Bitmap connectionsTestImage => Blank();

        internal static Bitmap panelSet => Blank();

        internal static Bitmap parameter => Blank();
    }
}

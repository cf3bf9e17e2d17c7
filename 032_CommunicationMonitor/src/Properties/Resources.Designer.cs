namespace CommunicationMonitor.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CommunicationMonitor.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap AboutImage {
            get {
                object obj = ResourceManager.GetObject("AboutImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string AlreadyRunningWarning {
            get {
                return ResourceManager.GetString("AlreadyRunningWarning", resourceCulture);
            }
        }

        internal static string ApplicationVersion {
            get {
                return ResourceManager.GetString("ApplicationVersion", resourceCulture);
            }
        }

        internal static string CancelOperation {
            get {
                return ResourceManager.GetString("CancelOperation", resourceCulture);
            }
        }

        internal static string CheckingOperation {
            get {
                return ResourceManager.GetString("CheckingOperation", resourceCulture);
            }
        }

        internal static string CheckingStatus {
            get {
                return ResourceManager.GetString("CheckingStatus", resourceCulture);
            }
        }

        internal static string CloseConfirmation {
            get {
                return ResourceManager.GetString("CloseConfirmation", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap CloseImage {
            get {
                object obj = ResourceManager.GetObject("CloseImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ControlState {
            get {
                return ResourceManager.GetString("ControlState", resourceCulture);
            }
        }

        internal static string DefaultSystemCultureItemName {
            get {
                return ResourceManager.GetString("DefaultSystemCultureItemName", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap DeleteImage {
            get {
                object obj = ResourceManager.GetObject("DeleteImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap DetailImage {
            get {
                object obj = ResourceManager.GetObject("DetailImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string DiagnosingState {
            get {
                return ResourceManager.GetString("DiagnosingState", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap DisconnectImage {
            get {
                object obj = ResourceManager.GetObject("DisconnectImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string DisconnectOperation {
            get {
                return ResourceManager.GetString("DisconnectOperation", resourceCulture);
            }
        }

        internal static string ErrorDatabaseSetup {
            get {
                return ResourceManager.GetString("ErrorDatabaseSetup", resourceCulture);
            }
        }

        internal static string ErrorReadingConfigFile {
            get {
                return ResourceManager.GetString("ErrorReadingConfigFile", resourceCulture);
            }
        }

        internal static string ErrorTitle {
            get {
                return ResourceManager.GetString("ErrorTitle", resourceCulture);
            }
        }

        internal static string ErrorUserAccountHasExpired {
            get {
                return ResourceManager.GetString("ErrorUserAccountHasExpired", resourceCulture);
            }
        }

        internal static string ErrorUserAccountWillExpire {
            get {
                return ResourceManager.GetString("ErrorUserAccountWillExpire", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap FilterImage {
            get {
                object obj = ResourceManager.GetObject("FilterImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap HelpImage {
            get {
                object obj = ResourceManager.GetObject("HelpImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string Logged {
            get {
                return ResourceManager.GetString("Logged", resourceCulture);
            }
        }

        internal static string ModemUnused {
            get {
                return ResourceManager.GetString("ModemUnused", resourceCulture);
            }
        }

        internal static string ModemUsed {
            get {
                return ResourceManager.GetString("ModemUsed", resourceCulture);
            }
        }

        internal static string MonitorProductTitle {
            get {
                return ResourceManager.GetString("MonitorProductTitle", resourceCulture);
            }
        }

        internal static string NoConnectionSettingsError {
            get {
                return ResourceManager.GetString("NoConnectionSettingsError", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap NoFilterImage {
            get {
                object obj = ResourceManager.GetObject("NoFilterImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string NoneState {
            get {
                return ResourceManager.GetString("NoneState", resourceCulture);
            }
        }

        internal static string NotWorkingStatus {
            get {
                return ResourceManager.GetString("NotWorkingStatus", resourceCulture);
            }
        }

        internal static string OfflineState {
            get {
                return ResourceManager.GetString("OfflineState", resourceCulture);
            }
        }

        internal static string OnlineState {
            get {
                return ResourceManager.GetString("OnlineState", resourceCulture);
            }
        }

        internal static string OperatorName {
            get {
                return ResourceManager.GetString("OperatorName", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap OptionsImage {
            get {
                object obj = ResourceManager.GetObject("OptionsImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PasswordImage {
            get {
                object obj = ResourceManager.GetObject("PasswordImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string QuestionTitle {
            get {
                return ResourceManager.GetString("QuestionTitle", resourceCulture);
            }
        }

        internal static string ReadingLogState {
            get {
                return ResourceManager.GetString("ReadingLogState", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap RefreshImage {
            get {
                object obj = ResourceManager.GetObject("RefreshImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string RestartApplicationToApplySettingsChange {
            get {
                return ResourceManager.GetString("RestartApplicationToApplySettingsChange", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap RestartImage {
            get {
                object obj = ResourceManager.GetObject("RestartImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string RestartOperation {
            get {
                return ResourceManager.GetString("RestartOperation", resourceCulture);
            }
        }

        internal static string RestartServiceModemsQuestion {
            get {
                return ResourceManager.GetString("RestartServiceModemsQuestion", resourceCulture);
            }
        }

        internal static string RestartServiceQuestion {
            get {
                return ResourceManager.GetString("RestartServiceQuestion", resourceCulture);
            }
        }

        internal static string SelectedDatabaseHasIncorrectVersion {
            get {
                return ResourceManager.GetString("SelectedDatabaseHasIncorrectVersion", resourceCulture);
            }
        }

        internal static string SelectedDatabaseIsInvalid {
            get {
                return ResourceManager.GetString("SelectedDatabaseIsInvalid", resourceCulture);
            }
        }

        internal static string SelectedDatabaseIsNotProperlyInstalled {
            get {
                return ResourceManager.GetString("SelectedDatabaseIsNotProperlyInstalled", resourceCulture);
            }
        }

        internal static string ServiceIsWorking {
            get {
                return ResourceManager.GetString("ServiceIsWorking", resourceCulture);
            }
        }

        internal static string ServiceNotWorkingError {
            get {
                return ResourceManager.GetString("ServiceNotWorkingError", resourceCulture);
            }
        }

        internal static string SynchronizingState {
            get {
                return ResourceManager.GetString("SynchronizingState", resourceCulture);
            }
        }

        internal static string TaskScheduler {
            get {
                return ResourceManager.GetString("TaskScheduler", resourceCulture);
            }
        }

        internal static string WarningTitle {
            get {
                return ResourceManager.GetString("WarningTitle", resourceCulture);
            }
        }

        internal static string WorkingStatus {
            get {
                return ResourceManager.GetString("WorkingStatus", resourceCulture);
            }
        }
    }
}

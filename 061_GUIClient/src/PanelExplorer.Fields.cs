using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using Crownwood.Magic.Docking;
using GUIClient.Api;
using GUIClient.Controls;
using GUIClient.CommonUsers;
using LicensingModels;
using RalroLin.Api;
using ServicesManager;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

namespace GUIClient
{
    // The fields and designer controls of the main window, which its other pieces use.
    internal partial class PanelExplorer
    {
        /// <summary>
        /// Most panels the working set holds at once.
        /// </summary>
        private const int MAX_SELECTED_PANELS = 10;

        /// <summary>
        /// Request sent to a service's OH (overhead) channel to have a panel call back.
        /// </summary>
        private const string OH_CALLBACK_REQUEST = "CALLBACK";

        #region services

        private readonly ICommServiceFactory commServiceFactory;
        private readonly IUserSettings userSettings;
        private readonly IServiceSettings serviceSettings;
        private readonly IHelpFile helpFile;
        private readonly ICustomerSitePresenter customerSitePresenter;
        private readonly IApplicationEnvironmentInfo appEnvironment;
        private readonly IContextFactory contextFactory;
        private readonly IRunningPlugins plugins;
        private readonly IApplicationSession appSession;
        private readonly IDeviceLocker deviceLocker;
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IUdFailureLog failureLog;
        private readonly IAuthorizationManager authorizationManager;
        private readonly IUdEnvironmentInfo environmentInfo;
        private readonly IAppType appType;
        private readonly ISettingsLocations settingsLocations;
        private readonly IActivityLogger activityLogger;
        private readonly IUdAuthorizationParametersHelper authorizationHelper;
        private readonly ICommandLineArgs commandLineArgs;
        private readonly ISupportedUILanguages supportedUILanguages;
        private readonly ILog log;
        private readonly IAppLog appLog;
        private readonly IEnumerable<Assembly> pluginComponents;
        private readonly IUdQuery udQuery;
        private readonly IAuthorizationTimerFactory authorizationTimerFactory;
        private readonly IApplicationTypeId applicationTypeId;
        private readonly IModelLimits licenseLimits;
        private readonly IWaitMode waitMode;
        private readonly IStatusFileMaker statusFileMaker;
        private readonly IIdleDetector idleDetector;
        private readonly IApplicationSettings applicationSettings;

        #endregion

        #region state

        private readonly ProgressTimerService progressTimerService;
        private readonly ReleaseDevicesCheckTimerService releaseDevicesCheckTimerService;
        private readonly DockingManager dockingManager;
        private readonly WorkingPanelsControl panelsControl;
        private readonly ApplicationLogCtrl appLogControl;
        private readonly IGuiServiceManager serviceManager;

        private PanelList panelList = new PanelList();
        private int[] selectedPanelList;
        private OHServicesSelection oHServices;
        private SynchronizationContext synchronizationContext;
        private ISmartNotificationEngine smartNotificationEngine;
        private ToolStripItem smartMessageslToolStripItem;
        private ToolStripItem panelsButton;
        private Task selectPanelsActive;
        private System.Threading.Timer keepAliveTimer;
        private IDisposable authorizationTimer;
        private bool commServiceInFault;
        private bool selectingServiceInProgress;
        private bool displayChannelFault;
        private int startServiceId;
        private int startPSTNServiceId;
        private int startTDA75ServiceId;

        private bool logUnReadEvent;

        /// <summary>
        /// Set while the application log holds an error the user has not looked at; the error label
        /// of the status strip shows it.
        /// </summary>
        private bool LogUnReadEvent
        {
            get => this.logUnReadEvent;
            set
            {
                this.logUnReadEvent = value;
                this.errorEventStatus.Visible = value;
            }
        }

        #endregion

        #region designer controls

        private System.ComponentModel.IContainer components;
        private ToolStrip appMainToolStrip;
        private ToolStripLabel toolStripLabel2;
        private ToolStripButton workingPanelsBtn;
        private ToolStripButton toolStripButton1;
        private ToolStripButton tsChangePas;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel toolStripStatusUnassignedDevice;
        private ToolStripStatusLabel errorEventStatus;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private TabControlEx tabControl1;
        private ToolStrip openPanelToolStrip;
        private ImageList imageList1;
        private ContextMenuStrip TreeNoSelection;
        private ToolStripMenuItem addDBToolStripMenuItem;
        private System.Windows.Forms.Timer panelProgressTimer;
        private System.Windows.Forms.Timer timerStatus;
        private HelpProvider helpProvider1;
        private ToolTip toolTip1;
        private System.Windows.Forms.Timer logTimer;

        #endregion

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}

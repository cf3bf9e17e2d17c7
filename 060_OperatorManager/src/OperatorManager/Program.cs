using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using ConfigurationConfig;
using ConfigurationConfig.Api;
using OperatorManager.Properties;
using RalroLin;
using RalroLin.Api;
using RalroLin.Errors;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.IoC;
using ZalvaRel.Settings;
using static UdPluginApi.Data.UdPermissionType;
using static RalroLin.Api.DefaultAppType;
using static RalroLin.Api.SessionType;

namespace OperatorManager
{
  /// <summary>
  /// The <see cref="Program"/> class represents the program entry point and is only used for bootstrapping.
  /// </summary>
  internal static class Program
  {
    private static readonly UdHelp help = new UdHelp("ATS8550main.chm");
    internal static string HelpFilePath => help.Location;

    internal static UserSettings UserSettings { get; set; }
    internal static ServiceSettings ServiceSettings { get; set; }

    /// <summary>
    /// Any version mismatch becomes a message that lists the current and expected versions, which
    /// Main shows in its error box before exiting.
    /// </summary>
    private static void InitializeDatabase(IServiceProvider serviceProvider)
    {
      // attempt to resolve an IApplicationEnvironmentInfo to trigger the database configuration in the container
      try
      {
        serviceProvider.Resolve<IApplicationEnvironmentInfo>();
      }
      catch (VersionMismatchException ex)
      {
        throw new Exception(string.Format(Resources.SelectedDatabaseHasIncorrectVersion, ex.CurrentVersion, ex.ExpectedVersion), ex);
      }
    }

    /// <summary>
    /// Stores some settings for the next time the application is used.
    /// </summary>
    /// <param name="failureLog">ouputs internal failures to a log file</param>
    /// <param name="settingsLocations">the locations of the user, application data, service, and common settings</param>
    public static void SaveSettings(IUdFailureLog failureLog, ISettingsLocations settingsLocations)
    {
      // store off information required upon next startup
      var userSettingsFile = settingsLocations.User;

      // the consuming code can ignore the call's success
      UserSettings.SaveCulture(failureLog, userSettingsFile);
      UserSettings.SaveLastLogin(failureLog, userSettingsFile);
    }

    private static void LoadOperatorManagerSettings(IUdFailureLog failureLog, ISettingsLocations settingsLocations)
    {
      // restore required info from last session
      var userSettingsFile = settingsLocations.User;
      var settingsResult = BaseSettings<UserSettings>.LoadFromFile(failureLog, userSettingsFile);
      UserSettings = settingsResult.Value;

      if (ConfigurationManager.ConnectionStrings[UserSettings.DatabaseConnection] == null)
      {
        // A saved connection name that no longer exists in the config file falls back to the first
        // entry, so a renamed or removed entry does not block startup.
        UserSettings.DatabaseConnection = ConfigurationManager.ConnectionStrings[0].Name;
      }
    }

    [STAThread]
    private static void Main()
    {
      // configure the container
      var serviceProvider = Bootstrap();

      // named mutex for this application
      var mutex = new Mutex(true, Resources.OperatorManagerProductTitle, out var createdNew);

      try
      {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        // Stop before any service resolution: the database setup and the fallback to the first
        // connection string both need at least one configured connection string.
        if (ConfigurationManager.ConnectionStrings.Count <= 0)
        {
          MessageBox.Show(Resources.ErrorDatabaseSetup, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }

        // finish configuration
        InitializeDatabase(serviceProvider);
        var settingsLocations = serviceProvider.Resolve<ISettingsLocations>();
        var failureLog = serviceProvider.Resolve<IUdFailureLog>();
        var environmentInfo = serviceProvider.Resolve<IUdEnvironmentInfo>();
        var configAuth = serviceProvider.Resolve<IAuthorizationManager>();

        // Loading must precede culture setup and the form, since both read UserSettings, which
        // stays null until this point.
        LoadOperatorManagerSettings(failureLog, settingsLocations);
        // Set before any form is created so that localized resources load in the saved language.
        SetupActiveCulture();

        // Load External Plugins
        var loader = serviceProvider.Resolve<IPluginLoader>();
        // Plugins are loaded after the container is configured and before login, so services they
        // register can be used during login and by the form.
        loader.LoadPlugins(serviceProvider);

        var appType = serviceProvider.Resolve<IAppType>();
        // Any value other than "3" falls back to the operator manager title.
        var appName = appType.Value switch
        {
          "2" => Resources.OperatorManagerProductTitle,
          "3" => Resources.ATS8520ProductTitle,
          _ => Resources.OperatorManagerProductTitle,
        };

        var result = configAuth.Login(appName);

        if (!result)
          return;

        // A user who logs in but lacks this permission exits silently, and no usage event is
        // recorded for them.
        if (!configAuth.IsAuthorized(SwitchListControl))
          return;

        var activityLogger = serviceProvider.Resolve<IActivityLogger>();

        // Records one usage event for each authorized start, tagged with the user name and the
        // machine name.
        activityLogger.StoreEvent(new ActivityEvent(configAuth.GetUserName(), Environment.MachineName, ActivityEventType.Usage));

        // create form and run it
        var form = new OperatorForm(
          serviceProvider.Resolve<IUdDbConnectionFactory>(),
          environmentInfo,
          failureLog,
          serviceProvider.Resolve<IUdSysConfig>(),
          appType,
          serviceProvider.Resolve<ISettingsLocations>(),
          activityLogger,
          serviceProvider.Resolve<ISupportedUILanguages>(),
          serviceProvider.Resolve<IPresenterService>(),
          serviceProvider.Resolve<IUserService>(),
          serviceProvider.Resolve<IAuthorizationTimerFactory>(),
          serviceProvider.Resolve<IUserPresentationService>(),
          serviceProvider.Resolve<IGroupService>(),
          configAuth);

        Application.Run(form);

        // Reached only after the main window closes normally; an exception thrown from the form
        // skips saving.
        SaveSettings(failureLog, settingsLocations);
      }
      catch (Exception exception)
      {
        // Any startup or runtime failure is only shown to the user; the process then ends without
        // saving settings.
        MessageBox.Show(exception.Message, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        // Runs on every exit path, including the early returns after a failed login or
        // authorization.
        if (createdNew)
          mutex.ReleaseMutex();
      }
    }

    private static void SetupActiveCulture()
    {
      // get stored culture
      var userCulture = UserSettings.UserCulture;

      // cultures are not configured on every setup so only try if it's not blank
      // and if it's different from the currently set culture setting
      if (!string.IsNullOrWhiteSpace(userCulture) && !StringComparer.Ordinal.Equals(userCulture, Thread.CurrentThread.CurrentUICulture.Name))
      {
        try
        {
          // update the active culture to the one stored in the settings
          var newCulture = new CultureInfo(userCulture);
          Thread.CurrentThread.CurrentUICulture = newCulture;
          // The default is also set so that threads started later use the same UI culture instead
          // of the system one.
          CultureInfo.DefaultThreadCurrentUICulture = newCulture;
        }
        catch (Exception)
        {
          // swallow invalid culture or default thread culture assignment
        }
      }
    }

    private static IServiceProvider Bootstrap()
    {
      return IocBuilder.Create()
        .RegisterAppTools(Dot4, Dedicated, Guid.Empty)
        .RegisterConfigurationConfig()
        .ToServiceProvider();
    }
  }
}

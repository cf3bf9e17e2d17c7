/*
 * Logs the operator in before the main form appears. For command-line device work it first tries
 * to log in the current user without a prompt and, on success, requires rights to the panel the
 * arguments name unless no panel resolves. Otherwise it falls back to an interactive login whose
 * title depends on the application type.
 */
using System.Linq;
using GUIClient.Extensions;
using RalroLin.Api;
using UdPluginApi.Framework;

namespace GUIClient.Services
{
    internal sealed class LoginOperator : Api.ILoginOperator
    {
        #region fields

        readonly ConfigurationConfig.Api.IAuthorizationManager authorizationManager;
        readonly RalroLin.Api.IAppType appType;
        readonly IUdDbConnectionFactory appDbFactory;
        readonly Api.ICommandLineArgs cmdArgs;

        #endregion

        #region internals

        internal LoginOperator(
            ConfigurationConfig.Api.IAuthorizationManager authorizationManager,
            RalroLin.Api.IAppType appType,
            IUdDbConnectionFactory appDbFactory,
            Api.ICommandLineArgs cmdArgs)
        {
            this.authorizationManager = authorizationManager;
            this.appType = appType;
            this.appDbFactory = appDbFactory;
            this.cmdArgs = cmdArgs;
        }

        #endregion

        #region privates

        #region methods
        #endregion

        #endregion

        #region Api.ILoginOperator

        bool Api.ILoginOperator.Login()
        {
            // && binds tighter than ||, so this path is tried when arguments are enabled with a
            // panel code, or whenever a status path is set even with arguments disabled. If
            // LoginCurrentUser fails, control falls through to the interactive login.
            if (cmdArgs.Enabled && !string.IsNullOrEmpty(cmdArgs.PanelCode) || !string.IsNullOrEmpty(cmdArgs.StatusPath))
            {
                if (this.authorizationManager.LoginCurrentUser())
                {
                    // Check if current user has permissions to work on the device. 
                    // If it is global task, it will be imported, no matter the permissions.
                    var panelId = cmdArgs.GetPanelId(appDbFactory);
                    if (panelId == null)
                        return true;

                    // The one-item list is filtered by the user's rights; login succeeds only if
                    // the filter keeps that panel, i.e. the enumerator yields at least one item.
                    return authorizationManager.FilterDeviceList(Enumerable.Repeat(panelId.Value, 1)).GetEnumerator().MoveNext();
                }
            }

            string appName;
            // Only app type "3" gets its own title resource; every other value uses the default
            // one.
            switch (appType.Value)
            {
                case "3": appName = Properties.Resources.ATS8520Downloader; break;
                default: appName = Properties.Resources.MINETECMultiuserDownloader; break;
            }
            return this.authorizationManager.Login(appName);
        }

        #endregion
    }
}

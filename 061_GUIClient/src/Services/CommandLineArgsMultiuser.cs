/*
 * Parses the command line into a panel mode, a panel code, a task path and a status path, and
 * exposes them through ICommandLineArgs. LoadArguments skips the first element, splits every other
 * argument at its first colon into a lower-cased key and a raw value, and rejects a key that
 * repeats in any case. The constructor then applies each pair: only "/panel" turns on the enabled
 * flag, which every mode property requires, and any of "/task", "/panel" or "/mode" clears the
 * common-users flag. Invalid or missing required values either throw or are logged.
 */
using GUIClient.Api;
using GUIClient.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using RalroLin.Api;
using UdPluginApi;

namespace GUIClient.Services
{
    internal class CommandLineArgsMultiuser : ICommandLineArgs
    {
        // Parameters:
        // /status:STATUSFILE          - path for status file
        // /task:TASKFILE              - path for task file
        // /panel:PANELCODE            - a user panel code
        // /mode:(offline|online|readonly)    - startup modes:
        //      offline                - panel enabled for modifications
        //      online                 - application exits for dry mode
        //      readonly               - panel cannot modified
        private enum PanelMode
        {
            /// <summary>
            /// Stays None when no "/mode" is given; then AnyMode is false and PanelLockMode is true
            /// if enabled.
            /// </summary>
            None    = 0,
            Offline = 1,
            Online  = 2,
            ReadOnly= 3,
        }

        /// <summary>
        /// Set only by "/panel", even when its value is empty; the check at the end of the
        /// constructor then throws.
        /// </summary>
        private readonly bool enabled;

        private readonly PanelMode mode;
        private readonly string panelCode;
        private readonly string taskPath;
        private readonly string statusPath;
        /// <summary>
        /// Stays true when only "/status" is given, or when nothing is given.
        /// </summary>
        private readonly bool shouldCommonUsersBeEnabled;

        internal CommandLineArgsMultiuser(ILog log, string[] args)
        {
            var parameters = LoadArguments(args);

            // Emergency mode is turned off
            var enabled = false;
            string? panelCode = null;

            // Starts true, and each of the "/task", "/panel" and "/mode" cases below sets it to
            // false.
            shouldCommonUsersBeEnabled = true;

            // Parse input parameters each by each
            foreach (var param in parameters)
                switch (param.Key)
                {
                    case "/status":
                        // "/status" with no colon gives a null value and "/status:" gives an empty
                        // one; both throw.
                        if (string.IsNullOrEmpty(param.Value))
                            throw new Exception(Resources.cmdParamsInvalidStatusFile);
                        statusPath = param.Value;
                        break;
                    case "/task":
                        if (string.IsNullOrEmpty(param.Value))
                            throw new Exception(Resources.cmdParamsInvalidTask);
                        taskPath = param.Value;
                        shouldCommonUsersBeEnabled = false;
                        break;
                    // Enables emergency mode
                    case "/panel":
                        // An empty code is only logged here; enabled is still set, so the final
                        // check throws.
                        if (string.IsNullOrEmpty(param.Value))
                            log.Add(new LogEvent(40040501, log.DefaultComponent, UdLogSeverity.Error, Resources.cmdParamsCodeInvalid));
                        else
                            panelCode = param.Value.Replace("\"", "").Replace("'", "");
                        enabled = true;
                        shouldCommonUsersBeEnabled = false;
                        break;

                    case "/mode":
                        // Case-insensitive; a missing or unknown value such as "/mode:dry" logs a
                        // warning and falls back to Offline.
                        if (StringComparer.OrdinalIgnoreCase.Equals(param.Value, "online"))
                            mode = PanelMode.Online;
                        else if (StringComparer.OrdinalIgnoreCase.Equals(param.Value, "readonly"))
                            mode = PanelMode.ReadOnly;
                        else if (StringComparer.OrdinalIgnoreCase.Equals(param.Value, "offline"))
                            mode = PanelMode.Offline;
                        else
                        {
                            log.Add(new LogEvent(40040502, log.DefaultComponent, UdLogSeverity.Warning, Resources.cmdParamsInvalidMode));
                            mode = PanelMode.Offline;
                        }
                        shouldCommonUsersBeEnabled = false;
                        break;

                    // Unknown keys, including the empty key from an argument like ":x", are logged
                    // but not fatal.
                    default:
                        log.Add(new LogEvent(40040504, log.DefaultComponent, UdLogSeverity.Error, string.Format(Resources.cmdParamsInvalidUnknown, param.Key)));
                        break;
                }

            this.enabled = enabled;
            this.panelCode = panelCode;

            // Enabled without a usable code is fatal.
            if (this.enabled && string.IsNullOrEmpty(panelCode))
            {
                log.Add(new LogEvent(40040505, log.DefaultComponent, UdLogSeverity.Error, Resources.cmdParamsInvalidNoCode));
                throw new Exception(Resources.cmdParamsInvalidNoCode);
            }
        }

        bool ICommandLineArgs.Enabled => enabled;
        bool ICommandLineArgs.AnyMode => enabled && mode != PanelMode.None;
        bool ICommandLineArgs.OfflineMode => enabled && mode == PanelMode.Offline;
        bool ICommandLineArgs.OnlineMode => enabled && mode == PanelMode.Online;
        string ICommandLineArgs.PanelCode => panelCode ?? string.Empty;
        /// <summary>
        /// True for None, Offline and Online; only ReadOnly disables the lock.
        /// </summary>
        bool ICommandLineArgs.PanelLockMode => enabled && mode != PanelMode.ReadOnly;
        bool ICommandLineArgs.ReadOnlyMode => enabled && mode == PanelMode.ReadOnly;

        /// <summary>
        /// TaskPath and StatusPath are null when their arguments were not given.
        /// </summary>
        string ICommandLineArgs.TaskPath => taskPath;
        bool ICommandLineArgs.ShouldCommonUsersBeEnabled => shouldCommonUsersBeEnabled;
        string ICommandLineArgs.StatusPath => statusPath;

        private static KeyValuePair<string, string>[] LoadArguments(string[] args)
        {
            var parameters = new List<KeyValuePair<string, string>>();
            // Starts at 1, so the first element is skipped.
            for (var i = 1; i < args.Length; i++)
            {
                var param = SplitArgument(args[i]);
                // Keys are already lower-cased, so "/Task:a" followed by "/task:b" throws as a
                // duplicate.
                if (parameters.Any(x => StringComparer.OrdinalIgnoreCase.Equals(x.Key, param.Key)))
                    throw new Exception(Resources.cmdParamsDuplicated);

                parameters.Add(param);
            }

            return parameters.ToArray();
        }

        private static KeyValuePair<string, string> SplitArgument(string arg)
        {
            // Splits at the first colon only: "/task:C:\x" gives ("/task", "C:\x"),
            // "/Mode:ReadOnly" gives ("/mode", "ReadOnly"), "/panel" gives ("/panel", null), and
            // "/task:" gives ("/task", "").
            var idx = arg.IndexOf(':');
            if (idx < 0)
                return new KeyValuePair<string, string>(arg.ToLowerInvariant(), null!);
            if (idx == 0)
                return new KeyValuePair<string, string>(string.Empty, arg.Substring(1));
            if (idx < arg.Length)
                return new KeyValuePair<string, string>(arg.Substring(0, idx).ToLowerInvariant(), arg.Substring(idx + 1));

            return new KeyValuePair<string, string>(arg.Substring(0, idx).ToLowerInvariant(), string.Empty);
        }
    }
}

/*
 * Names the scheduler's system-configuration keys and their default values, and supplies and
 * stores the default for the reports path through an IUdSysConfig. GetDefault knows only the
 * reports path, which maps to the machine-wide CommonApplicationData folder. Any other key,
 * including those with integer defaults below, gives an empty string.
 */
using System;
using UdPluginApi.Framework;

namespace Scheduler.Config
{
    /// <summary>
    ///     System Configuration keys and defaults
    /// </summary>
    public class SysConfig
    {
        public static readonly string SCHEDULER_REPORTS_PATH = "SchedulerReportsPath";
        public static readonly string SCHEDULER_CONNECTION_RETRIES = "SchedulerConnectionRetries";
        public static readonly string SCHEDULER_CONNECTION_RETRIES_DELAY = "SchedulerConnectionRetriesDelay";
        public static readonly string SCHEDULER_CALLBACK_DELAY = "SchedulerCallbackDelay";
        public static readonly string SCHEDULER_MAX_MODEMS = "SchedulerMaxModems";
        public static readonly string SCHEDULER_LOG_ERRORS = "SchedulerLogErrors";

        /// <summary>
        /// These integer defaults are not read by GetDefault or StoreDefaults.
        /// </summary>
        public static readonly int SCHEDULER_CONNECTION_RETRIES_DEFAULT = 2;
        public static readonly int SCHEDULER_CONNECTION_RETRIES_DELAY_DEFAULT = 30;
        public static readonly int SCHEDULER_CALLBACK_DELAY_DEFAULT = 2;
        public static readonly int SCHEDULER_MAX_MODEMS_DEFAULT = 99;
        public static readonly int SCHEDULER_LOG_ERRORS_DEFAULT = 0;

        private readonly IUdSysConfig _sysConfig;

        public SysConfig(IUdSysConfig sysConfig)
        {
            _sysConfig = sysConfig;
        }

        public string GetDefault(string key)
        {
            if (key == SCHEDULER_REPORTS_PATH)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            return string.Empty;
        }

        public void StoreDefaults()
        {
            var value = _sysConfig.GetString(SCHEDULER_REPORTS_PATH);
            // Only a missing or empty reports path is overwritten, so a path already set is kept.
            if (string.IsNullOrEmpty(value))
            {
                value = GetDefault(SCHEDULER_REPORTS_PATH);
                _sysConfig.SetString(SCHEDULER_REPORTS_PATH, value);
            }
        }
    }
}

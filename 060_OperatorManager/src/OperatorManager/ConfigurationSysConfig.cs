using UdPluginApi.Framework;

namespace OperatorManager
{
    /// <summary>
    /// The system configuration values of the operator management.
    /// </summary>
    public class ConfigurationSysConfig
    {
        /// <summary>
        /// Key under which the user management switch is stored in system configuration.
        /// </summary>
        public static readonly string USERS_ENABLED = "UsersEnabled";

        private readonly IUdSysConfig _sysConfig;

        public ConfigurationSysConfig(IUdSysConfig sysConfig)
        {
            _sysConfig = sysConfig;
        }

        /// <summary>
        /// Whether operators must log in (user management on).
        /// </summary>
        public bool UsersEnabled
        {
            get { return _sysConfig.GetBool(USERS_ENABLED, 1); }
            set { _sysConfig.SetBool(USERS_ENABLED, value); }
        }
    }
}

/*
 * Carries one alarm panel row (id, code, names, type) and lets the user edit its account code
 * through the plugin's configuration dialog. QueryForAuthorizationParameters stores the caller's
 * validator, seeds the plugin's configuration parameters from PanelCode, and hands ValidateCode to
 * the dialog as its check. When the user confirms, the edited account code is copied back into
 * PanelCode.
 */
using System.Windows.Forms;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel.IoC;

namespace Scheduler.Config
{
    public class PanelData
    {
        private int _id;
        private string _panelCode;
        private string _panelName;
        private string _customerName;
        private string _siteName;
        private int _type;
        private IUdConfigurationParameters _configurationParameters;
        private PanelCodeValidator _validator;

        public PanelData()
        {
        }

        public int Id
        {
            get => _id;
            set => _id = value;
        }

        internal void SetId(int id)
        {
            _id = id;
        }

        public string PanelCode
        {
            get => _panelCode;
            set => _panelCode = value;
        }

        public string PanelName
        {
            get => _panelName;
            set => _panelName = value;
        }

        public string CustomerName
        {
            get => _customerName;
            set => _customerName = value;
        }

        public string SiteName
        {
            get => _siteName;
            set => _siteName = value;
        }

        public int Type
        {
            get => _type;
            set => _type = value;
        }

        public IUdConfigurationParameters ConfigurationParameters
        {
            get => _configurationParameters;
            set => _configurationParameters = value;
        }

        private bool ValidateCode(IUdAuthorizationParametersHelper helper, IUdConfigurationParameters parameters)
        {
            // A validator that returns true rejects the code with no message. It runs before the
            // plugin's own check, so codes it rejects never reach the warning below.
            if (_validator != null && _validator.Invoke(parameters.AccountCode))
            {
                return false;
            }

            if (!helper.ValidateAccountCode(parameters))
            {
                MessageBox.Show(LocalizedStrings.StringResource01(), LocalizedStrings.StringResource33(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        public bool QueryForAuthorizationParameters(PluginData plugin, PanelCodeValidator validator)
        {
            _validator = validator;

            if (ConfigurationParameters == null)
            {
                // Without earlier parameters the plugin is asked for a default set, so the
                // AccountCode assignment below has an object to write to.
                ConfigurationParameters = plugin.Resolve<IUdActivator>().Configure(null, null, null);
            }

            ConfigurationParameters.AccountCode = PanelCode;

            var isCanceled = false;
            var helper = plugin.Resolve<IUdAuthorizationParametersHelper>();
            // ConfigurationParameters takes whatever Configure returns, even on cancel. Only
            // PanelCode is left untouched then, and the method returns false.
            ConfigurationParameters = plugin.Resolve<IUdActivator>().Configure(LocalizedStrings.StringResource25(), ConfigurationParameters, parameters => ValidateCode(helper, parameters), false, out isCanceled);
            if (!isCanceled)
            {
                PanelCode = ConfigurationParameters.AccountCode;
            }

            return !isCanceled;
        }
    }
}

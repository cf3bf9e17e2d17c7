// The device-type service the privilege loaders (CommonUsersLoadAllPrivileges/LoadSelectedPrivileges) resolve from the
// first device's context for the descriptions of its card identification formats (access levels); 040's plug-in class registers OnlineDeviceTypeDescriptionsProvider.
using System.Collections.Generic;

namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    public interface IOnlineDeviceTypeDescriptionsProvider
    {
        /// <summary>
        /// The card identification formats by access level.
        /// </summary>
        IDictionary<int, CardIdentificationFormat> GetCardIdentificationFormats();
    }

    public sealed class CardIdentificationFormat
    {
        public string PrivilegeDescription { get; set; }
    }
}

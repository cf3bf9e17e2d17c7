using UdPluginApi.Utilities.CommonUsers;

namespace GUIClient.CommonUsers
{
    /// <summary>
    /// A common user as one plug-in sees it: the application's properties as common ones and the
    /// plug-in's own properties as custom ones.
    /// </summary>
    internal sealed class CommonUserDataView : IUdCommonUserData
    {
        private readonly CommonUserData user;
        private readonly int applicationTypeId;
        private readonly int pluginId;

        internal CommonUserDataView(CommonUserData user, int applicationTypeId, int pluginId)
        {
            this.user = user;
            this.applicationTypeId = applicationTypeId;
            this.pluginId = pluginId;
        }

        object IUdCommonUserData.GetProperty(bool custom, int id)
        {
            return this.user.GetValue(custom ? this.pluginId : this.applicationTypeId, id);
        }
    }
}

using System.Collections.Generic;
using UdPluginApi.Data;

namespace Classic.PanelManager
{
    public class PanelManager
    {
        /// <summary>
        /// Lazily passes on each loaded TemplateInfo as IUdTemplateInfo, and reloads the templates
        /// on every enumeration.
        /// </summary>
        private static IEnumerable<IUdTemplateInfo> TemplateInfo
        {
            get
            {
                foreach (global::TemplateInfo info in global::TemplateInfo.LoadTemplates())
                {
                    yield return info;
                }
            }
        }
    }
}

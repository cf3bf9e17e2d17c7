/*
 * Lazily yields exactly one TemplateInfo as PanelManager's template list.
 */
using System.Collections.Generic;
using UdPluginApi.Data;

namespace SYTELOR.PanelManager {
    public partial class PanelManager {
        public IEnumerable<IUdTemplateInfo> EnumerateUdTemplates() {
            // Runs again on each enumeration, so every pass yields a new instance.
            yield return new TemplateInfo();
        }
    }
}

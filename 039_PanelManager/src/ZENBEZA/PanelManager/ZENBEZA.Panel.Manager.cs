/*
 * Exposes every firmware image as a template info, lazily.
 */
using System.Collections.Generic;

using UdPluginApi.Data;

namespace ZENBEZA.PanelManager
{
    public class PanelManager
    {
        /// <summary>
        /// Enumerates all firmware images as template infos.
        /// </summary>
        public IEnumerable<IUdTemplateInfo> DiscoverPanels()
        {
            // GetAll runs once per enumeration, not when DiscoverPanels is called.
            FirmwareImage[] images = FirmwareImage.GetAll();
            foreach (FirmwareImage image in images)
            {
                yield return image;
            }
        }
    }
}

using System.Collections.Generic;
using ZalvaRel.Settings;

namespace GUIClient.Api
{
    /// <summary>
    /// The communication service settings a standalone client edits: modem, TCP and OH servers and
    /// the Safetel TDA75xx settings.
    /// </summary>
    internal interface IServiceSettings
    {
        List<ModemServerSettings> ModemServers { get; set; }

        List<OHServerSettings> OHServers { get; set; }

        List<TcpServerSettings> TcpServers { get; set; }

        SafetelSettings TDA75xx { get; }

        void Load();

        void Store();
    }
}

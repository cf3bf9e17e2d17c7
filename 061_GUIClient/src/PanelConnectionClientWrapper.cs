/*
 * Pairs a communication service with a panel's data, both set by the constructor and replaceable
 * later through public setters.
 */
using System.Net.NetworkInformation;
using RalroLin.Contract.CommunicationManager;

namespace GUIClient
{
    internal class PanelConnectionClientWrapper
    {
        public PanelConnectionClientWrapper(ICommunicationService server, SysPanelData panelData)
        {
            Server = server;
            PanelData = panelData;
        }

        public ICommunicationService Server { get; set; }

        public SysPanelData PanelData { get; set; }
    }
}

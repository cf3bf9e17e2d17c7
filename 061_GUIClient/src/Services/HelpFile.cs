/*
 * Exposes, through IHelpFile, the location that a UdHelp instance reports for ATS8550main.chm.
 */
using GUIClient.Api;
using ZalvaRel;

namespace GUIClient.Services
{
    internal sealed class HelpFile : IHelpFile
    {
        string IHelpFile.Location => help.Location;

        private readonly UdHelp help = new UdHelp("ATS8550main.chm");
    }
}

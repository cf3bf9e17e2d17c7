/*
 * Exposes the location of the help file resolved by one ZalvaRel.UdHelp instance shared by the
 * class.
 */
using System.Windows.Forms;
using ZENBEZA.Config;

namespace ZENBEZA.Utilities
{
    public static class Extensions
    {
        private static readonly ZalvaRel.UdHelp help = new ZalvaRel.UdHelp("S702A-X-ZENBEZA|Main");
        public static string HelpFilePath => help.Location;
    }
}

/*
 * Exposes the location reported by one shared UdHelp instance, built once for the video device
 * help file.
 */
using ZalvaRel;
using ZalvaRel.Extensions;

namespace EvteTix.Utilities
{
    public static class Extensions
    {
        private static readonly UdHelp Help = new UdHelp("TR_VideoDevice_Help.chm");
        /// <summary>Returns the path to the "TR_VideoDevice_Help.chm"</summary>
        public static string HelpFilePath { get { return Help.Location; } }
    }
}

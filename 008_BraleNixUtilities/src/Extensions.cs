/*
 * Exposes, as HelpFilePath, the Location of one static UdHelp built once from a help file name.
 */
using BraleNix;
using ZalvaRel;
using ZalvaRel.Configuration;

namespace BraleNix.Utilities
{
  public static class Extensions
  {
    private static readonly UdHelp _main_help = new UdHelp("x500Help.chm");
    public static string HelpFilePath { get { return _main_help.Location; } }
  }
}

using System;
using System.IO;

namespace ZalvaRel
{
  /// <summary>
  /// A help file installed beside the program.
  /// </summary>
  public sealed class UdHelp
  {
    private readonly string helpFile;

    /// <summary>
    /// The name is relative to the program's folder, for example "help\x.chm"; a leading
    /// backslash is allowed.
    /// </summary>
    public UdHelp(string helpFile)
    {
      this.helpFile = helpFile;
    }

    /// <summary>
    /// The full path of the help file.
    /// </summary>
    public string Location
    {
      get
      {
        return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + Path.DirectorySeparatorChar + helpFile.TrimStart('\\', '/');
      }
    }
  }
}

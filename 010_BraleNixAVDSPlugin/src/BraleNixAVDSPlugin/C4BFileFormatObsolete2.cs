/*
 * Describes the non-native *.c4b file format to the plugin API, reusing the exporter identifier
 * from M2ExportHelper as its format GUID and MessageTexts for its description.
 */
using System;
using UdPluginApi.Data;

namespace BraleNixAVDSPlugin
{
  public class C4BFileFormatObsolete2 : IUdManagerFormatInfo
  {
    public C4BFileFormatObsolete2()
    { }

    /// <summary>
    /// Parsed once when the type initializes; a malformed identifier string would make that
    /// initialization throw.
    /// </summary>
    private static readonly Guid _formatIdentifier = new Guid(EvteTix.Utils.M2ExportHelper.EXPORTER_IDENTIFIER);

    Guid IUdManagerFormatInfo.FormatIdentifier
    {
      get { return _formatIdentifier; }
    }


    bool IUdManagerFormatInfo.Native
    {
      get { return false; }
    }

    string IUdManagerFormatInfo.Description
    {
      get { return MessageTexts.ExporterFileDescription(); }
    }

    string IUdManagerFormatInfo.Filter
    {
      get { return "*.c4b"; }
    }

  }
}

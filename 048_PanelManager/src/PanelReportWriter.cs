// Joined from the EvteTix panel manager (015 PanelReportWriter.cs) into the IXRIREL family.
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// Writes a device backup as the template of the device chosen for an upgrade. The rules that map
/// a backup onto another template and database version are not in the tree: the backup is written
/// unchanged.
/// </summary>
internal static class PanelReportWriter
{
    internal static void WriteReport(ConfigSource device, Stream backup, IDictionary<string, string> arguments, XmlWriter writer, int databaseVersion)
    {
        using (var reader = XmlReader.Create(backup))
            writer.WriteNode(reader, true);
    }
}

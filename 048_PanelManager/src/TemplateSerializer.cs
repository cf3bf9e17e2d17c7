// Joined from the EvteTix panel manager (015 TemplateSerializer.cs) into the IXRIREL family.
using System.IO;
using System.Xml;

/// <summary>
/// Writes a device template document for a target firmware. The rules that change the template
/// layout from one firmware to another are not in the tree: the document is written unchanged.
/// </summary>
internal sealed class TemplateSerializer
{
    internal TemplateSerializer(string sourceFirmware)
    {
    }

    internal void Serialize(XmlDocument document, Stream output, string targetFirmware)
    {
        using (var writer = XmlWriter.Create(output, new XmlWriterSettings { Indent = false }))
            document.Save(writer);
    }
}

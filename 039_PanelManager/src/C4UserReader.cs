using System.IO;
using System.Xml;

/// <summary>
/// The other half of C4UserReader (ZENBEZA.Panel.Manager.Plugin.DiscoverStyles.cs): the device
/// backup it reads the card users from, written from PanelManager.GetC4Users (as BraleNix's
/// C4CardReader and EvteTix's CardDataSource take theirs).
/// </summary>
internal sealed partial class C4UserReader
{
    private readonly XmlDocument document = new XmlDocument();

    internal C4UserReader(byte[] backup)
    {
        using (MemoryStream stream = new MemoryStream(backup))
            document.Load(stream);
    }
}

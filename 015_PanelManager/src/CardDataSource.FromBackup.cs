using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;
using UdPluginApi.Utilities.C4;

internal sealed partial class CardDataSource
{
    private readonly XPathDocument dataSource;

    /// <summary>
    /// Reads the users from a device backup (the template XML).
    /// </summary>
    internal CardDataSource(byte[] backup)
    {
        using (var stream = new MemoryStream(backup, false))
            dataSource = new XPathDocument(stream);
    }

    internal IEnumerable<UdC4UserData> ReadUsers()
    {
        return ParsePanelToCards();
    }
}

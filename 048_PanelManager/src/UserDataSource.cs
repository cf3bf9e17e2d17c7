/*
 * Reads user records from a UCF document held in memory and turns each into a UdC4UserData. Users
 * whose card code is 0 or 0xFFFF are marked as blocked.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;
using UdPluginApi.Utilities.C4;

internal sealed partial class UserDataSource
{
    readonly XPathDocument outputFile;

    internal UserDataSource(byte[] source)
    {
        // The stream is read-only and disposed right after loading; the XPathDocument keeps its
        // own in-memory copy of the data for later queries.
        using (MemoryStream stream = new MemoryStream(source, writable: false))
        {
            this.outputFile = new XPathDocument(stream);
        }
    }

    /// <summary>
    /// An iterator, so the document is queried only when the result is enumerated, and again on
    /// each new enumeration.
    /// </summary>
    internal IEnumerable<UdC4UserData> GetUserData()
    {
        if (this.outputFile != null)
        {
            // the output ucf uses the user numbers as creator number             
            foreach (var user in this.outputFile.CreateNavigator().Select("//UserProfileSectionConfigDbValues"))
            {
                int userNumber = ((XPathNavigator)user).SelectSingleNode("UserNo").ValueAsInt;
                int cardCode = ((XPathNavigator)user).SelectSingleNode("CardCode").ValueAsInt;
                // CardCodeFormat is optional, and a missing node becomes an empty string before
                // MapFormat. UserNo, CardCode and LocTxt must be present, and both numbers must
                // parse as integers.
                string cardCodeFormat = ((XPathNavigator)user).SelectSingleNode("CardCodeFormat")?.Value ?? "";
                string name = ((XPathNavigator)user).SelectSingleNode("LocTxt").Value;

                UdC4UserData userData = new UdC4UserData(MapFormat(cardCodeFormat), cardCode.ToString(), userNumber, name);
                userData.SetIsBlocked(cardCode == 0xFFFF || cardCode == 0);

                yield return userData;
            }
        }
    }
}

/*
 * Lazily turns each user node of the loaded XML document into a UdC4UserData. It skips ids 1 and
 * 2, takes the display name from one of two fields or a formatted fallback, converts any card
 * text, and sets Disabled from a top-up field.
 */
using System.Collections.Generic;
using System.Xml.XPath;

using ZENBEZA.Config;
using ZENBEZA.Utilities;

using UdPluginApi.Utilities.C4;

internal sealed partial class C4UserReader
{
    /// <summary>
    /// Reads the card users described in the loaded document.
    /// </summary>
    public IEnumerable<UdC4UserData> ReadUsers()
    {
        // Nothing runs until the caller enumerates, and then each node is read and yielded one at
        // a time.
        foreach (XPathNavigator user in document.CreateNavigator().Select(StringTable.Get(-783457461)))
        {
            int designId = user.SelectSingleNode(StringTable.Get(-783457510)).ValueAsInt;
            // Entries with id 1 or 2 yield nothing.
            if (designId == 1 || designId == 2)
            {
                continue;
            }

            string name = user.SelectSingleNode(StringTable.Get(-783457544)).Value;
            if (string.IsNullOrWhiteSpace(name))
            {
                name = user.SelectSingleNode(StringTable.Get(-783457595)).Value;
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                // Reached only when both name fields are blank, so an id such as 7 is formatted
                // into a table string.
                name = CultureResources.Format(StringTable.Get(-783457606), new object[] { designId });
            }

            string cardDataText = user.SelectSingleNode(StringTable.Get(-783457648)).Value;
            KeyValuePair<int, string> cardData;
            if (!string.IsNullOrEmpty(cardDataText))
            {
                cardData = CardDataConverter.ToC4(
                    CardDataConverter.ParseExact(0, cardDataText));
            }
            else
            {
                // A default pair gives CardSize 0 and a null CardValue.
                cardData = new KeyValuePair<int, string>();
            }

            string topupCard = user.SelectSingleNode(StringTable.Get(-783457679)).Value;
            // Disabled is true only if the top-up text equals one of two table strings.
            bool disabled = topupCard == StringTable.Get(-783457698) || topupCard == StringTable.Get(-783457725);

            yield return new UdC4UserData
            {
                Id = designId,
                Description = name,
                CardSize = cardData.Key,
                CardValue = cardData.Value,
                Disabled = disabled
            };
        }
    }
}

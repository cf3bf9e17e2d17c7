/*
 * Turns each disposition entry of the loaded XML document into a UdC4UserData record, skipping
 * model ids 0x32 and 0x01. For each entry it builds a description with two fallbacks, assembles a
 * card size and card value from seven numeric nodes, and reads a disabled flag. The method is an
 * iterator, so the document is only read while the caller enumerates the results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Classic.Config;
using UdPluginApi.Utilities.C4;

internal sealed partial class C4CardLoader
{
    private IEnumerable<UdC4UserData> GetExportedResults()
    {
        // for each dispositionsNetNav

        foreach (System.Xml.XPath.XPathNavigator dispNav in document.CreateNavigator().Select("//dispositions/dispositionsNetNav"))
        {
            int typeInt = dispNav.SelectSingleNode("./structure/deviceid/model_id").ValueAsInt;
            // Entries with either of these model ids yield no record at all.
            if (typeInt == 0x32 || typeInt == 0x01)
                continue;

            string userDesc = dispNav.SelectSingleNode("./structure/DispName").Value;

            string nameDesc = dispNav.SelectSingleNode("./structure/DispDesc").Value;
            if (nameDesc == null)
                nameDesc = string.Empty;

            // With both parts empty the name is left empty, so the disp_name and resource
            // fallbacks below run.
            string fullDispName = string.IsNullOrWhiteSpace(nameDesc) && string.IsNullOrWhiteSpace(userDesc)
                ? string.Empty
                : (nameDesc + " : " + userDesc).Trim();

            // Fallback order: "DispDesc : DispName", then the disp_name node, then a formatted
            // resource string that includes the model id.
            if (string.IsNullOrWhiteSpace(fullDispName))
                fullDispName = dispNav.SelectSingleNode("./structure/disp_name").Value;

            if (string.IsNullOrWhiteSpace(fullDispName))
                fullDispName = CultureResources.Format("unsupportedDispozitionName", typeInt);

            // Index 0 holds the bit size. Indexes 1 to 6 hold the bytes from most to least
            // significant, matching the bit ranges in the node names. Any failed read sets the
            // size to -1, so the card value stays empty.
            int[] bytes = new int[1 + 6];
            try
            {
                bytes[0] = dispNav.SelectSingleNode("./structure/BitnessCardVoltageNumber_9_15").ValueAsInt;

                bytes[1] = dispNav.SelectSingleNode("./structure/BitnessCard47_40").ValueAsInt;
                bytes[2] = dispNav.SelectSingleNode("./structure/BitnessCard39_32").ValueAsInt;
                bytes[3] = dispNav.SelectSingleNode("./structure/BitnessCard31_24").ValueAsInt;
                bytes[4] = dispNav.SelectSingleNode("./structure/BitnessCard23_16").ValueAsInt;
                bytes[5] = dispNav.SelectSingleNode("./structure/BitnessCard15_8").ValueAsInt;
                bytes[6] = dispNav.SelectSingleNode("./structure/BitnessCard7_0").ValueAsInt;
            }
            catch (Exception)
            {
                bytes[0] = -1;
            }

            // The default pair has key 0 and a null value, so an entry that fails any check
            // reports size 0 and a null CardValue.
            KeyValuePair<int, string> cardValue = new KeyValuePair<int, string>();
            // Needs a size from 1 to 64 and every byte at most 0xFF.
            if (bytes[0] > 0 && bytes[0] <= 64 && Array.TrueForAll(bytes, v => v <= 0xFF))
            {
                ulong value = 0;
                // Example: bytes 0,0,0,0,1,2 build the value 0x0102 = 258.
                for (int index = 1; index <= 6; index++)
                {
                    value = value << 8;
                    value += (byte)bytes[index];
                }

                // The mask covers every bit at and above the size, so the value must fit in that
                // many bits. Size 9 gives a mask ending in 0xFE00, and 258 passes. Size 8 gives
                // 0xFF00, and 258 fails. Size 64 is handled separately because C# reduces a 64-bit
                // shift count modulo 64.
                ulong andValue = bytes[0] >= 64 ? 0UL : (((ulong)0xFFFFFFFFFFFFFFFF) << (bytes[0]));
                if ((value & andValue) == 0)
                {
                    cardValue = new KeyValuePair<int, string>(bytes[0], value.ToString(CultureInfo.InvariantCulture));
                }
            }

            string discState = dispNav.SelectSingleNode("./structure/discflag").Value;
            // Only "1" or "2" mark the entry disabled; any other text, including empty, leaves it
            // enabled.
            bool disabled = discState == "1" || discState == "2";

            yield return new UdC4UserData()
            {
                Id = typeInt,
                Description = fullDispName,
                CardSize = cardValue.Key,
                CardValue = cardValue.Value,
                Disabled = disabled
            };
        }
    }
}

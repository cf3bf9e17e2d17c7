/*
 * Builds a raw card data string from a card type, site code and card number by choosing an encoder
 * and formatting the buffer it fills. The constructor loads ParityFrameEncoder instances for
 * algorithm numbers 1 to 13 from XmlSettingsReader records. It then registers a DigitPackedWriter
 * for type 12 and keeps a separate one for large type-13 values. SelectedCard returns null when no
 * encoder exists or when validation fails.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZENBEZA.Utilities.CardCalc {
    public class RawCardDataCalculator {

        private readonly IDictionary<int, ICardValidator> Algorithms;
        private readonly ICardValidator Indala40HID;
        public RawCardDataCalculator() {
            this.Algorithms = new Dictionary<int, ICardValidator>();
            this.LoadCalcSettings();

            this.Algorithms.Add(12, new DigitPackedWriter(40));
            this.Indala40HID = new DigitPackedWriter(48);
        }
        public string SelectedCard(int CardType, int SiteCode, int CardNo) {
            byte[] dataBuff = new byte[15];

            ICardValidator calc;
            // Type 13 switches to Indala40HID when the site code is 2048 or more or the card
            // number is 60000 or more. Smaller type-13 values use whatever record 13 loaded.
            if (CardType == 13 && (SiteCode >= 2048 || CardNo >= 60000)) {
                calc = this.Indala40HID;
            } else if (!this.Algorithms.TryGetValue(CardType, out calc)) {
                return null;
            }

            if (!calc.Validate(SiteCode, CardNo, dataBuff)) {
                return null;
            }
            return CardDataConverter.ToString(0, dataBuff);
        }

        private void LoadCalcSettings() {
            XmlSettingsReader ini = new XmlSettingsReader();

            for (int algorithmNo = 1; algorithmNo <= 13; algorithmNo++) {
                if (!ini.SelectRecord(algorithmNo))
                    continue;

                int dataBytes = ini.GetIntValue(Resources.addr_0_178);
                byte[] formula1 = ReadFormula(Resources.addr_0_179, ini);
                byte[] formula2 = ReadFormula(Resources.addr_0_180, ini);
                List<KeyValuePair<int, ulong>> keyConstants = new List<KeyValuePair<int, ulong> >();
                int key = ini.GetIntValue(Resources.addr_0_181);
                // Each 64-bit constant is assembled from two 32-bit settings, the first forming
                // the low half and the second the high half. The uint casts stop a negative low
                // value from sign-extending into the high half.
                ulong value = (uint)ini.GetIntValue(Resources.addr_0_182) | (ulong)(uint)ini.GetIntValue(Resources.addr_0_183) << 32;
                int key2 = ini.GetIntValue(Resources.addr_0_184);
                ulong value2 = (uint)ini.GetIntValue(Resources.addr_0_185) | (ulong)(uint)ini.GetIntValue(Resources.addr_0_186) << 32;
                // A key of 0 marks the slot as unused, so an encoder receives zero, one or two
                // constants.
                if (key != 0) {
                    keyConstants.Add(new KeyValuePair<int, ulong>(key, value));
                }
                if (key2 != 0) {
                    keyConstants.Add(new KeyValuePair<int, ulong>(key2, value2));
                }
                ParityFrameEncoder core = new ParityFrameEncoder(dataBytes, formula1, formula2, keyConstants.ToArray());
                this.Algorithms.Add(algorithmNo, core);
            }
        }

        /// <summary>
        /// Reads up to 20 formula bytes packed four to an integer setting, lowest byte first: byte
        /// i comes from setting i / 4, shifted right by 8 × (i % 4) bits. The first zero byte ends
        /// the formula, so a zero at byte 6 returns six bytes.
        /// </summary>
        private static byte[] ReadFormula(string formulaLine, XmlSettingsReader ini) {
            List<byte> formula = new List<byte>();

            for (int i = 0; i <= 19; i++) {
                byte ch;

                int keyIndex = i / 4;
                string key = string.Format(Resources.addr_0_187, formulaLine, keyIndex);
                int value = ini.GetIntValue(key);

                int pos = i % 4;
                ch = (byte)(value >> (8 * pos));
                if (ch == 0) {      // should be '\0'
                    break;
                }

                formula.Add(ch);
            }

            return formula.ToArray();
        }
    }
}

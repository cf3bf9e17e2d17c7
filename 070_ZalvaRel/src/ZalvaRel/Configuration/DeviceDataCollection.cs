/*
 * Typed list of UIDeviceData entries built on CollectionBase. ToString writes each entry as
 * (Index,"Name") followed by a comma. Items (1,"A") and (2,"B") give (1,"A"),(2,"B"), with a
 * trailing comma, and an empty collection gives an empty string.
 */
using System.Collections;

namespace ZalvaRel.Configuration
{
    public class DeviceDataCollection : CollectionBase
    {
        public DeviceDataCollection()
        {
        }

        public void Add(UIDeviceData emp)
        {
            List.Add(emp);
        }

        public void Remove(UIDeviceData emp)
        {
            List.Remove(emp);
        }

        public UIDeviceData this[int index] => (UIDeviceData)List[index];

        public override string ToString()
        {
            string strText = string.Empty;
            if (null == List)
                return strText;

            foreach (UIDeviceData uiData in List)
            {
                strText += string.Format("({0},\"{1}\"),", uiData.Index, uiData.Name);
            }
            return strText;
        }
    }
}

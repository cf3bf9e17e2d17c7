using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvteTix.Config;
using EvteTix.Utilities;

namespace EvteTix.Log
{
    /// <summary>
    /// Status of an event code: its purpose in the log event classification (log-events-classification.xml).
    /// </summary>
    internal static class EventStatus
    {
        private static IDictionary<int, string> classification;

        private static IDictionary<int, string> Classification
        {
            get { return classification ?? (classification = PanelModelData.LoadLogEventsClassification()); }
        }

        /// <summary>
        /// The purpose of the event code; null for a code the classification does not list.
        /// </summary>
        public static string GetStatus(int eventCode)
        {
            string status;
            return Classification.TryGetValue(eventCode, out status) ? status : null;
        }

        public static IEnumerable<string> GetStatuses()
        {
            return Classification.Values.Distinct().OrderBy(s => s);
        }

        public static IEnumerable<int> GetEventCodes(string status)
        {
            return Classification.Where(kv => kv.Value == status).Select(kv => kv.Key);
        }

        public static string GetStatusText(string status)
        {
            return string.IsNullOrEmpty(status) ? string.Empty : CultureResources.GetString("EventStatus." + status);
        }

        /// <summary>
        /// The status icon; the icons are not in the tree, so every status has a blank one.
        /// </summary>
        public static Image GetIcon(string status)
        {
            return IconResources.GetIcon(typeof(EventStatus), "EventStatus." + status + ".ico");
        }

        /// <summary>
        /// Name of the status colour in the report styles; null (default style) when the status has none.
        /// </summary>
        public static string GetColorName(string status)
        {
            return string.IsNullOrEmpty(status) ? null : status;
        }

        /// <summary>
        /// CSS colour declaration of the status in the report styles.
        /// </summary>
        public static string GetColorHex(string status)
        {
            return "color:#000000;";
        }

        /// <summary>
        /// Draws the status icon (the sub-item's Tag) followed by the sub-item text.
        /// </summary>
        public static void ShowEventIcon(this DrawListViewSubItemEventArgs e)
        {
            var bounds = e.Bounds;
            var size = bounds.Height - 2;
            var status = e.SubItem.Tag as string;
            if (status != null)
                e.Graphics.DrawImage(GetIcon(status), new Rectangle(bounds.Left + 2, bounds.Top + 1, size, size));
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font,
                new Rectangle(bounds.Left + size + 4, bounds.Top, bounds.Width - size - 4, bounds.Height),
                e.SubItem.ForeColor, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        }
    }
}

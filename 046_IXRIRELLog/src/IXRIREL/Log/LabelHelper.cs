using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using IXRIREL.Config;
using IXRIREL.Utilities;
using ZalvaRel.Configuration;

namespace IXRIREL.Log
{
    /// <summary>
    /// Event labels: the category the log-events classification gives each event id, with its
    /// display text, icon and CSS class for the log view and the XML export.
    /// </summary>
    internal static class LabelHelper
    {
        private const string DefaultKind = "misc.gif";

        private static readonly Lazy<IDictionary<int, string>> classification =
            new Lazy<IDictionary<int, string>>(PanelModelData.LoadLogEventsClassification);

        /// <summary>
        /// The label of an event id; empty when the classification has none for it.
        /// </summary>
        internal static string CreateEventIdLabel(int eventId)
        {
            string label;
            return classification.Value.TryGetValue(eventId, out label) && label != null ? label : string.Empty;
        }

        internal static IEnumerable<string> GetLabelNames()
        {
            return classification.Value.Values.Where(x => !string.IsNullOrEmpty(x)).Distinct();
        }

        /// <summary>
        /// Event ids with the label; all classified ids for a null or empty label.
        /// </summary>
        internal static ICollection<int> GetEventIds(string label)
        {
            return classification.Value
                .Where(x => !string.IsNullOrEmpty(x.Value) && (string.IsNullOrEmpty(label) || x.Value == label))
                .Select(x => x.Key)
                .ToList();
        }

        internal static string GetDisplayText(string label)
        {
            return string.IsNullOrEmpty(label) ? string.Empty : CultureResources.GetString(label);
        }

        /// <summary>
        /// File name of the label's icon; null for no label.
        /// </summary>
        internal static string GetKindName(string label)
        {
            return string.IsNullOrEmpty(label) ? null : label.ToLowerInvariant() + ".gif";
        }

        internal static Image LoadImage(string label)
        {
            return ResourceLoader.LoadImage(typeof(LabelHelper), "IXRIREL.Log.Resources." + (GetKindName(label) ?? DefaultKind));
        }

        /// <summary>
        /// The CSS background line of the label's class in the XML export.
        /// </summary>
        internal static string GetCssBackground(string label)
        {
            return "background-image:url(" + (GetKindName(label) ?? DefaultKind) + ");";
        }
    }
}

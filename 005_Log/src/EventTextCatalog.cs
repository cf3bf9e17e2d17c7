/*
 * Serves log event texts and classifier images from two lookup tables that are built on first use.
 * Event texts are loaded from PanelModelData and read or filtered by id. Images come from
 * ImageEntry.LoadAll, and an unknown classifier falls back to one shared unclassified image. The
 * display, label and culture-label lookups all go through GetImage and read the ImageEntry held in
 * that image's Tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BraleNix.Utilities;

internal static partial class EventTextCatalog
{
    /// <summary>
    /// A Lazy&lt;T&gt; built from a factory runs the loader once, even if the first calls happen at
    /// the same time. If the loader throws, later accesses rethrow that same exception.
    /// </summary>
    private static readonly Lazy<IDictionary<int, string>> eventTexts = new Lazy<IDictionary<int, string>>(PanelModelData.LoadLogEventsClassification);

    private static readonly Lazy<IDictionary<string, Image>> imageCache = new Lazy<IDictionary<string, Image>>(BuildImageMap);

    private static readonly Lazy<Image> fallbackImage = new Lazy<Image>(ImageEntry.CreateUnclassified().LoadImage);

    internal static string GetEventText(int eventId)
    {
        if (!eventTexts.Value.TryGetValue(eventId, out var value))
        {
            return null;
        }

        return value;
    }

    internal static string[] GetImageKeys()
    {
        return imageCache.Value.Keys.ToArray();
    }

    internal static int[] FindEventIds(string filter)
    {
        FilterState state = new FilterState();
        state.Pattern = filter;
        // Each call builds its own FilterState holding the pattern, and its Matches method is the
        // filter applied to every entry.
        return eventTexts.Value.Where(state.Matches).Select(DelegateCache.keySelector ?? (DelegateCache.keySelector = DelegateCache.instance.SelectKey)).ToArray();
    }

    internal static int[] GetClassifiedEventIds()
    {
        return eventTexts.Value.Where(DelegateCache.keyFilter ?? (DelegateCache.keyFilter = DelegateCache.instance.IsClassified)).Select(DelegateCache.valueKeySelector ?? (DelegateCache.valueKeySelector = DelegateCache.instance.SelectValueKey)).ToArray();
    }

    internal static Image GetImage(string classifier)
    {
        // A null classifier is looked up as the empty string, because Dictionary throws on a null
        // key.
        if (!imageCache.Value.TryGetValue(classifier ?? string.Empty, out var value))
        {
            return fallbackImage.Value;
        }

        return value;
    }

    internal static string GetDisplayText(string classifier)
    {
        return GetEntry(classifier).GetDescription();
    }

    internal static string GetLabel(string classifier)
    {
        return GetEntry(classifier).GetFilter();
    }

    internal static string GetCultureLabel(string classifier)
    {
        return BraleNix.Config.CultureResources.GetString(GetEntry(classifier).GetResourceKey());
    }

    private static ImageEntry GetEntry(string classifier)
    {
        // The cast uses as, so an image whose Tag is not an ImageEntry gives null here.
        return GetImage(classifier).Tag as ImageEntry;
    }

    private static IDictionary<string, Image> BuildImageMap()
    {
        // ToDictionary throws if two entries produce the same key, and that error surfaces through
        // imageCache.Value.
        return ImageEntry.LoadAll().ToDictionary(DelegateCache.imageNameSelector ?? (DelegateCache.imageNameSelector = DelegateCache.instance.SelectKey), DelegateCache.imageSelector ?? (DelegateCache.imageSelector = DelegateCache.instance.SelectImage));
    }

    [Serializable]
    private sealed partial class DelegateCache
    {
        /// <summary>
        /// Each delegate field is assigned on first use by the ?? expression at its call site and
        /// reused afterwards. All of them are bound to the single instance.
        /// </summary>
        public static Func<KeyValuePair<int, string>, int> keySelector;

        public static Func<KeyValuePair<int, string>, bool> keyFilter;

        public static Func<KeyValuePair<int, string>, int> valueKeySelector;

        public static Func<ImageEntry, string> imageNameSelector;

        public static Func<ImageEntry, Image> imageSelector;

        public static readonly DelegateCache instance = new DelegateCache();
    }

    private sealed partial class FilterState
    {
        public string Pattern;
    }

    private sealed partial class ImageEntry
    {
        private readonly string imageName;

        private readonly string resourcePath;

        private readonly string labelKey;

        /// <summary>
        /// The constructor is private, so entries can only be created inside ImageEntry itself.
        /// </summary>
        private ImageEntry(string imageName, string resourcePath, string labelKey)
        {
            this.imageName = imageName;
            this.resourcePath = resourcePath;
            this.labelKey = labelKey;
        }
    }
}

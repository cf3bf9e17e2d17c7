using System;
using System.Collections.Generic;
using System.Drawing;

internal static partial class EventTextCatalog
{
    private sealed partial class DelegateCache
    {
        public int SelectKey(KeyValuePair<int, string> entry)
        {
            return entry.Key;
        }

        public bool IsClassified(KeyValuePair<int, string> entry)
        {
            return !string.IsNullOrEmpty(entry.Value);
        }

        public int SelectValueKey(KeyValuePair<int, string> entry)
        {
            return entry.Key;
        }

        public string SelectKey(ImageEntry entry)
        {
            return entry.GetDescription();
        }

        public Image SelectImage(ImageEntry entry)
        {
            return entry.LoadImage();
        }
    }

    private sealed partial class FilterState
    {
        /// <summary>
        /// An event matches when its classifier is the selected one.
        /// </summary>
        public bool Matches(KeyValuePair<int, string> entry)
        {
            return string.Equals(entry.Value, Pattern, StringComparison.Ordinal);
        }
    }

    private sealed partial class ImageEntry
    {
        /// <summary>
        /// The entry for events with no classifier: no name, so its color key is the default one.
        /// </summary>
        internal static ImageEntry CreateUnclassified()
        {
            return new ImageEntry(null, string.Empty, string.Empty);
        }

        internal static IEnumerable<ImageEntry> LoadAll()
        {
            return RecordEnumerator();
        }

        internal string GetDescription()
        {
            return imageName;
        }

        internal string GetFilter()
        {
            return resourcePath;
        }

        internal string GetResourceKey()
        {
            return labelKey;
        }

        /// <summary>
        /// The event icons are not in the tree: a blank image stands in, carrying this entry in its
        /// Tag.
        /// </summary>
        internal Image LoadImage()
        {
            Image image = new Bitmap(16, 16);
            image.Tag = this;
            return image;
        }
    }
}

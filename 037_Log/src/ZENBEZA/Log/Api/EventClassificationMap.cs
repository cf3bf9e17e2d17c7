/*
 * Declares a contract that maps event ids to category keys and looks up, for each category, its
 * event ids, image, CSS class, CSS image and description. An internal implementation of that
 * contract begins here. Its nested descriptor type supplies a default set of eight categories, and
 * each category is built from three strings that StringTable resolves by numeric id.
 */
using System.Collections.Generic;
using ZENBEZA.Log.Api;

namespace ZENBEZA.Log.Api
{
    public interface IEventClassificationMap
    {
        string GetEventCategoryKey(int eventId);
        string[] GetCategories();
        int[] GetEventsWithCategory(string category);
        int[] GetAllEventsWithCategory();
        System.Drawing.Image GetEventCategoryImage(string category);
        string GetCssClass(string category);
        string GetCssImage(string category);
        string GetEventCategoryDescription(string category);
    }
}

internal sealed partial class EventClassificationMap : IEventClassificationMap
{
    private sealed partial class CategoryDescriptor
    {
        /// <summary>
        /// Lazily yields eight descriptors in a fixed order, and each enumeration calls
        /// StringTable.GetString again for every argument.
        /// </summary>
        internal static IEnumerable<CategoryDescriptor> GetDefaults()
        {
            yield return new CategoryDescriptor(StringTable.GetString(1001656382), StringTable.GetString(1001656322), StringTable.GetString(1001656344));
            yield return new CategoryDescriptor(StringTable.GetString(1001656562), StringTable.GetString(1001656569), StringTable.GetString(1001656533));
            // Its second argument uses the same string id as the first descriptor's, and the
            // fourth descriptor likewise repeats the second's.
            yield return new CategoryDescriptor(StringTable.GetString(1001656494), StringTable.GetString(1001656322), StringTable.GetString(1001656496));
            yield return new CategoryDescriptor(StringTable.GetString(1001656456), StringTable.GetString(1001656569), StringTable.GetString(1001656477));
            yield return new CategoryDescriptor(StringTable.GetString(1001656180), StringTable.GetString(1001656130), StringTable.GetString(1001656156));
            yield return new CategoryDescriptor(StringTable.GetString(1001656116), StringTable.GetString(1001656120), StringTable.GetString(1001656083));
            yield return new CategoryDescriptor(StringTable.GetString(1001656301), StringTable.GetString(1001656319), StringTable.GetString(1001656278));
            yield return new CategoryDescriptor(StringTable.GetString(1001656238), StringTable.GetString(1001656240), StringTable.GetString(1001656203));
        }
    }
}

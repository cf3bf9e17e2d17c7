/*
 * Answers category questions about event types from two lazily built maps. One maps event-type ids
 * to category keys, loaded from PanelModelData; the other maps category keys to images, built from
 * CategoryDescriptor resources. Image lookups fall back to a default image. The CSS and
 * description lookups read the CategoryDescriptor held in the chosen image's Tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZENBEZA.Utilities;

/// <summary>
/// Maps events to their categories and looks up pictures for categories
/// </summary>
internal sealed partial class EventClassificationMap: ZENBEZA.Log.Api.IEventClassificationMap
{
	/// <summary>
	/// Each Lazy loads its data on first use rather than at construction.
	/// </summary>
	private readonly Lazy<IDictionary<int, string>> eventCategoryKeys = new Lazy<IDictionary<int, string>>(PanelModelData.LoadLogEventsClassification);
	private readonly Lazy<IDictionary<string, Image>> categoryImages = new Lazy<IDictionary<string, Image>>(BuildImageMap);
	private readonly Lazy<Image> defaultImage = new Lazy<Image>(CategoryDescriptor.GetDefault().GetImage);


	#region IEventClassificationMap Members

	string ZENBEZA.Log.Api.IEventClassificationMap.GetEventCategoryKey(int eventTypeId)
	{
		string result;

		return eventCategoryKeys.Value.TryGetValue(eventTypeId, out result)
			? result
			: null;
	}

	/// <summary>
	/// Category names come from the image map's keys, not from the event map.
	/// </summary>
	string[] ZENBEZA.Log.Api.IEventClassificationMap.GetCategories()
	{
		return categoryImages.Value.Keys.ToArray();
	}

	int[] ZENBEZA.Log.Api.IEventClassificationMap.GetEventsWithCategory(string key)
	{
		return eventCategoryKeys.Value
			.Where(x => x.Value.Equals(key))
			.Select(x => x.Key)
			.ToArray();
	}

	/// <summary>
	/// Event types whose key is null or empty count as uncategorised and are left out.
	/// </summary>
	int[] ZENBEZA.Log.Api.IEventClassificationMap.GetAllEventsWithCategory()
	{
		return eventCategoryKeys.Value
			.Where(x => !string.IsNullOrEmpty(x.Value))
			.Select(x => x.Key)
			.ToArray();
	}

	Image ZENBEZA.Log.Api.IEventClassificationMap.GetEventCategoryImage(string key)
	{
		Image result;

		// A null key is looked up as the empty string, and an unknown key yields the default
		// image.
		return categoryImages.Value.TryGetValue(key ?? string.Empty, out result)
			? result
			: defaultImage.Value;
	}

	string ZENBEZA.Log.Api.IEventClassificationMap.GetCssClass(string key)
	{
		return FindDescriptor(key).GetCssClass();
	}

	string ZENBEZA.Log.Api.IEventClassificationMap.GetCssImage(string key)
	{
		return FindDescriptor(key).GetCssImage();
	}

	string ZENBEZA.Log.Api.IEventClassificationMap.GetEventCategoryDescription(string key)
	{
		return ZENBEZA.Config.CultureResources.GetString(FindDescriptor(key).GetDescription());
	}

	#endregion

	#region Helpers

	private CategoryDescriptor FindDescriptor(string key)
	{
		// Because this goes through GetEventCategoryImage, an unknown key resolves to the default
		// image's descriptor.
		return ((ZENBEZA.Log.Api.IEventClassificationMap) this).GetEventCategoryImage(key).Tag as CategoryDescriptor;
	}

	private static IDictionary<string, Image> BuildImageMap()
	{
		return CategoryDescriptor.GetResources().ToDictionary(x => x.Key, x => x.GetImage());
	}

	#endregion

	private sealed partial class CategoryDescriptor
	{
		private readonly string descriptionKey;
		private readonly string cssClass;
		private readonly string cssImage;

		private CategoryDescriptor(string cssClass, string descriptionKey, string cssImage)
		{
			this.cssClass = cssClass;
			this.descriptionKey = descriptionKey;
			this.cssImage = cssImage;
		}
	}
}

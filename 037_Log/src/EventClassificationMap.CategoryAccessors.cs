using System.Collections.Generic;
using System.Drawing;

internal sealed partial class EventClassificationMap
{
	private sealed partial class CategoryDescriptor
	{
		/// <summary>
		/// The category key, which is also its CSS class.
		/// </summary>
		internal string Key
		{
			get { return cssClass; }
		}

		internal static IEnumerable<CategoryDescriptor> GetResources()
		{
			return GetDefaults();
		}

		/// <summary>
		/// Descriptor of events with no known category.
		/// </summary>
		internal static CategoryDescriptor GetDefault()
		{
			return new CategoryDescriptor(string.Empty, string.Empty, string.Empty);
		}

		/// <summary>
		/// The category pictures are not in the tree: a blank 16x16 placeholder that carries this
		/// descriptor in its Tag.
		/// </summary>
		internal Image GetImage()
		{
			return new Bitmap(16, 16) { Tag = this };
		}

		internal string GetCssClass()
		{
			return cssClass;
		}

		internal string GetCssImage()
		{
			return cssImage;
		}

		internal string GetDescription()
		{
			return descriptionKey;
		}
	}
}

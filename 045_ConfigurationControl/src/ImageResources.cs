using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Loads images that are embedded in this assembly.
/// </summary>
static class ImageResources
{
	#region PrivateMethods

	/// <summary>
	/// Finds resources by their name (which is set in the project properties for the resource.
	/// </summary>
	/// <param name="resourceName">The case-sensitive name of the resource being retrieved.</param>
	/// <returns>A bitmap, typed as an Image (can be cast to a Bitmap).</returns>
	internal static Image LoadImage(string resourceName)
	{
		// Due to the way that we are accessing the resources, we need to fully qualify the 
		// name with which the resource is being identified. The "IXRIREL.ConfigurationControl." is pre-pended at the beginning of the resource
		// string so you don't have to access resources by their complete name.
		using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("IXRIREL.ConfigurationControl." + resourceName))
		using (var source = new Bitmap(stream))
		{
			// Returns null input to Bitmap when no resource has the name, which throws instead of
			// giving an empty image. The bitmap is copied, so the copy does not read the disposed
			// stream later.
			return new Bitmap(source);
		}
	}

	/// <summary>
	/// Finds resources by their name (which is set in the project properties for the resource.
	/// </summary>
	/// <param name="resourceName">The case-sensitive name of the resource being retrieved.</param>
	/// <returns>A bitmap.</returns>
	internal static Bitmap LoadBitmap(string resourceName)
	{
		// Due to the way that we are accessing the resources, we need to fully qualify the 
		// name with which the resource is being identified. The "IXRIREL.ConfigurationControl." is pre-pended at the beginning of the resource
		// string so you don't have to access resources by their complete name.
		using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("IXRIREL.ConfigurationControl." + resourceName))
		using (var source = new Bitmap(stream))
		{
			// Same lookup as LoadImage, returned typed as Bitmap.
			return new Bitmap(source);
		}
	}

	#endregion

	#region NonPublicMethods

	/// <summary>
	/// Build the image list of icon for the Device Editor
	/// </summary>
	/// <returns>image list wuth all of the icons for the device editor</returns>
	internal static ImageList CreateImageList()
	{
		// Each image is added with a key, and callers choose an icon by that key; two keys may
		// point to the same embedded file. Every file is loaded once per call, so each call builds
		// a new list.
		ImageList retImageList = new ImageList()
		{
			Images =
			{
				{ StringTable.qj(-877440997), LoadImage(StringTable.qj(-877440977)) },
				{ StringTable.qj(-877440961), LoadImage(StringTable.qj(-877440050)) },
				{ StringTable.qj(-877430721), LoadImage(StringTable.qj(-877440063)) },
				{ StringTable.qj(-877440025), LoadImage(StringTable.qj(-877440012)) },
				{ StringTable.qj(-877440100), LoadImage(StringTable.qj(-877440082)) },
				{ StringTable.qj(-877440068), LoadImage(StringTable.qj(-877440079)) },
				{ StringTable.qj(-877434744), LoadImage(StringTable.qj(-877440189)) },
				{ StringTable.qj(-877430611), LoadImage(StringTable.qj(-877440176)) },
				{ StringTable.qj(-877440130), LoadImage(StringTable.qj(-877440143)) },
				{ StringTable.qj(-877440255), LoadImage(StringTable.qj(-877440239)) },
				{ StringTable.qj(-877430632), LoadImage(StringTable.qj(-877440199)) },
				{ StringTable.qj(-877440309), LoadImage(StringTable.qj(-877440296)) },
				{ StringTable.qj(-877440283), LoadImage(StringTable.qj(-877440265)) },
				{ StringTable.qj(-877430929), LoadImage(StringTable.qj(-877440378)) },
				{ StringTable.qj(-877440359), LoadImage(StringTable.qj(-877440348)) },
				{ StringTable.qj(-877440331), LoadImage(StringTable.qj(-877440442)) },
				{ StringTable.qj(-877440425), LoadImage(StringTable.qj(-877440408)) },
				{ StringTable.qj(-877440391), LoadImage(StringTable.qj(-877440143)) },
				{ StringTable.qj(-877440506), LoadImage(StringTable.qj(-877440494)) },
				{ StringTable.qj(-877440480), LoadImage(StringTable.qj(-877440457)) },
				{ StringTable.qj(-877439546), LoadImage(StringTable.qj(-877439528)) },
				{ StringTable.qj(-877439513), LoadImage(StringTable.qj(-877439493)) },
				{ StringTable.qj(-877439605), LoadImage(StringTable.qj(-877439590)) },
				{ StringTable.qj(-877439578), LoadImage(StringTable.qj(-877439562)) },
				{ StringTable.qj(-877439678), LoadImage(StringTable.qj(-877439663)) },
				{ StringTable.qj(-877439624), LoadImage(StringTable.qj(-877439737)) },
				{ StringTable.qj(-877439698), LoadImage(StringTable.qj(-877439683)) },
				{ StringTable.qj(-877439804), LoadImage(StringTable.qj(-877439762)) },
				{ StringTable.qj(-877430178), LoadImage(StringTable.qj(-877439756)) },
				{ StringTable.qj(-877439867), LoadImage(StringTable.qj(-877439850)) },
				{ StringTable.qj(-877439833), LoadImage(StringTable.qj(-877439822)) },
				{ StringTable.qj(-877439936), LoadImage(StringTable.qj(-877439890)) },
				{ StringTable.qj(-877439879), LoadImage(StringTable.qj(-877439985)) },
				{ StringTable.qj(-877439999), LoadImage(StringTable.qj(-877439980)) },
				{ StringTable.qj(-877430529), LoadImage(StringTable.qj(-877439961)) },
				{ StringTable.qj(-877439950), LoadImage(StringTable.qj(-877439029)) },
				{ StringTable.qj(-877439012), LoadImage(StringTable.qj(-877439021)) },
				{ StringTable.qj(-877439006), LoadImage(StringTable.qj(-877438990)) },
				{ StringTable.qj(-877439101), LoadImage(StringTable.qj(-877439057)) },
				{ StringTable.qj(-877439047), LoadImage(StringTable.qj(-877439164)) },
				{ StringTable.qj(-877439152), LoadImage(StringTable.qj(-877439106)) },
				{ StringTable.qj(-877431176), LoadImage(StringTable.qj(-877439219)) },
				{ StringTable.qj(-877430125), LoadImage(StringTable.qj(-877439201)) },
				{ StringTable.qj(-877437148), LoadImage(StringTable.qj(-877439188)) },
				{ StringTable.qj(-877440542), LoadImage(StringTable.qj(-877439173)) },
				{ StringTable.qj(-877430108), LoadImage(StringTable.qj(-877439265)) },
				{ StringTable.qj(-877439252), LoadImage(StringTable.qj(-877439264)) },
				{ StringTable.qj(-877430595), LoadImage(StringTable.qj(-877439248)) },
				{ StringTable.qj(-877430146), LoadImage(StringTable.qj(-877439330)) },
				{ StringTable.qj(-877430266), LoadImage(StringTable.qj(-877439323)) },
			}
		};
		// The caller owns the list and its images.
		return retImageList;
	}

	#endregion
}

using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed class ResourceStrings
{
	private static ResourceManager resourceManager;

	private static CultureInfo resourceCulture;

	internal ResourceStrings()
	{
	}

	internal static ResourceManager GetResourceManager()
	{
		if (resourceManager == null)
		{
			resourceManager = new ResourceManager(StringLookup.uf(-508858380), typeof(ResourceStrings).Assembly);
		}
		return resourceManager;
	}

	internal static CultureInfo GetCulture()
	{
		return resourceCulture;
	}

	internal static void SetCulture(CultureInfo culture)
	{
		resourceCulture = culture;
	}

	internal static Bitmap GetFirstBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringLookup.uf(-508860415), resourceCulture);
	}

	internal static Bitmap GetSecondBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringLookup.uf(-508860397), resourceCulture);
	}

	internal static string GetFirstText()
	{
		return GetResourceManager().GetString(StringLookup.uf(-508860388), resourceCulture);
	}

	internal static string GetSecondText()
	{
		return GetResourceManager().GetString(StringLookup.uf(-508860357), resourceCulture);
	}

	internal static string GetThirdText()
	{
		return GetResourceManager().GetString(StringLookup.uf(-508860340), resourceCulture);
	}

	internal static string GetFourthText()
	{
		return GetResourceManager().GetString(StringLookup.uf(-508860311), resourceCulture);
	}

	internal static Bitmap GetThirdBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringLookup.uf(-508860286), resourceCulture);
	}

	internal static string GetFifthText()
	{
		return GetResourceManager().GetString(StringLookup.uf(-508860262), resourceCulture);
	}

	internal static string GetSixthText()
	{
		return GetResourceManager().GetString(StringLookup.uf(-508860244), resourceCulture);
	}

	internal static string GetSeventhText()
	{
		return GetResourceManager().GetString(StringLookup.uf(-508860219), resourceCulture);
	}

	internal static string GetEighthText()
	{
		return GetResourceManager().GetString(StringLookup.uf(-508860194), resourceCulture);
	}

	internal static Bitmap GetFourthBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringLookup.uf(-508860169), resourceCulture);
	}

	internal static Bitmap GetFifthBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringLookup.uf(-508860145), resourceCulture);
	}

	internal static Bitmap GetSixthBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringLookup.uf(-508860135), resourceCulture);
	}

	internal static Bitmap GetSeventhBitmap()
	{
		return (Bitmap)GetResourceManager().GetObject(StringLookup.uf(-508854762), resourceCulture);
	}
}

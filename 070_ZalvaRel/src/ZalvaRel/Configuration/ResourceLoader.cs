using System;
using System.ComponentModel;
using System.Drawing;

namespace ZalvaRel.Configuration
{
	/// <summary>
	/// Reads an image from a control's form resources, for example "refreshButton.Image". A
	/// missing image gives a blank 16x16 placeholder.
	/// </summary>
	public static class ResourceLoader
	{
		public static Bitmap LoadBitmap(Type type, string name)
		{
			Image image = LoadImage(type, name);
			return image as Bitmap ?? new Bitmap(image);
		}

		public static Image LoadImage(Type type, string name)
		{
			try
			{
				Image image = new ComponentResourceManager(type).GetObject(name) as Image;
				if (image != null)
				{
					return image;
				}
			}
			catch (System.Resources.MissingManifestResourceException)
			{
			}
			return new Bitmap(16, 16);
		}
	}
}

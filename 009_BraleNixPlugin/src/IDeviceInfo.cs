// The image format the image editor (ImageEditorDialog) offers and ImageProfile implements, which no
// part declares: written from their members.
using System.Drawing;

/// <summary>
/// A panel image format: its title, size, target file, colour depth and alignment, and how an image
/// is encoded for it.
/// </summary>
internal interface IDeviceInfo
{
    string Title();

    int Width();

    int Height();

    string FileName();

    byte ColorDepth();

    int Channels();

    byte[] ImageBytes(Image image);

    Image Thumbnail(Image image);
}

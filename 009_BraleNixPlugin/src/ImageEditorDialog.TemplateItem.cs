// The other half of ImageEditorDialog.TemplateItem, which the tree lacks: the list of standard formats
// (ImageProfile's six profiles) and the format members the dialog calls, each handed to the format.
using System.Drawing;
using UdPluginApi.Utilities;

internal sealed partial class ImageEditorDialog
{
    private sealed partial class TemplateItem
    {
        internal static TemplateItem[] StandardFormats(IUdFailureLog failureLog)
        {
            return new[]
            {
                new TemplateItem(new ImageProfile.LargeIconProfile(failureLog)),
                new TemplateItem(new ImageProfile.MediumIconProfile(failureLog)),
                new TemplateItem(new ImageProfile.SmallIconProfile(failureLog)),
                new TemplateItem(new ImageProfile.WideIconProfile(failureLog)),
                new TemplateItem(new ImageProfile.BannerProfile(failureLog)),
                new TemplateItem(new ImageProfile.TinyIconProfile(failureLog))
            };
        }

        public string Title() => this.format.Title();

        public int Width() => this.format.Width();

        public int Height() => this.format.Height();

        public string FileName() => this.format.FileName();

        public byte ColorDepth() => this.format.ColorDepth();

        public int Channels() => this.format.Channels();

        public byte[] ImageBytes(Image image) => this.format.ImageBytes(image);

        public Image Thumbnail(Image image) => this.format.Thumbnail(image);
    }
}

/*
 * Lets the user load a picture, fit it to one of a set of standard target formats, and hand it
 * back as a sealed blob. The combo box of TemplateItem formats fixes the target size. Trim crops
 * and resize pads, both centred, and each replaces the held source image. The background colour is
 * stored separately and only mixed in when a preview or result is rendered. After every change,
 * UpdateImageSize refreshes the size label and button states, then UpdateViewImage redraws the
 * preview. OK is enabled only when the image exactly matches the chosen format; the caller then
 * reads CreateResult and GetImagePath.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using UdPluginApi.Utilities;

/// <summary>
/// The Image Editor Dialog.
/// </summary>
internal sealed partial class ImageEditorDialog : Form
{
    /// <summary>
    /// The Transparent Colour.
    /// </summary>
    private static readonly Color TransparentColour = Color.FromArgb(0, 0, 0, 0);

    /// <summary>
    /// The Image File Path.
    /// </summary>
    private string imageFilePath;

    /// <summary>
    /// The Source Image.
    /// </summary>
    private Image image;

    /// <summary>
    /// The Background Colour.
    /// </summary>
    private Color backgroundColour;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components;

    /// <summary>
    /// Designer-created controls. Their layout and text come from the form resources in
    /// InitializeComponent, while code drives the combo selection, the preview image and which
    /// buttons are enabled.
    /// </summary>
    private ToolStrip toolStrip;

    private ToolStripButton loadButton;

    private ToolStripSeparator toolStripSeparator1;

    private ToolStripButton trimButton;

    private ToolStripButton resizeButton;

    private ToolStripSeparator toolStripSeparator2;

    private ToolStripLabel imageSizeLabel;

    private PictureBox viewImage;

    private Label formatLabel;

    /// <summary>
    /// Holds TemplateItem entries; its SelectedItem is the target format read by every sizing,
    /// preview and result method.
    /// </summary>
    private ComboBox imageSize;

    private Button okButton;

    private Button cancelButton;

    private ToolStripButton colourButton;

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageEditorDialog"/> class.
    /// </summary>
    /// <param name="failureLog">The utility's failure log.</param>
    internal ImageEditorDialog(IUdFailureLog failureLog)
    {
        this.InitializeComponent();
        var items = this.imageSize.Items;
        // No entry is selected after filling, so OK, trim and resize stay disabled until the user
        // commits a choice.
        items.AddRange(TemplateItem.StandardFormats(failureLog));
        this.backgroundColour = ImageEditorDialog.TransparentColour;
        this.UpdateImageSize();
    }

    /// <summary>
    /// Gets Image file path.
    /// </summary>
    /// <returns>The File Path.</returns>
    internal string GetImagePath()
    {
        // Path of the last file chosen in the open dialog, or null if none was loaded; trim and
        // resize do not change it.
        return this.imageFilePath;
    }

    /// <summary>
    /// Gets The current image format.
    /// </summary>
    /// <returns>The User Image.</returns>
    internal ProtectedBlob CreateResult()
    {
        // Returns null unless both a format is selected and an image is loaded. OK is normally
        // enabled only when the sizes also match exactly.
        var format = this.imageSize.SelectedItem as TemplateItem;
        if (format == null || this.image == null)
        {
            return null;
        }

        byte[] data;
        // Encodes the image composited over the chosen background rather than the raw source, so a
        // picked colour fills transparent areas in the output.
        using (var viewImage = this.GetViewImage())
        {
            data = format.ImageBytes(viewImage);
        }

        return ProtectedBlob.Seal(format.FileName(), format.ColorDepth(), data, format.Channels());
    }

    /// <summary>
    /// Gets View Image With Background.
    /// </summary>
    /// <returns>The View Image.</returns>
    private Image GetViewImage()
    {
        // Same size as the source, 32-bit ARGB. The caller owns and disposes the returned bitmap.
        var image = new Bitmap(this.image.Width, this.image.Height, PixelFormat.Format32bppArgb);
        using (var graphics = Graphics.FromImage(image))
        {
            var imageRectangle = new Rectangle(0, 0, image.Width, image.Height);
            var brush = new SolidBrush(this.backgroundColour);
            graphics.FillRectangle(brush, imageRectangle);
            graphics.DrawImage(
                this.image,
                imageRectangle,
                0,
                0,
                image.Width,
                image.Height,
                GraphicsUnit.Pixel);
        }

        return image;
    }

    /// <summary>
    /// Update The View Image.
    /// </summary>
    private void UpdateViewImage()
    {
        // With no image loaded the preview is left as it is.
        if (this.image == null)
        {
            return;
        }

        if (this.imageSize.SelectedItem is TemplateItem format)
        {
            // When the sizes differ, the preview shows both the picture and the target area on a
            // canvas large enough for each.
            if (this.image.Width != format.Width() || this.image.Height != format.Height())
            {
                // Example: a 100x50 image and a 64x64 format give a 100x64 canvas. The image is
                // drawn at (0,7) and the frame at (18,0).
                var width = Math.Max(this.image.Width, format.Width());
                var height = Math.Max(this.image.Height, format.Height());
                using (var backgroundImage = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                {
                    using (var graphics = Graphics.FromImage(backgroundImage))
                    {
                        var imageRectangle = new Rectangle(0, 0, width, height);
                        var checkerBoard = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.LightGray, Color.DarkGray);
                        graphics.FillRectangle(checkerBoard, imageRectangle);
                        var brush = new SolidBrush(this.backgroundColour);
                        // A fully transparent background colour paints nothing over the
                        // checkerboard, so transparent areas show as checks; an opaque choice
                        // hides them.
                        graphics.FillRectangle(brush, imageRectangle);
                        var x = (width - this.image.Width) / 2;
                        var y = (height - this.image.Height) / 2;
                        graphics.DrawImage(
                            this.image,
                            new Rectangle(x, y, this.image.Width, this.image.Height),
                            0,
                            0,
                            this.image.Width,
                            this.image.Height,
                            GraphicsUnit.Pixel);
                        var pen = new Pen(Color.FromArgb(255, 255, 0, 0));
                        var borderX = (width - format.Width()) / 2;
                        var borderY = (height - format.Height()) / 2;
                        // Width and height minus one make the one-pixel red outline cover exactly
                        // the format's pixel area.
                        graphics.DrawRectangle(pen, borderX, borderY, format.Width() - 1, format.Height() - 1);
                    }

                    this.viewImage.Image = format.Thumbnail(backgroundImage);
                }
            }
            else
            {
                using (var image = this.GetViewImage())
                {
                    this.viewImage.Image = format.Thumbnail(image);
                }
            }
        }
        else
        {
            // With no format selected there is no thumbnail size, so the full composited image is
            // shown.
            this.viewImage.Image = this.GetViewImage();
        }
    }

    /// <summary>
    /// Update Image Size.
    /// </summary>
    private void UpdateImageSize()
    {
        // The label uses the same size text resource as the TemplateItem entries in the combo box.
        this.imageSizeLabel.Text = this.image != null ? string.Format(ResourceStrings.LocalizedText100(), this.image.Width, this.image.Height) : string.Empty;
        var format = this.imageSize.SelectedItem as TemplateItem;
        this.okButton.Enabled = format != null && this.image != null && this.image.Width == format.Width() && this.image.Height == format.Height();
        // Trim and resize can both be enabled at once. A 100x50 image against 64x64 needs trim for
        // the width and resize for the height; trim gives 64x50, and resize then gives 64x64,
        // which enables OK.
        this.trimButton.Enabled = format != null && this.image != null && (this.image.Width > format.Width() || this.image.Height > format.Height());
        this.resizeButton.Enabled = format != null && this.image != null && (this.image.Width < format.Width() || this.image.Height < format.Height());
        this.colourButton.Enabled = this.image != null;
    }

    /// <summary>
    /// The Image Size_S election Change Committed.
    /// </summary>
    /// <param name="sender">The Sender.</param>
    /// <param name="e">The E.</param>
    private void ImageSize_SelectionChangeCommitted(object sender, EventArgs e)
    {
        // Button states are refreshed first, then the preview is redrawn for the newly chosen
        // format.
        this.UpdateImageSize();
        this.UpdateViewImage();
    }

    /// <summary>
    /// The Load Image_ Click.
    /// </summary>
    /// <param name="sender">The Sender.</param>
    /// <param name="e">The E.</param>
    private void LoadImage_Click(object sender, EventArgs e)
    {
        using (var dialog = new OpenFileDialog())
        {
            dialog.Title = ResourceStrings.LocalizedText101();
            // The first filter entry combines the common picture extensions. Each image decoder
            // the system reports then adds its own entry.
            dialog.Filter = string.Join("|", Enumerable.Repeat(ResourceStrings.LocalizedText99() + "|*.jpeg;*.jpg;*.gif;*.bmp;*.png", 1).Concat(ImageCodecInfo.GetImageDecoders().Select(c => $"{c.FormatDescription} ({c.FilenameExtension.ToLowerInvariant()})|{c.FilenameExtension.ToLowerInvariant()}")));
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.image = Image.FromFile(dialog.FileName);
                this.imageFilePath = dialog.FileName;
                // A newly loaded picture starts with a transparent background again, discarding
                // any colour chosen for the previous one.
                this.backgroundColour = ImageEditorDialog.TransparentColour;
                this.UpdateImageSize();
                this.UpdateViewImage();
            }
        }
    }

    /// <summary>
    /// The Trim Image_ Click.
    /// </summary>
    /// <param name="sender">The Sender.</param>
    /// <param name="e">The E.</param>
    private void TrimImage_Click(object sender, EventArgs e)
    {
        // Reached only while trim is enabled, which requires a selected format and a loaded image.
        var format = this.imageSize.SelectedItem as TemplateItem;
        var width = Math.Min(this.image.Width, format.Width());
        var height = Math.Min(this.image.Height, format.Height());
        var image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using (var graphics = Graphics.FromImage(image))
        {
            // Crops around the centre. Example: 100x50 trimmed to 64x64 keeps 64x50, taken from
            // x=18, y=0.
            var x = (this.image.Width - width) / 2;
            var y = (this.image.Height - height) / 2;
            graphics.DrawImage(
                this.image,
                new Rectangle(0, 0, width, height),
                x,
                y,
                width,
                height,
                GraphicsUnit.Pixel);
        }

        this.image = image;
        this.UpdateImageSize();
        this.UpdateViewImage();
    }

    /// <summary>
    /// The Resize Image_ Click.
    /// </summary>
    /// <param name="sender">The Sender.</param>
    /// <param name="e">The E.</param>
    private void ResizeImage_Click(object sender, EventArgs e)
    {
        // Reached only while resize is enabled. The picture is padded, not scaled.
        var format = this.imageSize.SelectedItem as TemplateItem;
        var width = Math.Max(this.image.Width, format.Width());
        var height = Math.Max(this.image.Height, format.Height());
        var image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using (var graphics = Graphics.FromImage(image))
        {
            var imageRectangle = new Rectangle(0, 0, width, height);
            // The new canvas is made fully transparent before the source is drawn in, so the added
            // margins stay transparent rather than taking the background colour.
            var brush = new SolidBrush(ImageEditorDialog.TransparentColour);
            graphics.FillRectangle(brush, imageRectangle);
        }

        image.MakeTransparent(ImageEditorDialog.TransparentColour);
        using (var graphics = Graphics.FromImage(image))
        {
            // Centres the source. Example: 64x50 padded to 64x64 is drawn at (0,7).
            var x = (width - this.image.Width) / 2;
            var y = (height - this.image.Height) / 2;
            graphics.DrawImage(
                this.image,
                new Rectangle(x, y, this.image.Width, this.image.Height),
                0,
                0,
                this.image.Width,
                this.image.Height,
                GraphicsUnit.Pixel);
        }

        // The padded bitmap becomes the new source, so later trims and resizes work from it.
        this.image = image;
        this.UpdateImageSize();
        this.UpdateViewImage();
    }

    /// <summary>
    /// The Transparency_ Click.
    /// </summary>
    /// <param name="sender">The Sender.</param>
    /// <param name="e">The E.</param>
    private void Transparency_Click(object sender, EventArgs e)
    {
        using (var dialog = new ColorDialog())
        {
            dialog.AnyColor = true;
            dialog.SolidColorOnly = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Only the preview is redrawn; the sizes and button states do not depend on the
                // colour.
                this.backgroundColour = dialog.Color;
                this.UpdateViewImage();
            }
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">True if disposing.</param>
    protected override void Dispose(bool disposing)
    {
        // Disposes designer-owned components only when called from Dispose rather than from a
        // finalizer.
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(ImageEditorDialog));
        this.toolStrip = new ToolStrip();
        this.loadButton = new ToolStripButton();
        this.toolStripSeparator1 = new ToolStripSeparator();
        this.trimButton = new ToolStripButton();
        this.resizeButton = new ToolStripButton();
        this.colourButton = new ToolStripButton();
        this.toolStripSeparator2 = new ToolStripSeparator();
        this.imageSizeLabel = new ToolStripLabel();
        this.viewImage = new PictureBox();
        this.formatLabel = new Label();
        this.imageSize = new ComboBox();
        this.okButton = new Button();
        this.cancelButton = new Button();
        this.toolStrip.SuspendLayout();
        ((ISupportInitialize)this.viewImage).BeginInit();
        this.SuspendLayout();

        // toolStrip
        this.toolStrip.Items.AddRange(new ToolStripItem[]
        {
            this.loadButton,
            this.toolStripSeparator1,
            this.trimButton,
            this.resizeButton,
            this.colourButton,
            this.toolStripSeparator2,
            this.imageSizeLabel,
        });
        resources.ApplyResources(this.toolStrip, "toolStrip");
        this.toolStrip.Name = "toolStrip";

        // loadButton
        this.loadButton.Image = ResourceStrings.LocalizedImage104();
        resources.ApplyResources(this.loadButton, "loadButton");
        this.loadButton.Name = "loadButton";
        this.loadButton.Click += this.LoadImage_Click;

        // toolStripSeparator1
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");

        // trimButton
        this.trimButton.Image = ResourceStrings.LocalizedImage43();
        resources.ApplyResources(this.trimButton, "trimButton");
        this.trimButton.Name = "trimButton";
        this.trimButton.Click += this.TrimImage_Click;

        // resizeButton
        this.resizeButton.Image = ResourceStrings.LocalizedImage72();
        resources.ApplyResources(this.resizeButton, "resizeButton");
        this.resizeButton.Name = "resizeButton";
        this.resizeButton.Click += this.ResizeImage_Click;

        // colourButton
        this.colourButton.Image = ResourceStrings.LocalizedImage74();
        resources.ApplyResources(this.colourButton, "colourButton");
        this.colourButton.Name = "colourButton";
        this.colourButton.Click += this.Transparency_Click;

        // toolStripSeparator2
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");

        // imageSizeLabel
        this.imageSizeLabel.Name = "imageSizeLabel";
        resources.ApplyResources(this.imageSizeLabel, "imageSizeLabel");

        // viewImage
        resources.ApplyResources(this.viewImage, "viewImage");
        this.viewImage.BorderStyle = BorderStyle.FixedSingle;
        this.viewImage.Name = "viewImage";
        this.viewImage.TabStop = false;

        // formatLabel
        resources.ApplyResources(this.formatLabel, "formatLabel");
        this.formatLabel.Name = "formatLabel";

        // imageSize
        resources.ApplyResources(this.imageSize, "imageSize");
        this.imageSize.DropDownStyle = ComboBoxStyle.DropDownList;
        this.imageSize.FormattingEnabled = true;
        this.imageSize.Name = "imageSize";
        this.imageSize.SelectionChangeCommitted += this.ImageSize_SelectionChangeCommitted;

        // okButton
        resources.ApplyResources(this.okButton, "okButton");
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Name = "okButton";
        this.okButton.UseVisualStyleBackColor = true;

        // cancelButton
        resources.ApplyResources(this.cancelButton, "cancelButton");
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.UseVisualStyleBackColor = true;

        // ImageEditorDialog
        this.AcceptButton = this.okButton;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.imageSize);
        this.Controls.Add(this.formatLabel);
        this.Controls.Add(this.viewImage);
        this.Controls.Add(this.toolStrip);
        this.MinimizeBox = false;
        this.Name = "ImageEditorDialog";
        this.ShowInTaskbar = false;
        this.SizeGripStyle = SizeGripStyle.Show;
        this.toolStrip.ResumeLayout(false);
        this.toolStrip.PerformLayout();
        ((ISupportInitialize)this.viewImage).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// The standard format.
    /// </summary>
    private sealed partial class TemplateItem : IDeviceInfo
    {
        /// <summary>
        /// The Format.
        /// </summary>
        private readonly IDeviceInfo format;

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateItem"/> class.
        /// </summary>
        /// <param name="format">The Source Format.</param>
        private TemplateItem(IDeviceInfo format)
        {
            // Wraps a format description, and TemplateItem itself implements IDeviceInfo.
            this.format = format;
        }

        /// <summary>
        /// Format Replaced For Messaging.
        /// </summary>
        /// <returns>The Format.</returns>
        public override string ToString()
        {
            // Produces the text shown in the combo box: the format title followed by its width and
            // height in brackets.
            return $"{this.format.Title()} [{string.Format(ResourceStrings.LocalizedText100(), this.format.Width(), this.format.Height())}]";
        }
    }
}

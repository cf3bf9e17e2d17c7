using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using UdPluginApi.Utilities;

/// <summary>
/// A text with an icon indicating state.
/// </summary>
internal sealed class ToggleItem : UserControl
{
    #region Fields

    /// <summary>
    /// The last known state.
    /// </summary>
    private bool state;

    /// <summary>
    /// Designer components.
    /// </summary>
    private IContainer components;

    /// <summary>
    /// Caption label.
    /// </summary>
    private Label commandCaption;

    /// <summary>
    /// State icon.
    /// </summary>
    private PictureBox arrow;

    /// <summary>
    /// State icons.
    /// </summary>
    private ImageList images;

    #endregion

    #region Constructors and destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ToggleItem"/> class.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
    public ToggleItem()
    {
        this.InitializeComponent();
        // This replaces the designer font with a generic sans-serif font at 8.25 points. It runs
        // after InitializeComponent so the designer value does not overwrite it.
        this.commandCaption.Font = new Font(new FontFamily(GenericFontFamilies.SansSerif), 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Gets or sets the caption.
    /// </summary>
    /// <value>The caption.</value>
    [Bindable(true)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public override String Text
    {
        get
        {
            return this.commandCaption.Text;
        }

        set
        {
            this.commandCaption.Text = value;
        }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Returns <c>true</c> if the item is up.
    /// </summary>
    /// <returns><c>true</c> if the item is up.</returns>
    public bool IsActive()
    {
        return this.state;
    }

    /// <summary>
    /// Sets the item up or down.
    /// </summary>
    /// <param name="state"><c>true</c> to set the item up.</param>
    public void SetActive(bool state)
    {
        this.state = state;
        // Unlike the other state setters, this one does not marshal to the UI thread. Call it only
        // from the thread that owns the control.
        this.arrow.Image = this.images.Images[state ? "UpArrow" : "DownArrow"];
    }

    /// <summary>
    /// Sets the item up.
    /// </summary>
    public void ActivateIcon()
    {
        // Off the UI thread the method re-runs itself synchronously through Invoke and then
        // returns, so its body runs once, on the owning thread.
        if (this.InvokeRequired)
        {
            this.Invoke((MethodInvoker)this.ActivateIcon);
            return;
        }

        this.state = true;
        this.arrow.Image = this.images.Images["UpArrow"];
        // Refresh repaints at once instead of waiting for the queued invalidation.
        this.Invalidate();
        this.Refresh();
    }

    /// <summary>
    /// Sets the item down.
    /// </summary>
    public void DeactivateIcon()
    {
        if (this.InvokeRequired)
        {
            this.Invoke((MethodInvoker)this.DeactivateIcon);
            return;
        }

        this.state = false;
        this.arrow.Image = this.images.Images["DownArrow"];
        this.Invalidate();
        this.Refresh();
    }

    /// <summary>
    /// Sets the item in an invalid state.
    /// </summary>
    public void MarkWarning()
    {
        if (this.InvokeRequired)
        {
            this.Invoke((MethodInvoker)this.MarkWarning);
            return;
        }

        // A warning also reports inactive, so IsActive cannot tell a warning from the down state.
        this.state = false;
        this.arrow.Image = this.images.Images["Cross"];
        this.Invalidate();
        this.Refresh();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Handles the loading of the control.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Arguments.</param>
    private void OnLoad(object sender, EventArgs e)
    {
        // The item shows the cross until a state is set.
        this.arrow.Image = this.images.Images["Cross"];
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the controls of the item.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ToggleItem));
        this.commandCaption = new Label();
        this.arrow = new PictureBox();
        this.images = new ImageList(this.components);
        ((ISupportInitialize)this.arrow).BeginInit();
        this.SuspendLayout();

        this.commandCaption.AutoSize = true;
        this.commandCaption.Location = new Point(23, 1);
        this.commandCaption.Name = ResourceDecoder.GetString(1698614656);
        this.commandCaption.Size = new Size(46, 17);
        this.commandCaption.TabIndex = 0;
        this.commandCaption.Text = ResourceDecoder.GetString(1698614676);

        this.arrow.Image = (Image)resources.GetObject(ResourceDecoder.GetString(1698614683));
        this.arrow.Location = new Point(2, 1);
        this.arrow.Name = ResourceDecoder.GetString(1698614771);
        this.arrow.Size = new Size(15, 17);
        this.arrow.TabIndex = 1;
        this.arrow.TabStop = false;

        this.images.ImageStream = (ImageListStreamer)resources.GetObject(ResourceDecoder.GetString(1698614733));
        this.images.TransparentColor = Color.Transparent;
        this.images.Images.SetKeyName(0, "UpArrow");
        this.images.Images.SetKeyName(1, "DownArrow");
        if (this.images.Images.Count > 2)
            this.images.Images.SetKeyName(2, "Cross");

        this.AutoScaleDimensions = new SizeF(8F, 16F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoSize = true;
        this.Controls.Add(this.arrow);
        this.Controls.Add(this.commandCaption);
        this.Margin = new Padding(3, 0, 3, 0);
        this.Name = ResourceDecoder.GetString(1698614304);
        this.Size = new Size(227, 21);
        this.Load += this.OnLoad;
        ((ISupportInitialize)this.arrow).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion
}

using System.Windows.Forms;

internal sealed class StatusIndicator : UserControl
{
	private bool isActive = false;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components;

	private Label label;

	private PictureBox pictureBox;

	private ImageList imageList;

	public StatusIndicator()
	{
		InitializeComponent();
		// Replaces the designer font. The last argument, 238, is the GDI character set.
		label.Font = new System.Drawing.Font(new System.Drawing.FontFamily(System.Drawing.Text.GenericFontFamilies.SansSerif), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 238);
	}

	/// <summary>
	/// Overrides the base control text and forces it to synchronize with the label in the control.
	/// </summary>
	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
	[System.ComponentModel.Bindable(true)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
	public override string Text
	{
		get
		{
			return label.Text;
		}
		set
		{
			label.Text = value;
		}
	}

	/// <summary>
	/// Check state of the control for syncronization with other components
	/// </summary>
	/// <returns>True = Enabled; False Disabled</returns>
	public bool IsActive()
	{
		return isActive;
	}

	/// <summary>
	/// Sets the state of the control and changes the picture accordingly
	/// </summary>
	/// <param name="condition">True = Enabled; False Disabled</param>
	public void SetActive(bool condition)
	{
		isActive = condition;
		pictureBox.Image = imageList.Images[condition ? "green.png" : "red.png"];
	}

	/// <summary>
	/// Sets the control to Green
	/// </summary>
	public void SetOn()
	{
		if (InvokeRequired)
		{
			Invoke(new MethodInvoker(SetOn));
			return;
		}
		isActive = true;
		pictureBox.Image = imageList.Images["green.png"];
		Invalidate();
		Refresh();
	}

	/// <summary>
	/// Sets the Control to Red
	/// </summary>
	public void SetOff()
	{
		if (InvokeRequired)
		{
			Invoke(new MethodInvoker(SetOff));
			return;
		}
		isActive = false;
		pictureBox.Image = imageList.Images["red.png"];
		Invalidate();
		Refresh();
	}

	/// <summary>
	/// Sets the Control to Orange
	/// </summary>
	public void SetIdle()
	{
		if (InvokeRequired)
		{
			Invoke(new MethodInvoker(SetIdle));
			return;
		}
		isActive = false;
		pictureBox.Image = imageList.Images["orange.png"];
		Invalidate();
		Refresh();
	}

	private void StatusIndicator_Load(object sender, System.EventArgs e)
	{
		pictureBox.Image = imageList.Images["orange.png"];
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusIndicator));
		label = new Label();
		pictureBox = new PictureBox();
		imageList = new ImageList(components);
		((System.ComponentModel.ISupportInitialize)pictureBox).BeginInit();
		SuspendLayout();
		label.AutoSize = true;
		label.Location = new System.Drawing.Point(23, 1);
		label.Name = "textBox";
		label.Size = new System.Drawing.Size(46, 17);
		label.TabIndex = 0;
		label.Text = "label";
		pictureBox.Image = (System.Drawing.Image)resources.GetObject("pictureBox.Image");
		pictureBox.Location = new System.Drawing.Point(2, 1);
		pictureBox.Name = "pictureBox";
		pictureBox.Size = new System.Drawing.Size(15, 17);
		pictureBox.TabIndex = 1;
		pictureBox.TabStop = false;
		imageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList.ImageStream");
		imageList.TransparentColor = System.Drawing.Color.Transparent;
		imageList.Images.SetKeyName(0, "green.png");
		imageList.Images.SetKeyName(1, "red.png");
		imageList.Images.SetKeyName(2, "orange.png");
		base.AutoScaleDimensions = new System.Drawing.SizeF(8f, 16f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.AutoSize = true;
		base.Controls.Add(pictureBox);
		base.Controls.Add(label);
		Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
		base.Name = "ConnStatus";
		base.Size = new System.Drawing.Size(227, 21);
		base.Load += StatusIndicator_Load;
		((System.ComponentModel.ISupportInitialize)pictureBox).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}
}

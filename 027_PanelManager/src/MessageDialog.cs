/*
 * Shows a fixed tool-window dialog with OK and Cancel buttons and two labels whose text callers
 * set through SetPrimaryText and SetSecondaryText; the layout and the other texts come from the
 * form's resources.
 */
using System.Drawing;
using System.Windows.Forms;

internal sealed class MessageDialog: Form
{
	public MessageDialog()
	{
		InitializeComponent();
	}

	public void SetPrimaryText(string txt)
	{
		this.ignoreLabelName.Text = txt;
	}

	public void SetSecondaryText(string txt)
	{
		this.addDoorLabelName.Text = txt;
	}

	protected override void Dispose(bool insertionDispose)
	{
		if(insertionDispose && components != null)
		{
			components.Dispose();
		}
		base.Dispose(insertionDispose);
	}

	/// <summary>
	/// OK and Cancel are set as the accept and cancel buttons with matching DialogResult values, so
	/// Enter and Esc close the dialog with those results.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(MessageDialog));
		okButton = new System.Windows.Forms.Button();
		cancelButton = new System.Windows.Forms.Button();
		label = new System.Windows.Forms.Label();
		unknownTypeLabelName = new System.Windows.Forms.Label();
		ignoreLabelName = new System.Windows.Forms.Label();
		addDoorLabelName = new System.Windows.Forms.Label();
		groupBox = new System.Windows.Forms.GroupBox();
		this.SuspendLayout();
		componentResourceManager.ApplyResources(okButton, StringResolver.DecodeString(-1111946635));
		okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
		okButton.Name = StringResolver.DecodeString(-1111946635);
		okButton.UseVisualStyleBackColor = true;
		componentResourceManager.ApplyResources(cancelButton, StringResolver.DecodeString(-1111946679));
		cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		cancelButton.Name = StringResolver.DecodeString(-1111946679);
		cancelButton.UseVisualStyleBackColor = true;
		componentResourceManager.ApplyResources(label, StringResolver.DecodeString(-1111946663));
		label.Name = StringResolver.DecodeString(-1111946663);
		componentResourceManager.ApplyResources(unknownTypeLabelName, StringResolver.DecodeString(-1111945814));
		unknownTypeLabelName.Name = StringResolver.DecodeString(-1111945814);
		componentResourceManager.ApplyResources(ignoreLabelName, StringResolver.DecodeString(-1111945802));
		ignoreLabelName.Name = StringResolver.DecodeString(-1111945802);
		componentResourceManager.ApplyResources(addDoorLabelName, StringResolver.DecodeString(-1111945850));
		addDoorLabelName.Name = StringResolver.DecodeString(-1111945850);
		componentResourceManager.ApplyResources(groupBox, StringResolver.DecodeString(-1111945839));
		groupBox.Name = StringResolver.DecodeString(-1111945839);
		groupBox.TabStop = false;
		this.AcceptButton = okButton;
		componentResourceManager.ApplyResources(this, StringResolver.DecodeString(-1111942700));
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = cancelButton;
		this.Controls.Add(addDoorLabelName);
		this.Controls.Add(ignoreLabelName);
		this.Controls.Add(label);
		this.Controls.Add(unknownTypeLabelName);
		this.Controls.Add(cancelButton);
		this.Controls.Add(okButton);
		this.Controls.Add(groupBox);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		this.Name = StringResolver.DecodeString(-1111945759);
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private System.ComponentModel.IContainer components;

	private System.Windows.Forms.Button okButton;

	private System.Windows.Forms.Button cancelButton;

	private System.Windows.Forms.Label label;

	private System.Windows.Forms.Label unknownTypeLabelName;

	private System.Windows.Forms.Label ignoreLabelName;

	private System.Windows.Forms.Label addDoorLabelName;

	private System.Windows.Forms.GroupBox groupBox;
}

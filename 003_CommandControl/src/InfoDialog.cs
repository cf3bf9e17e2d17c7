// Joined from IXRIREL's command and control (044 InfoDialog.cs, with its resources): the PIR camera's hangover
// setting values (PirCamDlg.GetProgressSource).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class InfoDialog : Form, IProgressSource
{
	private readonly IUdFailureLog failureLog;
	private IContainer components;
	private Panel panel1;
	private Panel panel2;
	private Button button;
	private TextBox textBoxOffsetUniqueId;
	private TextBox TextBoxPartUniqueId;
	private TextBox textBoxParentUniqueId;
	private Label label;
	private Label label1;
	private Label label2;

	public InfoDialog(IUdFailureLog failureLog)
	{
		this.failureLog = failureLog;

		InitializeComponent();
	}

	void IProgressSource.AddProgressChangedHandler(EventHandler action)
	{
		// Progress handlers fire when the dialog closes, not on an actual progress change.
		Closed += action;
	}

	void IProgressSource.RemoveProgressChangedHandler(EventHandler action)
	{
		Closed -= action;
	}

	/// <summary>
	/// Values are shown in upper-case hex without padding, so 255 becomes "0xFF"; negative ints
	/// show their two's-complement form, such as 0xFFFFFFFF for -1.
	/// </summary>
	void IProgressSource.SetDialogParameters(
		int offsetUniqueId,
		int uniqueId,
		int parentUniqueId)
	{
		// Posted to the UI thread because callers may call it from a worker thread.
		UiDispatcher.Invoke(this, failureLog, () =>
		   {
			   textBoxOffsetUniqueId.Text = String.Format("0x{0:X}", offsetUniqueId);
			   TextBoxPartUniqueId.Text = String.Format("0x{0:X}", uniqueId);
			   textBoxParentUniqueId.Text = String.Format("0x{0:X}", parentUniqueId);
		   });
	}

	void IProgressSource.CloseDialog()
	{
		Close();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoDialog));
		panel1 = new System.Windows.Forms.Panel();
		textBoxOffsetUniqueId = new System.Windows.Forms.TextBox();
		TextBoxPartUniqueId = new System.Windows.Forms.TextBox();
		textBoxParentUniqueId = new System.Windows.Forms.TextBox();
		label = new System.Windows.Forms.Label();
		label1 = new System.Windows.Forms.Label();
		label2 = new System.Windows.Forms.Label();
		panel2 = new System.Windows.Forms.Panel();
		button = new System.Windows.Forms.Button();
		panel1.SuspendLayout();
		panel2.SuspendLayout();
		SuspendLayout();
		// 
		// panel1
		// 
		panel1.Controls.Add(textBoxOffsetUniqueId);
		panel1.Controls.Add(TextBoxPartUniqueId);
		panel1.Controls.Add(textBoxParentUniqueId);
		panel1.Controls.Add(label);
		panel1.Controls.Add(label1);
		panel1.Controls.Add(label2);
		resources.ApplyResources(panel1, "panel1");
		panel1.Name = "panel1";
		// 
		// textBoxOffsetUniqueId
		// 
		resources.ApplyResources(textBoxOffsetUniqueId, "textBoxOffsetUniqueId");
		textBoxOffsetUniqueId.Name = "textBoxOffsetUniqueId";
		textBoxOffsetUniqueId.ReadOnly = true;
		// 
		// TextBoxPartUniqueId
		// 
		resources.ApplyResources(TextBoxPartUniqueId, "TextBoxPartUniqueId");
		TextBoxPartUniqueId.Name = "TextBoxPartUniqueId";
		TextBoxPartUniqueId.ReadOnly = true;
		// 
		// textBoxParentUniqueId
		// 
		resources.ApplyResources(textBoxParentUniqueId, "textBoxParentUniqueId");
		textBoxParentUniqueId.Name = "textBoxParentUniqueId";
		textBoxParentUniqueId.ReadOnly = true;
		// 
		// label
		// 
		resources.ApplyResources(label, "label");
		label.Name = "label";
		// 
		// label1
		// 
		resources.ApplyResources(label1, "label1");
		label1.Name = "label1";
		// 
		// label2
		// 
		resources.ApplyResources(label2, "label2");
		label2.Name = "label2";
		// 
		// panel2
		// 
		panel2.Controls.Add(button);
		resources.ApplyResources(panel2, "panel2");
		panel2.Name = "panel2";
		// 
		// button
		// 
		button.DialogResult = System.Windows.Forms.DialogResult.OK;
		resources.ApplyResources(button, "button");
		button.Name = "button";
		button.UseVisualStyleBackColor = true;
		// 
		// NonResizableForm
		// 
		resources.ApplyResources(this, "$this");
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		Controls.Add(panel1);
		Controls.Add(panel2);
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "NonResizableForm";
		panel1.ResumeLayout(false);
		panel1.PerformLayout();
		panel2.ResumeLayout(false);
		ResumeLayout(false);
	}
}

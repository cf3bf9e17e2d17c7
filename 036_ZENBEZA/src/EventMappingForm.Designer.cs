using System;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed partial class EventMappingForm : Form
{
    // Fields
    private IContainer components;

	private Panel pnlBorder;

	private Button dbtnCANCEL;

	private Button btnOK;

	private Panel pnlInner;

    // Methods
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(EventMappingForm));
        this.pnlBorder = new Panel();
        this.dbtnCANCEL = new Button();
        this.btnOK = new Button();
        this.pnlInner = new Panel();
        this.pnlBorder.SuspendLayout();
        base.SuspendLayout();
        this.pnlBorder.Controls.Add(this.dbtnCANCEL);
        this.pnlBorder.Controls.Add(this.btnOK);
        componentResourceManager.ApplyResources(this.pnlBorder, "pnlBorder");
        this.pnlBorder.Name = "pnlBorder";
        this.dbtnCANCEL.DialogResult = DialogResult.Cancel;
        componentResourceManager.ApplyResources(this.dbtnCANCEL, "dbtnCANCEL");
        this.dbtnCANCEL.Name = "dbtnCANCEL";
        this.dbtnCANCEL.UseVisualStyleBackColor = true;
        this.btnOK.DialogResult = DialogResult.OK;
        componentResourceManager.ApplyResources(this.btnOK, "btnOK");
        this.btnOK.Name = "btnOK";
        this.btnOK.UseVisualStyleBackColor = true;
        this.btnOK.Click += new EventHandler(this.btnOK_Click);
        componentResourceManager.ApplyResources(this.pnlInner, "pnlInner");
        this.pnlInner.Name = "pnlInner";
        base.AcceptButton = this.btnOK;
        componentResourceManager.ApplyResources(this, "$this");
        base.AutoScaleMode = AutoScaleMode.Font;
        base.CancelButton = this.dbtnCANCEL;
        base.Controls.Add(this.pnlInner);
        base.Controls.Add(this.pnlBorder);
        base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        base.Name = "DevPanelEditor";
        base.FormClosing += new FormClosingEventHandler(this.EventMappingForm_FormClosing);
        this.pnlBorder.ResumeLayout(false);
        base.ResumeLayout(false);
    }
}

internal sealed partial class DeviceSelectionDialog
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSelectionDialog));
        this.panBottom = new System.Windows.Forms.Panel();
        this.btnOk = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnLoad = new System.Windows.Forms.Button();
        this.btnSave = new System.Windows.Forms.Button();
        this.panCenter = new System.Windows.Forms.Panel();
        this.panFrame = new System.Windows.Forms.Panel();
        this.tabDevices = new System.Windows.Forms.TabControl();
        this.panTop = new System.Windows.Forms.Panel();
        this.btnDefault = new System.Windows.Forms.Button();
        this.btnSelectAll = new System.Windows.Forms.Button();
        this.btnSelectNone = new System.Windows.Forms.Button();
        this.panBottom.SuspendLayout();
        this.panCenter.SuspendLayout();
        this.panFrame.SuspendLayout();
        this.panTop.SuspendLayout();
        this.SuspendLayout();
        // 
        // panBottom
        // 
        this.panBottom.Controls.Add(this.btnOk);
        this.panBottom.Controls.Add(this.btnCancel);
        resources.ApplyResources(this.panBottom, "panBottom");
        this.panBottom.Name = "panBottom";
        // 
        // btnOk
        // 
        this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.btnOk, "btnOk");
        this.btnOk.Name = "btnOk";
        this.btnOk.UseVisualStyleBackColor = true;
        this.btnOk.Click += new System.EventHandler(this.OnOkClick);
        // 
        // btnCancel
        // 
        resources.ApplyResources(this.btnCancel, "btnCancel");
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        // 
        // btnLoad
        // 
        resources.ApplyResources(this.btnLoad, "btnLoad");
        this.btnLoad.Name = "btnLoad";
        this.btnLoad.UseVisualStyleBackColor = true;
        this.btnLoad.Click += new System.EventHandler(this.OnLoadClick);
        // 
        // btnSave
        // 
        resources.ApplyResources(this.btnSave, "btnSave");
        this.btnSave.Name = "btnSave";
        this.btnSave.UseVisualStyleBackColor = true;
        this.btnSave.Click += new System.EventHandler(this.OnSaveClick);
        // 
        // panCenter
        // 
        this.panCenter.Controls.Add(this.panFrame);
        this.panCenter.Controls.Add(this.panTop);
        resources.ApplyResources(this.panCenter, "panCenter");
        this.panCenter.Name = "panCenter";
        // 
        // panFrame
        // 
        this.panFrame.Controls.Add(this.tabDevices);
        resources.ApplyResources(this.panFrame, "panFrame");
        this.panFrame.Name = "panFrame";
        // 
        // tabDevices
        // 
        resources.ApplyResources(this.tabDevices, ResourceDecoder.GetString(1698607644));
        this.tabDevices.Name = ResourceDecoder.GetString(1698607644);
        this.tabDevices.SelectedIndex = 0;
        // 
        // panTop
        // 
        this.panTop.Controls.Add(this.btnLoad);
        this.panTop.Controls.Add(this.btnDefault);
        this.panTop.Controls.Add(this.btnSelectAll);
        this.panTop.Controls.Add(this.btnSave);
        this.panTop.Controls.Add(this.btnSelectNone);
        resources.ApplyResources(this.panTop, "panTop");
        this.panTop.Name = "panTop";
        // 
        // btnDefault
        // 
        resources.ApplyResources(this.btnDefault, ResourceDecoder.GetString(1698607741));
        this.btnDefault.Name = ResourceDecoder.GetString(1698607741);
        this.btnDefault.UseVisualStyleBackColor = true;
        this.btnDefault.Click += new System.EventHandler(this.OnDefaultClick);
        // 
        // btnSelectAll
        // 
        resources.ApplyResources(this.btnSelectAll, ResourceDecoder.GetString(1698607692));
        this.btnSelectAll.Name = ResourceDecoder.GetString(1698607692);
        this.btnSelectAll.UseVisualStyleBackColor = true;
        this.btnSelectAll.Click += new System.EventHandler(this.OnSelectAllClick);
        // 
        // btnSelectNone
        // 
        resources.ApplyResources(this.btnSelectNone, ResourceDecoder.GetString(1698607699));
        this.btnSelectNone.Name = ResourceDecoder.GetString(1698607699);
        this.btnSelectNone.UseVisualStyleBackColor = true;
        this.btnSelectNone.Click += new System.EventHandler(this.OnSelectNoneClick);
        // 
        // frmCommandInfo
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.panCenter);
        this.Controls.Add(this.panBottom);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "frmCommandInfo";
        this.panBottom.ResumeLayout(false);
        this.panCenter.ResumeLayout(false);
        this.panFrame.ResumeLayout(false);
        this.panTop.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Panel panBottom;
    private System.Windows.Forms.Panel panCenter;
    private System.Windows.Forms.Panel panFrame;
    private System.Windows.Forms.Panel panTop;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.TabControl tabDevices;
    private System.Windows.Forms.Button btnDefault;
    private System.Windows.Forms.Button btnSelectAll;
    private System.Windows.Forms.Button btnSelectNone;
    private System.Windows.Forms.Button btnLoad;
    private System.Windows.Forms.Button btnSave;
}

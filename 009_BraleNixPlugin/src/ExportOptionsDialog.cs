/*
 * Dialog for choosing what an import or export includes; SerializeSettings packs the choices into
 * a byte array. The constructor builds the controls, then adjusts the log option for the scope,
 * then sets the OK button. That order matters because each step reads the state the previous one
 * left.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZalvaRel;
using BraleNixPlugin;

internal sealed partial class ExportOptionsDialog : Form
{
    private readonly ExportScope m_initOpt;

    private IContainer components;
    private ToolTip toolTip;
    private Label lblTitle;
    private RadioButton rbCfg;
    private RadioButton rbFile;
    private Label lblSeparator;
    private Label lblContent;
    private CheckBox cbCfg;
    private CheckBox cbLog;
    private Button btnOk;
    private Button btnCancel;

    internal ExportOptionsDialog(ExportScope _val)
    {
        m_initOpt = _val;

        InitializeComponent();
        new ToolTipBinder(this, toolTip);
        InitializeOptions();
        InitializeLogic();
    }

    private Boolean Cfg()
    {
        return cbCfg.Checked;
    }

    private Boolean Log()
    {
        // The log option counts only in the ImportCfg scope; in any other scope this returns false
        // even if the box is checked.
        if (m_initOpt != ExportScope.ImportCfg)
            return false;
        return cbLog.Checked;
    }

    private Boolean Db()
    {
        return rbCfg.Checked;
    }

    internal Byte[] SerializeSettings()
    {
        // Index order is the serialized layout: 0 configuration, 1 log, 2 whether rbCfg is chosen
        // over rbFile, 3 always false.
        var opts = new Boolean[4];
        opts[0] = Cfg();
        opts[1] = Log();
        opts[2] = Db();
        opts[3] = false;
        return Utilities.ObjectToByteArray(opts);
    }

    private void InitializeOptions()
    {
        switch (m_initOpt)
        {
            case ExportScope.ExportCfg:
                cbLog.Checked = false;
                cbLog.Enabled = false;
                break;
            case ExportScope.ImportCfg:
                cbLog.Checked = true;
                cbLog.Enabled = true;
                break;
        }
    }

    private void InitializeLogic()
    {
        // Runs again on every checkbox change via InputChanged, so OK stays disabled whenever both
        // boxes are clear.
        btnOk.Enabled = cbCfg.Checked || cbLog.Checked;
    }

    private void InputChanged(Object sender, EventArgs e)
    {
        InitializeLogic();
    }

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
        this.components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportOptionsDialog));
        this.toolTip = new ToolTip(this.components);
        this.rbCfg = new RadioButton();
        this.rbFile = new RadioButton();
        this.cbCfg = new CheckBox();
        this.cbLog = new CheckBox();
        this.lblTitle = new Label();
        this.lblSeparator = new Label();
        this.lblContent = new Label();
        this.btnOk = new Button();
        this.btnCancel = new Button();
        this.SuspendLayout();
        // 
        // rbCfg
        // 
        resources.ApplyResources(this.rbCfg, "rbCfg");
        this.rbCfg.Checked = true;
        this.rbCfg.Name = "rbCfg";
        this.rbCfg.TabStop = true;
        this.toolTip.SetToolTip(this.rbCfg, resources.GetString("rbCfg.ToolTip"));
        this.rbCfg.UseVisualStyleBackColor = true;
        // 
        // rbFile
        // 
        resources.ApplyResources(this.rbFile, "rbFile");
        this.rbFile.Name = "rbFile";
        this.toolTip.SetToolTip(this.rbFile, resources.GetString("rbFile.ToolTip"));
        this.rbFile.UseVisualStyleBackColor = true;
        // 
        // cbCfg
        // 
        resources.ApplyResources(this.cbCfg, "cbCfg");
        this.cbCfg.Checked = true;
        this.cbCfg.CheckState = CheckState.Checked;
        this.cbCfg.Name = "cbCfg";
        this.toolTip.SetToolTip(this.cbCfg, resources.GetString("cbCfg.ToolTip"));
        this.cbCfg.UseVisualStyleBackColor = true;
        this.cbCfg.CheckedChanged += new EventHandler(this.InputChanged);
        // 
        // cbLog
        // 
        resources.ApplyResources(this.cbLog, "cbLog");
        this.cbLog.Checked = true;
        this.cbLog.CheckState = CheckState.Checked;
        this.cbLog.Name = "cbLog";
        this.toolTip.SetToolTip(this.cbLog, resources.GetString("cbLog.ToolTip"));
        this.cbLog.UseVisualStyleBackColor = true;
        this.cbLog.CheckedChanged += new EventHandler(this.InputChanged);
        // 
        // lblTitle
        // 
        resources.ApplyResources(this.lblTitle, "lblTitle");
        this.lblTitle.Name = "lblTitle";
        // 
        // lblSeparator
        // 
        resources.ApplyResources(this.lblSeparator, "lblSeparator");
        this.lblSeparator.BorderStyle = BorderStyle.Fixed3D;
        this.lblSeparator.Name = "lblSeparator";
        // 
        // lblContent
        // 
        resources.ApplyResources(this.lblContent, "lblContent");
        this.lblContent.Name = "lblContent";
        // 
        // btnOk
        // 
        resources.ApplyResources(this.btnOk, "btnOk");
        this.btnOk.DialogResult = DialogResult.OK;
        this.btnOk.Name = "btnOk";
        this.btnOk.UseVisualStyleBackColor = true;
        // 
        // btnCancel
        // 
        resources.ApplyResources(this.btnCancel, "btnCancel");
        this.btnCancel.DialogResult = DialogResult.Cancel;
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        // 
        // ExportOptionsDialog
        // 
        this.AcceptButton = this.btnOk;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnOk);
        this.Controls.Add(this.cbLog);
        this.Controls.Add(this.cbCfg);
        this.Controls.Add(this.lblContent);
        this.Controls.Add(this.lblSeparator);
        this.Controls.Add(this.rbFile);
        this.Controls.Add(this.rbCfg);
        this.Controls.Add(this.lblTitle);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ExportOptionsDialog";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

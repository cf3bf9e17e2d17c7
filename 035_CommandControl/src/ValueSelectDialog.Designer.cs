using System.ComponentModel;
using System.Windows.Forms;

internal sealed partial class ValueSelectDialog
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label labelDuration;
    private System.Windows.Forms.NumericUpDown numDuration;
    private System.Windows.Forms.Label labelLift;
    private System.Windows.Forms.ComboBox cbLifts;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.TextBox textBox1;
    private System.Windows.Forms.Button buttonGetCurrentDevice;
    private System.Windows.Forms.Timer _timer1;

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
        components = new System.ComponentModel.Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ValueSelectDialog));
        labelDuration = new System.Windows.Forms.Label();
        numDuration = new System.Windows.Forms.NumericUpDown();
        labelLift = new System.Windows.Forms.Label();
        cbLifts = new System.Windows.Forms.ComboBox();
        buttonOk = new System.Windows.Forms.Button();
        textBox1 = new System.Windows.Forms.TextBox();
        buttonGetCurrentDevice = new System.Windows.Forms.Button();
        _timer1 = new System.Windows.Forms.Timer(components);
        ((System.ComponentModel.ISupportInitialize) (numDuration)).BeginInit();

        SuspendLayout();

        // 
        // labelDuration
        // 
        resources.ApplyResources(labelDuration, "labelDuration");
        labelDuration.Name = "labelDuration";

        // 
        // numDuration
        // 
        resources.ApplyResources(numDuration, "numDuration");
        numDuration.Maximum = new decimal(new[] { 65534, 0, 0, 0 });
        numDuration.Minimum = new decimal(new[] { 1, 0, 0, 0 });
        numDuration.Name = "numDuration";
        numDuration.Value = new decimal(new[] { 1, 0, 0, 0 });
        numDuration.ValueChanged += new System.EventHandler(_NumDuration_ValueChanged);

        // 
        // labelLift
        // 
        resources.ApplyResources(labelLift, "labelLift");
        labelLift.Name = "labelLift";

        // 
        // cbLifts
        // 
        resources.ApplyResources(cbLifts, "cbLifts");
        cbLifts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        cbLifts.FormattingEnabled = true;
        cbLifts.Name = "cbLifts";
        cbLifts.SelectionChangeCommitted += new System.EventHandler(_CbLifts_SelectionChangeCommitted);

        // 
        // buttonOk
        // 
        resources.ApplyResources(buttonOk, "buttonOk");
        buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        buttonOk.Name = "buttonOk";
        buttonOk.UseVisualStyleBackColor = true;

        // 
        // textBox1
        // 
        resources.ApplyResources(textBox1, "textBox1");
        textBox1.Name = "textBox1";
        textBox1.ReadOnly = true;

        // 
        // buttonGetCurrentDevice
        // 
        resources.ApplyResources(buttonGetCurrentDevice, "buttonGetCurrentDevice");
        buttonGetCurrentDevice.Image = (System.Drawing.Image) LocalizedStrings.GetResourceImage080();
        buttonGetCurrentDevice.Name = "buttonGetCurrentDevice";
        buttonGetCurrentDevice.UseVisualStyleBackColor = true;
        buttonGetCurrentDevice.Click += new System.EventHandler(_BtnGetCurrentDevice_Click);

        // 
        // _timer1
        // 
        _timer1.Enabled = true;
        _timer1.Tick += new System.EventHandler(_Timer1_Tick);

        // 
        // frmConfigurationForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(buttonGetCurrentDevice);
        Controls.Add(textBox1);
        Controls.Add(buttonOk);
        Controls.Add(cbLifts);
        Controls.Add(labelLift);
        Controls.Add(numDuration);
        Controls.Add(labelDuration);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        Name = "DCVEVConfigurationForm";
        ((System.ComponentModel.ISupportInitialize) (numDuration)).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}

using System.ComponentModel;
using System.Windows.Forms;

internal sealed partial class CdcDevicePanel
{
    private System.ComponentModel.IContainer components;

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
        ComponentResourceManager resources = new ComponentResourceManager(typeof(CdcDevicePanel));
        SuspendLayout();
        AutoScaleMode = AutoScaleMode.None;
        resources.ApplyResources(this, "$this");
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "DCVEVCommandControlConfig";
        ShowIcon = false;
        ShowInTaskbar = false;
        FormClosed += CDCCommandControlConfig_FormClosing;
        Load += CDCCommandControlConfig_Load;
        ResumeLayout(false);
    }
}

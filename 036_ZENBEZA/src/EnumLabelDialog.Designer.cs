using System.Windows.Forms;

internal sealed partial class EnumLabelDialog
{

    /// <summary>
    ///  Clean up any resources being used.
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
    #region Component Designer generated code

    /// <summary>
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.MainTabs.SuspendLayout();
        this.PropertiesTab.SuspendLayout();
        this.SuspendLayout();
        //
        // OkButton
        //
        this.OkButton.DialogResult = DialogResult.OK;
        //
        // EnumLabelDialog
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(584, 461);
        this.Name = ((string)(ZENBEZA.ConfigurationControl.SelectProcessStepExDef.Cols.DialogSelectPass));
        this.Text = ((string)(ZENBEZA.ConfigurationControl.SelectProcessStepExDef.Cols.DialogSelectPass));
        this.MainTabs.ResumeLayout(false);
        this.PropertiesTab.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    #endregion
}

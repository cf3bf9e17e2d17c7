using System.ComponentModel;

#pragma warning disable IDE1006 // Naming Styles

namespace EvteTix.Log
{
internal sealed partial class DataChoice
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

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
        _dateTimePicker = new System.Windows.Forms.DateTimePicker();
        _lblThruDate = new System.Windows.Forms.Label();
        _btnOK = new System.Windows.Forms.Button();
        _btnCancel = new System.Windows.Forms.Button();
        SuspendLayout();
        // 
        // _dateTimePicker
        // 
        _dateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
        _dateTimePicker.Location = new System.Drawing.Point(110, 12);
        _dateTimePicker.Size = new System.Drawing.Size(120, 20);
        _dateTimePicker.Name = "_dateTimePicker";
        // 
        // _lblThruDate
        // 
        _lblThruDate.Location = new System.Drawing.Point(12, 15);
        _lblThruDate.Size = new System.Drawing.Size(92, 13);
        _lblThruDate.Text = EvteTix.Config.CultureResources.GetString("ThruDate");
        _lblThruDate.Name = "_lblThruDate";
        // 
        // _btnOK
        // 
        _btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        _btnOK.Location = new System.Drawing.Point(74, 46);
        _btnOK.Size = new System.Drawing.Size(75, 23);
        _btnOK.Text = "OK";
        _btnOK.Name = "_btnOK";
        _btnOK.UseVisualStyleBackColor = true;
        _btnOK.Click += new System.EventHandler(_btnOK_Click);
        // 
        // _btnCancel
        // 
        _btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        _btnCancel.Location = new System.Drawing.Point(155, 46);
        _btnCancel.Size = new System.Drawing.Size(75, 23);
        _btnCancel.Text = EvteTix.Config.CultureResources.GetString("Cancel");
        _btnCancel.Name = "_btnCancel";
        _btnCancel.UseVisualStyleBackColor = true;
        // 
        // DataChoice
        // 
        AcceptButton = _btnOK;
        ClientSize = new System.Drawing.Size(242, 81);
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = _btnCancel;
        Controls.Add(_btnCancel);
        Controls.Add(_btnOK);
        Controls.Add(_lblThruDate);
        Controls.Add(_dateTimePicker);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        Name = "DateOnlyDialog";
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private System.Windows.Forms.DateTimePicker _dateTimePicker;
    private System.Windows.Forms.Label _lblThruDate;
    private System.Windows.Forms.Button _btnOK;
    private System.Windows.Forms.Button _btnCancel;
}
}

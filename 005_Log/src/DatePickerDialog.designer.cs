using System.ComponentModel;

#pragma warning disable IDE1006 // Naming Styles

internal sealed partial class DatePickerDialog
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
        ComponentResourceManager resources = new ComponentResourceManager(typeof(DatePickerDialog));
        _dateTimePicker = new System.Windows.Forms.DateTimePicker();
        _lblThruDate = new System.Windows.Forms.Label();
        _btnOK = new System.Windows.Forms.Button();
        _btnCancel = new System.Windows.Forms.Button();
        SuspendLayout();
        // 
        // _dateTimePicker
        // 
        _dateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
        resources.ApplyResources(_dateTimePicker, "_dateTimePicker");
        _dateTimePicker.Name = "_dateTimePicker";
        // 
        // _lblThruDate
        // 
        resources.ApplyResources(_lblThruDate, "_lblThruDate");
        _lblThruDate.Name = "_lblThruDate";
        // 
        // _btnOK
        // 
        _btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(_btnOK, "_btnOK");
        _btnOK.Name = "_btnOK";
        _btnOK.UseVisualStyleBackColor = true;
        _btnOK.Click += new System.EventHandler(_btnOK_Click);
        // 
        // _btnCancel
        // 
        _btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(_btnCancel, "_btnCancel");
        _btnCancel.Name = "_btnCancel";
        _btnCancel.UseVisualStyleBackColor = true;
        // 
        // DatePickerDialog
        // 
        AcceptButton = _btnOK;
        resources.ApplyResources(this, "$this");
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

#pragma warning disable 1591
#pragma warning disable IDE0005

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SYTELOR.Config;
using ZalvaRel.Configuration;

internal sealed partial class DeviceSlotForm
{
    #region Auto-Generated Code

    /// <summary>
    /// Used to dispose of objects and detach event handlers.
    /// </summary>
    /// <param name="disposing">Dispose of managed resources if true.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && mcontainerComponents != null)
        {
            mcontainerComponents.Dispose();
        }

        // Don't forget to call the base class's Dispose method
        base.Dispose(disposing);
    }

    #endregion
    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support
    /// </summary>
    void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSlotForm));
        this.LblDataCollector = new System.Windows.Forms.Label();
        this.CmbDataCollectorList = new System.Windows.Forms.ComboBox();
        this.Cb_isEnabled = new System.Windows.Forms.CheckBox();
        this.Cb_canStart = new System.Windows.Forms.CheckBox();
        this.Cb_canStop = new System.Windows.Forms.CheckBox();
        this.Cb_canEdit = new System.Windows.Forms.CheckBox();
        this.BtnClear = new System.Windows.Forms.Button();
        this.BtnSave = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // LblDataCollector
        // 
        resources.ApplyResources(this.LblDataCollector, "LblDataCollector");
        this.LblDataCollector.Name = "LblDataCollector";
        // 
        // CmbDataCollectorList
        // 
        resources.ApplyResources(this.CmbDataCollectorList, "CmbDataCollectorList");
        this.CmbDataCollectorList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.CmbDataCollectorList.FormattingEnabled = true;
        this.CmbDataCollectorList.Name = "CmbDataCollectorList";
        // 
        // Cb_isEnabled
        // 
        resources.ApplyResources(this.Cb_isEnabled, "Cb_isEnabled");
        this.Cb_isEnabled.Name = "Cb_isEnabled";
        this.Cb_isEnabled.UseVisualStyleBackColor = true;
        // 
        // Cb_canStart
        // 
        resources.ApplyResources(this.Cb_canStart, "Cb_canStart");
        this.Cb_canStart.Name = "Cb_canStart";
        this.Cb_canStart.UseVisualStyleBackColor = true;
        // 
        // Cb_canStop
        // 
        resources.ApplyResources(this.Cb_canStop, "Cb_canStop");
        this.Cb_canStop.Name = "Cb_canStop";
        this.Cb_canStop.UseVisualStyleBackColor = true;
        // 
        // Cb_canEdit
        // 
        resources.ApplyResources(this.Cb_canEdit, "Cb_canEdit");
        this.Cb_canEdit.Name = "Cb_canEdit";
        this.Cb_canEdit.UseVisualStyleBackColor = true;
        // 
        // BtnClear
        // 
        resources.ApplyResources(this.BtnClear, "BtnClear");
        this.BtnClear.Name = "BtnClear";
        this.BtnClear.UseVisualStyleBackColor = true;
        this.BtnClear.Click += new System.EventHandler(this.btnClear_Click);
        // 
        // BtnSave
        // 
        resources.ApplyResources(this.BtnSave, "BtnSave");
        this.BtnSave.Name = "BtnSave";
        this.BtnSave.UseVisualStyleBackColor = true;
        this.BtnSave.Click += new System.EventHandler(this.btnSaveData_Click);
        // 
        // DeviceSlotForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.BtnSave);
        this.Controls.Add(this.BtnClear);
        this.Controls.Add(this.Cb_canEdit);
        this.Controls.Add(this.Cb_canStop);
        this.Controls.Add(this.Cb_canStart);
        this.Controls.Add(this.Cb_isEnabled);
        this.Controls.Add(this.CmbDataCollectorList);
        this.Controls.Add(this.LblDataCollector);
        this.Name = "DCStatusEditor";
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    private System.ComponentModel.IContainer mcontainerComponents = null;
    private System.Windows.Forms.Label LblDataCollector;
    private System.Windows.Forms.ComboBox CmbDataCollectorList;
    private System.Windows.Forms.CheckBox Cb_isEnabled;
    private System.Windows.Forms.CheckBox Cb_canStart;
    private System.Windows.Forms.CheckBox Cb_canStop;
    private System.Windows.Forms.CheckBox Cb_canEdit;
    private System.Windows.Forms.Button BtnClear;
    private System.Windows.Forms.Button BtnSave;
}

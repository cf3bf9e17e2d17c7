// Joined from the EvteTix panel manager (015 UpgradeSelectionForm.Designer.cs) into the IXRIREL family.
partial class UpgradeSelectionForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpgradeSelectionForm));
        this.PanelUpgradeSingle = new System.Windows.Forms.Button();
        this.PanelUpgradeCancel = new System.Windows.Forms.Button();
        this.PanelModelList = new System.Windows.Forms.ComboBox();
        this.PanelFirmwareList = new System.Windows.Forms.ComboBox();
        this.panelGroup = new System.Windows.Forms.GroupBox();
        this.label1 = new System.Windows.Forms.Label();
        this.PanelTypeMultiCombo = new System.Windows.Forms.ComboBox();
        this.PanelFirmwareLbl = new System.Windows.Forms.Label();
        this.PanelModelLbl = new System.Windows.Forms.Label();
        this.upgMultiCheck = new System.Windows.Forms.CheckBox();
        this.multiLbl = new System.Windows.Forms.Label();
        this.fromProtocolLbl = new System.Windows.Forms.Label();
        this.toFirmwareLbl = new System.Windows.Forms.Label();
        this.fromFirmwareLbl = new System.Windows.Forms.Label();
        this.panelUpgradeGroup = new System.Windows.Forms.GroupBox();
        this.panelGroup.SuspendLayout();
        this.SuspendLayout();
        // 
        // PanelUpgradeSingle
        // 
        this.PanelUpgradeSingle.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.PanelUpgradeSingle, "PanelUpgradeSingle");
        this.PanelUpgradeSingle.Name = "PanelUpgradeSingle";
        this.PanelUpgradeSingle.UseVisualStyleBackColor = true;
        // 
        // PanelUpgradeCancel
        // 
        this.PanelUpgradeCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.PanelUpgradeCancel, "PanelUpgradeCancel");
        this.PanelUpgradeCancel.Name = "PanelUpgradeCancel";
        this.PanelUpgradeCancel.UseVisualStyleBackColor = true;
        // 
        // PanelModelList
        // 
        this.PanelModelList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.PanelModelList.FormattingEnabled = true;
        resources.ApplyResources(this.PanelModelList, "PanelModelList");
        this.PanelModelList.Name = "PanelModelList";
        this.PanelModelList.SelectedIndexChanged += new System.EventHandler(this.ModelList_SelectedIndexChanged);
        // 
        // PanelFirmwareList
        // 
        this.PanelFirmwareList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.PanelFirmwareList.FormattingEnabled = true;
        resources.ApplyResources(this.PanelFirmwareList, "PanelFirmwareList");
        this.PanelFirmwareList.Name = "PanelFirmwareList";
        // 
        // panelGroup
        // 
        this.panelGroup.Controls.Add(this.label1);
        this.panelGroup.Controls.Add(this.PanelTypeMultiCombo);
        this.panelGroup.Controls.Add(this.PanelFirmwareLbl);
        this.panelGroup.Controls.Add(this.PanelModelLbl);
        this.panelGroup.Controls.Add(this.PanelFirmwareList);
        this.panelGroup.Controls.Add(this.PanelModelList);
        resources.ApplyResources(this.panelGroup, "panelGroup");
        this.panelGroup.Name = "panelGroup";
        this.panelGroup.TabStop = false;
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // PanelTypeMultiCombo
        // 
        this.PanelTypeMultiCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.PanelTypeMultiCombo.FormattingEnabled = true;
        resources.ApplyResources(this.PanelTypeMultiCombo, "PanelTypeMultiCombo");
        this.PanelTypeMultiCombo.Name = "PanelTypeMultiCombo";
        // 
        // PanelFirmwareLbl
        // 
        resources.ApplyResources(this.PanelFirmwareLbl, "PanelFirmwareLbl");
        this.PanelFirmwareLbl.Name = "PanelFirmwareLbl";
        // 
        // PanelModelLbl
        // 
        resources.ApplyResources(this.PanelModelLbl, "PanelModelLbl");
        this.PanelModelLbl.Name = "PanelModelLbl";
        // 
        // upgMultiCheck
        // 
        resources.ApplyResources(this.upgMultiCheck, "upgMultiCheck");
        this.upgMultiCheck.Name = "upgMultiCheck";
        this.upgMultiCheck.UseVisualStyleBackColor = true;
        this.upgMultiCheck.CheckedChanged += new System.EventHandler(this.UpgMultiCheck_CheckedChanged);
        // 
        // multiLbl
        // 
        resources.ApplyResources(this.multiLbl, "multiLbl");
        this.multiLbl.Name = "multiLbl";
        // 
        // fromProtocolLbl
        // 
        resources.ApplyResources(this.fromProtocolLbl, "fromProtocolLbl");
        this.fromProtocolLbl.Name = "fromProtocolLbl";
        // 
        // toFirmwareLbl
        // 
        resources.ApplyResources(this.toFirmwareLbl, "toFirmwareLbl");
        this.toFirmwareLbl.Name = "toFirmwareLbl";
        // 
        // fromFirmwareLbl
        // 
        resources.ApplyResources(this.fromFirmwareLbl, "fromFirmwareLbl");
        this.fromFirmwareLbl.Name = "fromFirmwareLbl";
        // 
        // panelUpgradeGroup
        // 
        resources.ApplyResources(this.panelUpgradeGroup, "panelUpgradeGroup");
        this.panelUpgradeGroup.Name = "panelUpgradeGroup";
        this.panelUpgradeGroup.TabStop = false;
        // 
        // UpgradeSelectionForm
        // 
        this.AcceptButton = this.PanelUpgradeSingle;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.PanelUpgradeCancel;
        this.Controls.Add(this.fromFirmwareLbl);
        this.Controls.Add(this.toFirmwareLbl);
        this.Controls.Add(this.multiLbl);
        this.Controls.Add(this.fromProtocolLbl);
        this.Controls.Add(this.upgMultiCheck);
        this.Controls.Add(this.panelGroup);
        this.Controls.Add(this.PanelUpgradeCancel);
        this.Controls.Add(this.PanelUpgradeSingle);
        this.Controls.Add(this.panelUpgradeGroup);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "PanelUpgradeForm";
        this.Shown += new System.EventHandler(this.FormShown);
        this.panelGroup.ResumeLayout(false);
        this.panelGroup.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Button PanelUpgradeSingle;
    private System.Windows.Forms.Button PanelUpgradeCancel;
    private System.Windows.Forms.ComboBox PanelModelList;
    private System.Windows.Forms.ComboBox PanelFirmwareList;
    private System.Windows.Forms.GroupBox panelGroup;
    private System.Windows.Forms.Label PanelFirmwareLbl;
    private System.Windows.Forms.Label PanelModelLbl;
    private System.Windows.Forms.CheckBox upgMultiCheck;
    private System.Windows.Forms.Label multiLbl;
    private System.Windows.Forms.Label fromProtocolLbl;
    private System.Windows.Forms.Label toFirmwareLbl;
    private System.Windows.Forms.Label fromFirmwareLbl;
    private System.Windows.Forms.GroupBox panelUpgradeGroup;
    private System.Windows.Forms.ComboBox PanelTypeMultiCombo;
    private System.Windows.Forms.Label label1;

}

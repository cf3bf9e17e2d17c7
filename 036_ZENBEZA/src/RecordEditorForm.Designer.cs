internal sealed partial class RecordEditorForm
{
    System.ComponentModel.IContainer components = null;

    #region Designer

    /// <summary>
    /// Set up all the controls.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecordEditorForm));
        this.lblType = new System.Windows.Forms.Label();
        this.modeComboBox = new System.Windows.Forms.ComboBox();
        this.itemComboBox = new System.Windows.Forms.ComboBox();
        this.lblInputTitle = new System.Windows.Forms.Label();
        this.lblOutputTitle = new System.Windows.Forms.Label();
        this.tbxChannelName = new System.Windows.Forms.TextBox();
        this.pnPath = new System.Windows.Forms.Panel();
        this.pnOpt = new System.Windows.Forms.Panel();
        this.saveButton = new System.Windows.Forms.Button();
        this.label4 = new System.Windows.Forms.Label();
        this.subtypeComboBox = new System.Windows.Forms.ComboBox();
        this.lblMode = new System.Windows.Forms.Label();
        this.detailComboBox = new System.Windows.Forms.ComboBox();
        this.lblDomain = new System.Windows.Forms.Label();
        this.tbxNotes = new System.Windows.Forms.TextBox();
        this.pnPath.SuspendLayout();
        this.pnOpt.SuspendLayout();
        this.SuspendLayout();
        resources.ApplyResources(this.lblType, StringTable.GetString2(908906611));
        this.lblType.Name = StringTable.GetString2(908906611);
        this.modeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.modeComboBox.FormattingEnabled = true;
        resources.ApplyResources(this.modeComboBox, StringTable.GetString2(908882080));
        this.modeComboBox.Name = StringTable.GetString2(908882080);
        this.modeComboBox.SelectedIndexChanged += new System.EventHandler(this.OnResourceSelectedIndexChanged);
        this.itemComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.itemComboBox.FormattingEnabled = true;
        resources.ApplyResources(this.itemComboBox, StringTable.GetString2(908882097));
        this.itemComboBox.Name = StringTable.GetString2(908882097);
        this.itemComboBox.SelectedIndexChanged += new System.EventHandler(this.OnInputSelectedIndexChanged);
        resources.ApplyResources(this.lblInputTitle, StringTable.GetString2(908906502));
        this.lblInputTitle.Name = StringTable.GetString2(908906502);
        resources.ApplyResources(this.lblOutputTitle, StringTable.GetString2(908906592));
        this.lblOutputTitle.Name = StringTable.GetString2(908906592);
        resources.ApplyResources(this.tbxChannelName, StringTable.GetString2(908881987));
        this.tbxChannelName.Name = StringTable.GetString2(908881987);
        this.tbxChannelName.TextChanged += new System.EventHandler(this.OnChannelNameTextChanged);
        this.pnPath.Controls.Add(this.lblType);
        this.pnPath.Controls.Add(this.tbxChannelName);
        this.pnPath.Controls.Add(this.modeComboBox);
        this.pnPath.Controls.Add(this.lblOutputTitle);
        this.pnPath.Controls.Add(this.itemComboBox);
        this.pnPath.Controls.Add(this.lblInputTitle);
        resources.ApplyResources(this.pnPath, StringTable.GetString2(908907571));
        this.pnPath.Name = StringTable.GetString2(908907571);
        this.pnOpt.Controls.Add(this.saveButton);
        this.pnOpt.Controls.Add(this.label4);
        this.pnOpt.Controls.Add(this.subtypeComboBox);
        this.pnOpt.Controls.Add(this.lblMode);
        this.pnOpt.Controls.Add(this.detailComboBox);
        this.pnOpt.Controls.Add(this.lblDomain);
        this.pnOpt.Controls.Add(this.tbxNotes);
        resources.ApplyResources(this.pnOpt, StringTable.GetString2(908882000));
        this.pnOpt.Name = StringTable.GetString2(908882000);
        resources.ApplyResources(this.saveButton, StringTable.GetString2(908882037));
        this.saveButton.Name = StringTable.GetString2(908882037);
        this.saveButton.UseVisualStyleBackColor = true;
        this.saveButton.Click += new System.EventHandler(this.OnSaveButtonClick);
        resources.ApplyResources(this.label4, StringTable.GetString2(908888478));
        this.label4.Name = StringTable.GetString2(908888478);
        this.subtypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.subtypeComboBox.FormattingEnabled = true;
        resources.ApplyResources(this.subtypeComboBox, StringTable.GetString2(908881924));
        this.subtypeComboBox.Name = StringTable.GetString2(908881924);
        resources.ApplyResources(this.lblMode, StringTable.GetString2(908906570));
        this.lblMode.Name = StringTable.GetString2(908906570);
        this.detailComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.detailComboBox.FormattingEnabled = true;
        resources.ApplyResources(this.detailComboBox, StringTable.GetString2(908881951));
        this.detailComboBox.Name = StringTable.GetString2(908881951);
        this.detailComboBox.SelectedIndexChanged += new System.EventHandler(this.OnDomainSelectedIndexChanged);
        resources.ApplyResources(this.lblDomain, StringTable.GetString2(908906589));
        this.lblDomain.Name = StringTable.GetString2(908906589);
        resources.ApplyResources(this.tbxNotes, StringTable.GetString2(908881963));
        this.tbxNotes.Name = StringTable.GetString2(908881963);
        resources.ApplyResources(this, StringTable.GetString2(908908028));
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.pnOpt);
        this.Controls.Add(this.pnPath);
        this.Name = StringTable.GetString2(908882375);
        this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPressPressed);
        this.pnPath.ResumeLayout(false);
        this.pnPath.PerformLayout();
        this.pnOpt.ResumeLayout(false);
        this.pnOpt.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Label lblType;
    protected System.Windows.Forms.ComboBox modeComboBox;
    protected System.Windows.Forms.ComboBox itemComboBox;
    private System.Windows.Forms.Label lblInputTitle;
    private System.Windows.Forms.Label lblOutputTitle;
    private System.Windows.Forms.TextBox tbxChannelName;
    private System.Windows.Forms.Panel pnPath;
    private System.Windows.Forms.Panel pnOpt;
    private System.Windows.Forms.Label lblDomain;
    private System.Windows.Forms.TextBox tbxNotes;
    private System.Windows.Forms.Label lblMode;
    private System.Windows.Forms.Label label4;
    protected System.Windows.Forms.ComboBox subtypeComboBox;
    protected System.Windows.Forms.Button saveButton;
    protected System.Windows.Forms.ComboBox detailComboBox;
}

partial class DefinitionEditorForm {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label labelName;
    private System.Windows.Forms.TextBox textBoxName;
    private System.Windows.Forms.Label labelLetter;
    private System.Windows.Forms.ComboBox comboBoxLetter;
    private System.Windows.Forms.Label labelLun;
    private System.Windows.Forms.NumericUpDown numericUpDownLun;
    private System.Windows.Forms.TableLayoutPanel tablePaths;
    private System.Windows.Forms.Label labelPathType;
    private System.Windows.Forms.Label labelTarget;
    private System.Windows.Forms.Label labelTargetId;
    private System.Windows.Forms.ComboBox comboBoxPathType1;
    private System.Windows.Forms.ComboBox comboBoxPathType2;
    private System.Windows.Forms.ComboBox comboBoxPathType3;
    private System.Windows.Forms.ComboBox comboBoxPathType4;
    private System.Windows.Forms.ComboBox comboBoxTarget1;
    private System.Windows.Forms.ComboBox comboBoxTarget2;
    private System.Windows.Forms.ComboBox comboBoxTarget3;
    private System.Windows.Forms.ComboBox comboBoxTarget4;
    private System.Windows.Forms.NumericUpDown numericUpDownTargetId1;
    private System.Windows.Forms.NumericUpDown numericUpDownTargetId2;
    private System.Windows.Forms.NumericUpDown numericUpDownTargetId3;
    private System.Windows.Forms.NumericUpDown numericUpDownTargetId4;
    private System.Windows.Forms.CheckBox checkBoxPath1;
    private System.Windows.Forms.CheckBox checkBoxPath2;
    private System.Windows.Forms.CheckBox checkBoxPath3;
    private System.Windows.Forms.CheckBox checkBoxPath4;
    private System.Windows.Forms.Label labelPathId;
    private System.Windows.Forms.ComboBox comboBoxPathId1;
    private System.Windows.Forms.ComboBox comboBoxPathId2;
    private System.Windows.Forms.ComboBox comboBoxPathId3;
    private System.Windows.Forms.Label labelIgnore;
    private System.Windows.Forms.ComboBox comboBoxStid;
    private System.Windows.Forms.ComboBox comboBoxIuid;
    private System.Windows.Forms.NumericUpDown numericUpDownIuidLun;
    private System.Windows.Forms.CheckBox checkBoxEnableIns;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonDelete;
    private System.Windows.Forms.Button buttonCancel;
    #pragma warning disable IDE0060
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #pragma warning restore IDE0060

    void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefinitionEditorForm));
		this.labelName = new System.Windows.Forms.Label();
        this.textBoxName = new System.Windows.Forms.TextBox();
        this.labelLetter = new System.Windows.Forms.Label();
        this.comboBoxLetter = new System.Windows.Forms.ComboBox();
        this.labelLun = new System.Windows.Forms.Label();
        this.numericUpDownLun = new System.Windows.Forms.NumericUpDown();
        this.tablePaths = new System.Windows.Forms.TableLayoutPanel();
        this.labelPathType = new System.Windows.Forms.Label();
        this.labelTarget = new System.Windows.Forms.Label();
        this.labelTargetId = new System.Windows.Forms.Label();
        this.comboBoxPathType1 = new System.Windows.Forms.ComboBox();
        this.comboBoxPathType2 = new System.Windows.Forms.ComboBox();
        this.comboBoxPathType3 = new System.Windows.Forms.ComboBox();
        this.comboBoxPathType4 = new System.Windows.Forms.ComboBox();
        this.comboBoxTarget1 = new System.Windows.Forms.ComboBox();
        this.comboBoxTarget2 = new System.Windows.Forms.ComboBox();
        this.comboBoxTarget3 = new System.Windows.Forms.ComboBox();
        this.comboBoxTarget4 = new System.Windows.Forms.ComboBox();
        this.numericUpDownTargetId1 = new System.Windows.Forms.NumericUpDown();
        this.numericUpDownTargetId2 = new System.Windows.Forms.NumericUpDown();
        this.numericUpDownTargetId3 = new System.Windows.Forms.NumericUpDown();
        this.numericUpDownTargetId4 = new System.Windows.Forms.NumericUpDown();
        this.checkBoxPath1 = new System.Windows.Forms.CheckBox();
        this.checkBoxPath2 = new System.Windows.Forms.CheckBox();
        this.checkBoxPath3 = new System.Windows.Forms.CheckBox();
        this.checkBoxPath4 = new System.Windows.Forms.CheckBox();
        this.labelPathId = new System.Windows.Forms.Label();
        this.comboBoxPathId1 = new System.Windows.Forms.ComboBox();
        this.comboBoxPathId2 = new System.Windows.Forms.ComboBox();
        this.comboBoxPathId3 = new System.Windows.Forms.ComboBox();
        this.labelIgnore = new System.Windows.Forms.Label();
        this.comboBoxStid = new System.Windows.Forms.ComboBox();
        this.comboBoxIuid = new System.Windows.Forms.ComboBox();
        this.numericUpDownIuidLun = new System.Windows.Forms.NumericUpDown();
        this.checkBoxEnableIns = new System.Windows.Forms.CheckBox();
        this.buttonOK = new System.Windows.Forms.Button();
        this.buttonDelete = new System.Windows.Forms.Button();
        this.buttonCancel = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLun)).BeginInit();
        this.tablePaths.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetId1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetId2)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetId3)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetId4)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownIuidLun)).BeginInit();
        this.SuspendLayout();
        // 
        // labelName
        // 
        resources.ApplyResources(this.labelName, "label1");
        this.labelName.Name = "label1";
        // 
        // textBoxName
        // 
        resources.ApplyResources(this.textBoxName, "textBoxName");
        this.textBoxName.Name = "textBoxName";
        this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
        // 
        // labelLetter
        // 
        resources.ApplyResources(this.labelLetter, "label2");
        this.labelLetter.Name = "label2";
        // 
        // comboBoxLetter
        // 
        resources.ApplyResources(this.comboBoxLetter, "comboBoxLetter");
        this.comboBoxLetter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxLetter.FormattingEnabled = true;
        this.comboBoxLetter.Name = "comboBoxLetter";
        this.comboBoxLetter.SelectionChangeCommitted += new System.EventHandler(this.comboBoxLetter_SelectionChangeCommitted);
        // 
        // labelLun
        // 
        resources.ApplyResources(this.labelLun, "label3");
        this.labelLun.Name = "label3";
        // 
        // numericUpDownLun
        // 
        resources.ApplyResources(this.numericUpDownLun, "numericUpDownLun");
        this.numericUpDownLun.Maximum = new decimal(new int[] {255, 0, 0, 0});
        this.numericUpDownLun.Minimum = new decimal(new int[] {1, 0, 0, 0});
        this.numericUpDownLun.Name = "numericUpDownLun";
        this.numericUpDownLun.Value = new decimal(new int[] {1, 0, 0, 0});
        // 
        // tablePaths
        // 
        resources.ApplyResources(this.tablePaths, "table");
        this.tablePaths.Controls.Add(this.labelPathType, 0, 0);
        this.tablePaths.Controls.Add(this.labelTarget, 1, 0);
        this.tablePaths.Controls.Add(this.labelTargetId, 2, 0);
        this.tablePaths.Controls.Add(this.comboBoxPathType1, 0, 1);
        this.tablePaths.Controls.Add(this.comboBoxPathType2, 0, 2);
        this.tablePaths.Controls.Add(this.comboBoxPathType3, 0, 3);
        this.tablePaths.Controls.Add(this.comboBoxPathType4, 0, 4);
        this.tablePaths.Controls.Add(this.comboBoxTarget1, 1, 1);
        this.tablePaths.Controls.Add(this.comboBoxTarget2, 1, 2);
        this.tablePaths.Controls.Add(this.comboBoxTarget3, 1, 3);
        this.tablePaths.Controls.Add(this.comboBoxTarget4, 1, 4);
        this.tablePaths.Controls.Add(this.numericUpDownTargetId1, 2, 1);
        this.tablePaths.Controls.Add(this.numericUpDownTargetId2, 2, 2);
        this.tablePaths.Controls.Add(this.numericUpDownTargetId3, 2, 3);
        this.tablePaths.Controls.Add(this.numericUpDownTargetId4, 2, 4);
        this.tablePaths.Controls.Add(this.checkBoxPath1, 3, 1);
        this.tablePaths.Controls.Add(this.checkBoxPath2, 3, 2);
        this.tablePaths.Controls.Add(this.checkBoxPath3, 3, 3);
        this.tablePaths.Controls.Add(this.checkBoxPath4, 3, 4);
        this.tablePaths.Controls.Add(this.labelPathId, 4, 0);
        this.tablePaths.Controls.Add(this.comboBoxPathId1, 4, 1);
        this.tablePaths.Controls.Add(this.comboBoxPathId2, 4, 2);
        this.tablePaths.Controls.Add(this.comboBoxPathId3, 4, 3);
        this.tablePaths.Controls.Add(this.labelIgnore, 0, 5);
        this.tablePaths.Controls.Add(this.comboBoxStid, 0, 7);
        this.tablePaths.Controls.Add(this.comboBoxIuid, 1, 7);
        this.tablePaths.Controls.Add(this.numericUpDownIuidLun, 2, 7);
        this.tablePaths.Controls.Add(this.checkBoxEnableIns, 3, 7);
        this.tablePaths.Name = "table";
        // 
        // labelPathType
        // 
        resources.ApplyResources(this.labelPathType, "label4");
        this.labelPathType.Name = "label4";
        // 
        // labelTarget
        // 
        resources.ApplyResources(this.labelTarget, "label5");
        this.labelTarget.Name = "label5";
        // 
        // labelTargetId
        // 
        resources.ApplyResources(this.labelTargetId, "label6");
        this.labelTargetId.Name = "label6";
        // 
        // comboBoxPathType1
        // 
        resources.ApplyResources(this.comboBoxPathType1, "comboBoxPdif");
        this.comboBoxPathType1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxPathType1.FormattingEnabled = true;
        this.comboBoxPathType1.Name = "comboBoxPdif";
        this.comboBoxPathType1.SelectionChangeCommitted += new System.EventHandler(this.comboBoxPathType1_SelectionChangeCommitted);
        // 
        // comboBoxPathType2
        // 
        resources.ApplyResources(this.comboBoxPathType2, "comboBoxPdtp");
        this.comboBoxPathType2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxPathType2.FormattingEnabled = true;
        this.comboBoxPathType2.Name = "comboBoxPdtp";
        this.comboBoxPathType2.SelectionChangeCommitted += new System.EventHandler(this.comboBoxPathType2_SelectionChangeCommitted);
        // 
        // comboBoxPathType3
        // 
        resources.ApplyResources(this.comboBoxPathType3, "comboBoxPdt1");
        this.comboBoxPathType3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxPathType3.FormattingEnabled = true;
        this.comboBoxPathType3.Name = "comboBoxPdt1";
        this.comboBoxPathType3.SelectedValueChanged += new System.EventHandler(this.comboBoxPathType3_SelectedValueChanged);
        // 
        // comboBoxPathType4
        // 
        resources.ApplyResources(this.comboBoxPathType4, "comboBoxPdt2");
        this.comboBoxPathType4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxPathType4.FormattingEnabled = true;
        this.comboBoxPathType4.Name = "comboBoxPdt2";
        this.comboBoxPathType4.SelectionChangeCommitted += new System.EventHandler(this.comboBoxPathType4_SelectionChangeCommitted);
        // 
        // comboBoxTarget1
        // 
        resources.ApplyResources(this.comboBoxTarget1, "comboBoxTarget");
        this.comboBoxTarget1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxTarget1.FormattingEnabled = true;
        this.comboBoxTarget1.Name = "comboBoxTarget";
        this.comboBoxTarget1.SelectionChangeCommitted += new System.EventHandler(this.comboBoxTarget1_SelectionChangeCommitted);
        // 
        // comboBoxTarget2
        // 
        resources.ApplyResources(this.comboBoxTarget2, "comboBoxTargetId");
        this.comboBoxTarget2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxTarget2.FormattingEnabled = true;
        this.comboBoxTarget2.Name = "comboBoxTargetId";
        this.comboBoxTarget2.SelectionChangeCommitted += new System.EventHandler(this.comboBoxTarget2_SelectionChangeCommitted);
        // 
        // comboBoxTarget3
        // 
        resources.ApplyResources(this.comboBoxTarget3, "comboBoxTargetLun");
        this.comboBoxTarget3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxTarget3.FormattingEnabled = true;
        this.comboBoxTarget3.Name = "comboBoxTargetLun";
        this.comboBoxTarget3.SelectionChangeCommitted += new System.EventHandler(this.comboBoxTarget3_SelectionChangeCommitted);
        // 
        // comboBoxTarget4
        // 
        resources.ApplyResources(this.comboBoxTarget4, "comboBoxTargetLun2");
        this.comboBoxTarget4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxTarget4.FormattingEnabled = true;
        this.comboBoxTarget4.Name = "comboBoxTargetLun2";
        this.comboBoxTarget4.SelectionChangeCommitted += new System.EventHandler(this.comboBoxTarget4_SelectionChangeCommitted);
        // 
        // numericUpDownTargetId1
        // 
        resources.ApplyResources(this.numericUpDownTargetId1, "numericUpDownTargetId1");
        this.numericUpDownTargetId1.Maximum = new decimal(new int[] {255, 0, 0, 0});
        this.numericUpDownTargetId1.Minimum = new decimal(new int[] {1, 0, 0, 0});
        this.numericUpDownTargetId1.Name = "numericUpDownTargetId1";
        this.numericUpDownTargetId1.Value = new decimal(new int[] {1, 0, 0, 0});
        // 
        // numericUpDownTargetId2
        // 
        resources.ApplyResources(this.numericUpDownTargetId2, "numericUpDownTargetLun");
        this.numericUpDownTargetId2.Maximum = new decimal(new int[] {255, 0, 0, 0});
        this.numericUpDownTargetId2.Minimum = new decimal(new int[] {1, 0, 0, 0});
        this.numericUpDownTargetId2.Name = "numericUpDownTargetLun";
        this.numericUpDownTargetId2.Value = new decimal(new int[] {1, 0, 0, 0});
        // 
        // numericUpDownTargetId3
        // 
        resources.ApplyResources(this.numericUpDownTargetId3, "numericUpDownTargetLun1");
        this.numericUpDownTargetId3.Maximum = new decimal(new int[] {255, 0, 0, 0});
        this.numericUpDownTargetId3.Minimum = new decimal(new int[] {1, 0, 0, 0});
        this.numericUpDownTargetId3.Name = "numericUpDownTargetLun1";
        this.numericUpDownTargetId3.Value = new decimal(new int[] {1, 0, 0, 0});
        // 
        // numericUpDownTargetId4
        // 
        resources.ApplyResources(this.numericUpDownTargetId4, "numericUpDownTargetLun2");
        this.numericUpDownTargetId4.Maximum = new decimal(new int[] {255, 0, 0, 0});
        this.numericUpDownTargetId4.Minimum = new decimal(new int[] {1, 0, 0, 0});
        this.numericUpDownTargetId4.Name = "numericUpDownTargetLun2";
        this.numericUpDownTargetId4.Value = new decimal(new int[] {1, 0, 0, 0});
        // 
        // checkBoxPath1
        // 
        resources.ApplyResources(this.checkBoxPath1, "checkBoxTarget1");
        this.checkBoxPath1.Name = "checkBoxTarget1";
        this.checkBoxPath1.UseVisualStyleBackColor = true;
        // 
        // checkBoxPath2
        // 
        resources.ApplyResources(this.checkBoxPath2, "checkBoxTarget2");
        this.checkBoxPath2.Name = "checkBoxTarget2";
        this.checkBoxPath2.UseVisualStyleBackColor = true;
        // 
        // checkBoxPath3
        // 
        resources.ApplyResources(this.checkBoxPath3, "checkBoxTarget3");
        this.checkBoxPath3.Name = "checkBoxTarget3";
        this.checkBoxPath3.UseVisualStyleBackColor = true;
        // 
        // checkBoxPath4
        // 
        resources.ApplyResources(this.checkBoxPath4, "checkBoxTarget4");
        this.checkBoxPath4.Name = "checkBoxTarget4";
        this.checkBoxPath4.UseVisualStyleBackColor = true;
        // 
        // labelPathId
        // 
        resources.ApplyResources(this.labelPathId, "label19");
        this.labelPathId.Name = "label19";
        // 
        // comboBoxPathId1
        // 
        resources.ApplyResources(this.comboBoxPathId1, "comboBoxPathId1");
        this.comboBoxPathId1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxPathId1.FormattingEnabled = true;
        this.comboBoxPathId1.Name = "comboBoxPathId1";
        // 
        // comboBoxPathId2
        // 
        resources.ApplyResources(this.comboBoxPathId2, "comboBoxPathId2");
        this.comboBoxPathId2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxPathId2.FormattingEnabled = true;
        this.comboBoxPathId2.Name = "comboBoxPathId2";
        // 
        // comboBoxPathId3
        // 
        resources.ApplyResources(this.comboBoxPathId3, "comboBoxPathId3");
        this.comboBoxPathId3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxPathId3.FormattingEnabled = true;
        this.comboBoxPathId3.Name = "comboBoxPathId3";
        // 
        // labelIgnore
        // 
        resources.ApplyResources(this.labelIgnore, "label7");
        this.labelIgnore.Name = "label7";
        // 
        // comboBoxStid
        // 
        resources.ApplyResources(this.comboBoxStid, "comboBoxStid");
        this.comboBoxStid.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxStid.FormattingEnabled = true;
        this.comboBoxStid.Name = "comboBoxStid";
        this.comboBoxStid.SelectionChangeCommitted += new System.EventHandler(this.comboBoxStid_SelectionChangeCommitted);
        // 
        // comboBoxIuid
        // 
        resources.ApplyResources(this.comboBoxIuid, "comboBoxIuid");
        this.comboBoxIuid.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxIuid.FormattingEnabled = true;
        this.comboBoxIuid.Name = "comboBoxIuid";
        this.comboBoxIuid.SelectedValueChanged += new System.EventHandler(this.comboBoxIuid_SelectedValueChanged);
        // 
        // numericUpDownIuidLun
        // 
        resources.ApplyResources(this.numericUpDownIuidLun, "numericUpDownIuidLun");
        this.numericUpDownIuidLun.Maximum = new decimal(new int[] {255, 0, 0, 0});
        this.numericUpDownIuidLun.Minimum = new decimal(new int[] {1, 0, 0, 0});
        this.numericUpDownIuidLun.Name = "numericUpDownIuidLun";
        this.numericUpDownIuidLun.Value = new decimal(new int[] {1, 0, 0, 0});
        // 
        // checkBoxEnableIns
        // 
        resources.ApplyResources(this.checkBoxEnableIns, "checkBoxEnableIns");
        this.checkBoxEnableIns.Name = "checkBoxEnableIns";
        this.checkBoxEnableIns.UseVisualStyleBackColor = true;
        // 
        // buttonOK
        // 
        resources.ApplyResources(this.buttonOK, "buttonOK");
        this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.buttonOK.Name = "buttonOK";
        this.buttonOK.UseVisualStyleBackColor = true;
        this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
        // 
        // buttonDelete
        // 
        resources.ApplyResources(this.buttonDelete, "buttonDelete");
        this.buttonDelete.DialogResult = System.Windows.Forms.DialogResult.Ignore;
        this.buttonDelete.Name = "buttonDelete";
        this.buttonDelete.UseVisualStyleBackColor = true;
        this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
        // 
        // buttonCancel
        // 
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.UseVisualStyleBackColor = true;
        // 
        // DefinitionEditorForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(buttonCancel);
        this.Controls.Add(buttonDelete);
        this.Controls.Add(buttonOK);
        this.Controls.Add(tablePaths);
        this.Controls.Add(numericUpDownLun);
        this.Controls.Add(labelLun);
        this.Controls.Add(comboBoxLetter);
        this.Controls.Add(labelLetter);
        this.Controls.Add(textBoxName);
        this.Controls.Add(labelName);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
        MaximizeBox = false;
        MinimizeBox = false;
        this.Name = "ConfigControlOnline";
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLun)).EndInit();
        this.tablePaths.ResumeLayout(false);
        this.tablePaths.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetId1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetId2)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetId3)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTargetId4)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownIuidLun)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
}

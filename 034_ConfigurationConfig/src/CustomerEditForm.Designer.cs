internal sealed partial class CustomerEditForm
{
  /// <summary> 
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.IContainer components = null;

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
    this.components = new System.ComponentModel.Container();
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomerEditForm));
    this._flpNumber = new System.Windows.Forms.FlowLayoutPanel();
    this._lblName = new System.Windows.Forms.Label();
    this._txtName = new System.Windows.Forms.TextBox();
    this._lblCustomerNumber = new System.Windows.Forms.Label();
    this._txtNumber = new System.Windows.Forms.TextBox();
    this._pnCommonUsers = new System.Windows.Forms.FlowLayoutPanel();
    this._ucCommonUsersEditor = new CommonUsersEditor();
    this._flpAddress = new System.Windows.Forms.FlowLayoutPanel();
    this._lblAddress = new System.Windows.Forms.Label();
    this._txtAddress = new System.Windows.Forms.TextBox();
    this._lblZipCode = new System.Windows.Forms.Label();
    this._txtZipCode = new System.Windows.Forms.TextBox();
    this._flpCity = new System.Windows.Forms.FlowLayoutPanel();
    this._lblCity = new System.Windows.Forms.Label();
    this._txtCity = new System.Windows.Forms.TextBox();
    this._lblCountry = new System.Windows.Forms.Label();
    this._txtCountry = new System.Windows.Forms.TextBox();
    this._flpPhone = new System.Windows.Forms.FlowLayoutPanel();
    this._lblPhone = new System.Windows.Forms.Label();
    this._txtPhone = new System.Windows.Forms.TextBox();
    this._lblFax = new System.Windows.Forms.Label();
    this._txtFax = new System.Windows.Forms.TextBox();
    this._flpEmail = new System.Windows.Forms.FlowLayoutPanel();
    this._lblEmail = new System.Windows.Forms.Label();
    this._txtEmail = new System.Windows.Forms.TextBox();
    this._scMain = new System.Windows.Forms.SplitContainer();
    this._gpNotes = new System.Windows.Forms.GroupBox();
    this._txtNotes = new System.Windows.Forms.TextBox();
    this._gpTags = new System.Windows.Forms.GroupBox();
    this._lvTags = new System.Windows.Forms.ListView();
    this._cmQuestions2 = new System.Windows.Forms.ContextMenuStrip(this.components);
    this._miAdd2 = new System.Windows.Forms.ToolStripMenuItem();
    this._miDelete2 = new System.Windows.Forms.ToolStripMenuItem();
    this._gpContacts = new System.Windows.Forms.GroupBox();
    this._lvContactPersons = new System.Windows.Forms.ListView();
    this._chCompare = new System.Windows.Forms.ColumnHeader();
    this._chName = new System.Windows.Forms.ColumnHeader();
    this._chMenu = new System.Windows.Forms.ColumnHeader();
    this._chMeasurement = new System.Windows.Forms.ColumnHeader();
    this._chPrint = new System.Windows.Forms.ColumnHeader();
    this._cmQuestions = new System.Windows.Forms.ContextMenuStrip(this.components);
    this._miAdd = new System.Windows.Forms.ToolStripMenuItem();
    this._miDelete = new System.Windows.Forms.ToolStripMenuItem();
    this._flpButtons = new System.Windows.Forms.FlowLayoutPanel();
    this._btnCancel = new System.Windows.Forms.Button();
    this._btnOk = new System.Windows.Forms.Button();
    this._epName = new System.Windows.Forms.ErrorProvider(this.components);
    this._hpMain = new System.Windows.Forms.HelpProvider();
    this._flpNumber.SuspendLayout();
    this._pnCommonUsers.SuspendLayout();
    this._flpAddress.SuspendLayout();
    this._flpCity.SuspendLayout();
    this._flpPhone.SuspendLayout();
    this._flpEmail.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)(this._scMain)).BeginInit();
    this._scMain.Panel1.SuspendLayout();
    this._scMain.Panel2.SuspendLayout();
    this._scMain.SuspendLayout();
    this._gpNotes.SuspendLayout();
    this._gpTags.SuspendLayout();
    this._cmQuestions2.SuspendLayout();
    this._gpContacts.SuspendLayout();
    this._cmQuestions.SuspendLayout();
    this._flpButtons.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)(this._epName)).BeginInit();
    this.SuspendLayout();
    // 
    // _flpNumber
    // 
    this._flpNumber.Controls.Add(this._lblName);
    this._flpNumber.Controls.Add(this._txtName);
    this._flpNumber.Controls.Add(this._lblCustomerNumber);
    this._flpNumber.Controls.Add(this._txtNumber);
    resources.ApplyResources(this._flpNumber, "_flpNumber");
    this._flpNumber.Name = "_flpNumber";
    this._hpMain.SetShowHelp(this._flpNumber, ((bool)(resources.GetObject("_flpNumber.ShowHelp"))));
    // 
    // _lblName
    // 
    resources.ApplyResources(this._lblName, "_lblName");
    this._lblName.Name = "_lblName";
    this._hpMain.SetShowHelp(this._lblName, ((bool)(resources.GetObject("_lblName.ShowHelp"))));
    // 
    // _txtName
    // 
    resources.ApplyResources(this._txtName, "_txtName");
    this._txtName.Name = "_txtName";
    this._hpMain.SetShowHelp(this._txtName, ((bool)(resources.GetObject("_txtName.ShowHelp"))));
    this._txtName.TextChanged += new System.EventHandler(this._txtName_TextChanged);
    this._txtName.Validating += new System.ComponentModel.CancelEventHandler(this._txtName_Validating);
    // 
    // _lblCustomerNumber
    // 
    resources.ApplyResources(this._lblCustomerNumber, "_lblCustomerNumber");
    this._lblCustomerNumber.Name = "_lblCustomerNumber";
    this._hpMain.SetShowHelp(this._lblCustomerNumber, ((bool)(resources.GetObject("_lblCustomerNumber.ShowHelp"))));
    // 
    // _txtNumber
    // 
    resources.ApplyResources(this._txtNumber, "_txtNumber");
    this._txtNumber.Name = "_txtNumber";
    this._hpMain.SetShowHelp(this._txtNumber, ((bool)(resources.GetObject("_txtNumber.ShowHelp"))));
    this._txtNumber.TextChanged += new System.EventHandler(this._txtNumber_TextChanged);
    // 
    // _pnCommonUsers
    // 
    resources.ApplyResources(this._pnCommonUsers, "_pnCommonUsers");
    this._pnCommonUsers.Controls.Add(this._ucCommonUsersEditor);
    this._pnCommonUsers.Name = "_pnCommonUsers";
    this._hpMain.SetShowHelp(this._pnCommonUsers, ((bool)(resources.GetObject("_pnCommonUsers.ShowHelp"))));
    // 
    // _ucCommonUsersEditor
    // 
    resources.ApplyResources(this._ucCommonUsersEditor, "_ucCommonUsersEditor");
    this._ucCommonUsersEditor.Name = "_ucCommonUsersEditor";
    this._hpMain.SetShowHelp(this._ucCommonUsersEditor, ((bool)(resources.GetObject("_ucCommonUsersEditor.ShowHelp"))));
    this._ucCommonUsersEditor.CommonUsersChanged += new System.EventHandler<System.EventArgs>(this._ucCommonUsersEditor_CommonUsersChanged);
    this._ucCommonUsersEditor.Validating += new System.ComponentModel.CancelEventHandler(this._ucCommonUsersEditor_Validating);
    // 
    // _flpAddress
    // 
    this._flpAddress.Controls.Add(this._lblAddress);
    this._flpAddress.Controls.Add(this._txtAddress);
    this._flpAddress.Controls.Add(this._lblZipCode);
    this._flpAddress.Controls.Add(this._txtZipCode);
    resources.ApplyResources(this._flpAddress, "_flpAddress");
    this._flpAddress.Name = "_flpAddress";
    this._hpMain.SetShowHelp(this._flpAddress, ((bool)(resources.GetObject("_flpAddress.ShowHelp"))));
    // 
    // _lblAddress
    // 
    resources.ApplyResources(this._lblAddress, "_lblAddress");
    this._lblAddress.Name = "_lblAddress";
    this._hpMain.SetShowHelp(this._lblAddress, ((bool)(resources.GetObject("_lblAddress.ShowHelp"))));
    // 
    // _txtAddress
    // 
    resources.ApplyResources(this._txtAddress, "_txtAddress");
    this._txtAddress.Name = "_txtAddress";
    this._hpMain.SetShowHelp(this._txtAddress, ((bool)(resources.GetObject("_txtAddress.ShowHelp"))));
    this._txtAddress.TextChanged += new System.EventHandler(this._txtAddress_TextChanged);
    // 
    // _lblZipCode
    // 
    resources.ApplyResources(this._lblZipCode, "_lblZipCode");
    this._lblZipCode.Name = "_lblZipCode";
    this._hpMain.SetShowHelp(this._lblZipCode, ((bool)(resources.GetObject("_lblZipCode.ShowHelp"))));
    // 
    // _txtZipCode
    // 
    resources.ApplyResources(this._txtZipCode, "_txtZipCode");
    this._txtZipCode.Name = "_txtZipCode";
    this._hpMain.SetShowHelp(this._txtZipCode, ((bool)(resources.GetObject("_txtZipCode.ShowHelp"))));
    this._txtZipCode.TextChanged += new System.EventHandler(this._txtZipCode_TextChanged);
    // 
    // _flpCity
    // 
    this._flpCity.Controls.Add(this._lblCity);
    this._flpCity.Controls.Add(this._txtCity);
    this._flpCity.Controls.Add(this._lblCountry);
    this._flpCity.Controls.Add(this._txtCountry);
    resources.ApplyResources(this._flpCity, "_flpCity");
    this._flpCity.Name = "_flpCity";
    this._hpMain.SetShowHelp(this._flpCity, ((bool)(resources.GetObject("_flpCity.ShowHelp"))));
    // 
    // _lblCity
    // 
    resources.ApplyResources(this._lblCity, "_lblCity");
    this._lblCity.Name = "_lblCity";
    this._hpMain.SetShowHelp(this._lblCity, ((bool)(resources.GetObject("_lblCity.ShowHelp"))));
    // 
    // _txtCity
    // 
    resources.ApplyResources(this._txtCity, "_txtCity");
    this._txtCity.Name = "_txtCity";
    this._hpMain.SetShowHelp(this._txtCity, ((bool)(resources.GetObject("_txtCity.ShowHelp"))));
    this._txtCity.TextChanged += new System.EventHandler(this._txtCity_TextChanged);
    // 
    // _lblCountry
    // 
    resources.ApplyResources(this._lblCountry, "_lblCountry");
    this._lblCountry.Name = "_lblCountry";
    this._hpMain.SetShowHelp(this._lblCountry, ((bool)(resources.GetObject("_lblCountry.ShowHelp"))));
    // 
    // _txtCountry
    // 
    resources.ApplyResources(this._txtCountry, "_txtCountry");
    this._txtCountry.Name = "_txtCountry";
    this._hpMain.SetShowHelp(this._txtCountry, ((bool)(resources.GetObject("_txtCountry.ShowHelp"))));
    this._txtCountry.TextChanged += new System.EventHandler(this._txtCountry_TextChanged);
    // 
    // _flpPhone
    // 
    this._flpPhone.Controls.Add(this._lblPhone);
    this._flpPhone.Controls.Add(this._txtPhone);
    this._flpPhone.Controls.Add(this._lblFax);
    this._flpPhone.Controls.Add(this._txtFax);
    resources.ApplyResources(this._flpPhone, "_flpPhone");
    this._flpPhone.Name = "_flpPhone";
    this._hpMain.SetShowHelp(this._flpPhone, ((bool)(resources.GetObject("_flpPhone.ShowHelp"))));
    // 
    // _lblPhone
    // 
    resources.ApplyResources(this._lblPhone, "_lblPhone");
    this._lblPhone.Name = "_lblPhone";
    this._hpMain.SetShowHelp(this._lblPhone, ((bool)(resources.GetObject("_lblPhone.ShowHelp"))));
    // 
    // _txtPhone
    // 
    resources.ApplyResources(this._txtPhone, "_txtPhone");
    this._txtPhone.Name = "_txtPhone";
    this._hpMain.SetShowHelp(this._txtPhone, ((bool)(resources.GetObject("_txtPhone.ShowHelp"))));
    this._txtPhone.TextChanged += new System.EventHandler(this._txtPhone_TextChanged);
    // 
    // _lblFax
    // 
    resources.ApplyResources(this._lblFax, "_lblFax");
    this._lblFax.Name = "_lblFax";
    this._hpMain.SetShowHelp(this._lblFax, ((bool)(resources.GetObject("_lblFax.ShowHelp"))));
    // 
    // _txtFax
    // 
    resources.ApplyResources(this._txtFax, "_txtFax");
    this._txtFax.Name = "_txtFax";
    this._hpMain.SetShowHelp(this._txtFax, ((bool)(resources.GetObject("_txtFax.ShowHelp"))));
    this._txtFax.TextChanged += new System.EventHandler(this._txtFax_TextChanged);
    // 
    // _flpEmail
    // 
    this._flpEmail.Controls.Add(this._lblEmail);
    this._flpEmail.Controls.Add(this._txtEmail);
    resources.ApplyResources(this._flpEmail, "_flpEmail");
    this._flpEmail.Name = "_flpEmail";
    this._hpMain.SetShowHelp(this._flpEmail, ((bool)(resources.GetObject("_flpEmail.ShowHelp"))));
    // 
    // _lblEmail
    // 
    resources.ApplyResources(this._lblEmail, "_lblEmail");
    this._lblEmail.Name = "_lblEmail";
    this._hpMain.SetShowHelp(this._lblEmail, ((bool)(resources.GetObject("_lblEmail.ShowHelp"))));
    // 
    // _txtEmail
    // 
    resources.ApplyResources(this._txtEmail, "_txtEmail");
    this._txtEmail.Name = "_txtEmail";
    this._hpMain.SetShowHelp(this._txtEmail, ((bool)(resources.GetObject("_txtEmail.ShowHelp"))));
    this._txtEmail.TextChanged += new System.EventHandler(this._txtEmail_TextChanged);
    // 
    // _scMain
    // 
    resources.ApplyResources(this._scMain, "_scMain");
    this._scMain.Name = "_scMain";
    // 
    // _scMain.Panel1
    // 
    this._scMain.Panel1.Controls.Add(this._gpNotes);
    this._hpMain.SetShowHelp(this._scMain.Panel1, ((bool)(resources.GetObject("_scMain.Panel1.ShowHelp"))));
    // 
    // _scMain.Panel2
    // 
    this._scMain.Panel2.Controls.Add(this._gpTags);
    this._hpMain.SetShowHelp(this._scMain.Panel2, ((bool)(resources.GetObject("_scMain.Panel2.ShowHelp"))));
    this._hpMain.SetShowHelp(this._scMain, ((bool)(resources.GetObject("_scMain.ShowHelp"))));
    // 
    // _gpNotes
    // 
    this._gpNotes.Controls.Add(this._txtNotes);
    resources.ApplyResources(this._gpNotes, "_gpNotes");
    this._gpNotes.Name = "_gpNotes";
    this._hpMain.SetShowHelp(this._gpNotes, ((bool)(resources.GetObject("_gpNotes.ShowHelp"))));
    this._gpNotes.TabStop = false;
    // 
    // _txtNotes
    // 
    resources.ApplyResources(this._txtNotes, "_txtNotes");
    this._txtNotes.Name = "_txtNotes";
    this._hpMain.SetShowHelp(this._txtNotes, ((bool)(resources.GetObject("_txtNotes.ShowHelp"))));
    this._txtNotes.TextChanged += new System.EventHandler(this._txtNotes_TextChanged);
    // 
    // _gpTags
    // 
    this._gpTags.Controls.Add(this._lvTags);
    resources.ApplyResources(this._gpTags, "_gpTags");
    this._gpTags.Name = "_gpTags";
    this._hpMain.SetShowHelp(this._gpTags, ((bool)(resources.GetObject("_gpTags.ShowHelp"))));
    this._gpTags.TabStop = false;
    // 
    // _lvTags
    // 
    this._lvTags.ContextMenuStrip = this._cmQuestions2;
    resources.ApplyResources(this._lvTags, "_lvTags");
    this._lvTags.Name = "_lvTags";
    this._hpMain.SetShowHelp(this._lvTags, ((bool)(resources.GetObject("_lvTags.ShowHelp"))));
    this._lvTags.UseCompatibleStateImageBehavior = false;
    this._lvTags.View = System.Windows.Forms.View.List;
    // 
    // _cmQuestions2
    // 
    this._cmQuestions2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
          this._miAdd2,
          this._miDelete2});
    this._cmQuestions2.Name = "_cmQuestions2";
    this._hpMain.SetShowHelp(this._cmQuestions2, ((bool)(resources.GetObject("_cmQuestions2.ShowHelp"))));
    resources.ApplyResources(this._cmQuestions2, "_cmQuestions2");
    // 
    // _miAdd2
    // 
    this._miAdd2.Name = "_miAdd2";
    resources.ApplyResources(this._miAdd2, "_miAdd2");
    this._miAdd2.Click += new System.EventHandler(this._miAdd2_Click);
    // 
    // _miDelete2
    // 
    this._miDelete2.Name = "_miDelete2";
    resources.ApplyResources(this._miDelete2, "_miDelete2");
    this._miDelete2.Click += new System.EventHandler(this._miDelete2_Click);
    // 
    // _gpContacts
    // 
    this._gpContacts.Controls.Add(this._lvContactPersons);
    resources.ApplyResources(this._gpContacts, "_gpContacts");
    this._gpContacts.Name = "_gpContacts";
    this._hpMain.SetShowHelp(this._gpContacts, ((bool)(resources.GetObject("_gpContacts.ShowHelp"))));
    this._gpContacts.TabStop = false;
    // 
    // _lvContactPersons
    // 
    this._lvContactPersons.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
          this._chCompare,
          this._chName,
          this._chMenu,
          this._chMeasurement,
          this._chPrint});
    this._lvContactPersons.ContextMenuStrip = this._cmQuestions;
    resources.ApplyResources(this._lvContactPersons, "_lvContactPersons");
    this._lvContactPersons.FullRowSelect = true;
    this._lvContactPersons.GridLines = true;
    this._lvContactPersons.Name = "_lvContactPersons";
    this._hpMain.SetShowHelp(this._lvContactPersons, ((bool)(resources.GetObject("_lvContactPersons.ShowHelp"))));
    this._lvContactPersons.UseCompatibleStateImageBehavior = false;
    this._lvContactPersons.View = System.Windows.Forms.View.Details;
    // 
    // _chCompare
    // 
    resources.ApplyResources(this._chCompare, "_chCompare");
    // 
    // _chName
    // 
    resources.ApplyResources(this._chName, "_chName");
    // 
    // _chMenu
    // 
    resources.ApplyResources(this._chMenu, "_chMenu");
    // 
    // _chMeasurement
    // 
    resources.ApplyResources(this._chMeasurement, "_chMeasurement");
    // 
    // _chPrint
    // 
    resources.ApplyResources(this._chPrint, "_chPrint");
    // 
    // _cmQuestions
    // 
    this._cmQuestions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
          this._miAdd,
          this._miDelete});
    this._cmQuestions.Name = "_cmQuestions";
    this._hpMain.SetShowHelp(this._cmQuestions, ((bool)(resources.GetObject("_cmQuestions.ShowHelp"))));
    resources.ApplyResources(this._cmQuestions, "_cmQuestions");
    // 
    // _miAdd
    // 
    this._miAdd.Name = "_miAdd";
    resources.ApplyResources(this._miAdd, "_miAdd");
    this._miAdd.Click += new System.EventHandler(this._miAdd_Click);
    // 
    // _miDelete
    // 
    this._miDelete.Name = "_miDelete";
    resources.ApplyResources(this._miDelete, "_miDelete");
    this._miDelete.Click += new System.EventHandler(this._miDelete_Click);
    // 
    // _flpButtons
    // 
    this._flpButtons.Controls.Add(this._btnCancel);
    this._flpButtons.Controls.Add(this._btnOk);
    resources.ApplyResources(this._flpButtons, "_flpButtons");
    this._flpButtons.Name = "_flpButtons";
    this._hpMain.SetShowHelp(this._flpButtons, ((bool)(resources.GetObject("_flpButtons.ShowHelp"))));
    // 
    // _btnCancel
    // 
    this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    resources.ApplyResources(this._btnCancel, "_btnCancel");
    this._btnCancel.Name = "_btnCancel";
    this._hpMain.SetShowHelp(this._btnCancel, ((bool)(resources.GetObject("_btnCancel.ShowHelp"))));
    this._btnCancel.UseVisualStyleBackColor = true;
    this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);
    // 
    // _btnOk
    // 
    resources.ApplyResources(this._btnOk, "_btnOk");
    this._btnOk.Name = "_btnOk";
    this._hpMain.SetShowHelp(this._btnOk, ((bool)(resources.GetObject("_btnOk.ShowHelp"))));
    this._btnOk.UseVisualStyleBackColor = true;
    this._btnOk.Click += new System.EventHandler(this._btnOk_Click);
    // 
    // _epName
    // 
    this._epName.ContainerControl = this;
    // 
    // CustomerEditForm
    // 
    this.AcceptButton = this._btnOk;
    resources.ApplyResources(this, "$this");
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.CancelButton = this._btnCancel;
    this.Controls.Add(this._gpContacts);
    this.Controls.Add(this._scMain);
    this.Controls.Add(this._flpEmail);
    this.Controls.Add(this._flpPhone);
    this.Controls.Add(this._flpCity);
    this.Controls.Add(this._flpAddress);
    this.Controls.Add(this._pnCommonUsers);
    this.Controls.Add(this._flpNumber);
    this.Controls.Add(this._flpButtons);
    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
    this._hpMain.SetHelpKeyword(this, resources.GetString("RootUrl"));
    this._hpMain.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
    this.Name = "CustomerDataForm";
    this._hpMain.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
    this.ShowIcon = false;
    this.ShowInTaskbar = false;
    this.Load += new System.EventHandler(this.CustomerEditForm_Load);
    this._flpNumber.ResumeLayout(false);
    this._flpNumber.PerformLayout();
    this._pnCommonUsers.ResumeLayout(false);
    this._flpAddress.ResumeLayout(false);
    this._flpAddress.PerformLayout();
    this._flpCity.ResumeLayout(false);
    this._flpCity.PerformLayout();
    this._flpPhone.ResumeLayout(false);
    this._flpPhone.PerformLayout();
    this._flpEmail.ResumeLayout(false);
    this._flpEmail.PerformLayout();
    this._scMain.Panel1.ResumeLayout(false);
    this._scMain.Panel2.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)(this._scMain)).EndInit();
    this._scMain.ResumeLayout(false);
    this._gpNotes.ResumeLayout(false);
    this._gpNotes.PerformLayout();
    this._gpTags.ResumeLayout(false);
    this._cmQuestions2.ResumeLayout(false);
    this._gpContacts.ResumeLayout(false);
    this._cmQuestions.ResumeLayout(false);
    this._flpButtons.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)(this._epName)).EndInit();
    this.ResumeLayout(false);
    this.PerformLayout();

  }

  #endregion

  private System.Windows.Forms.Label _lblName;
  private System.Windows.Forms.TextBox _txtName;
  private System.Windows.Forms.Label _lblCustomerNumber;
  private System.Windows.Forms.TextBox _txtNumber;
  private System.Windows.Forms.Label _lblAddress;
  private System.Windows.Forms.TextBox _txtAddress;
  private System.Windows.Forms.Label _lblZipCode;
  private System.Windows.Forms.TextBox _txtZipCode;
  private System.Windows.Forms.Label _lblCity;
  private System.Windows.Forms.TextBox _txtCity;
  private System.Windows.Forms.Label _lblCountry;
  private System.Windows.Forms.TextBox _txtCountry;
  private System.Windows.Forms.Label _lblPhone;
  private System.Windows.Forms.TextBox _txtPhone;
  private System.Windows.Forms.Label _lblFax;
  private System.Windows.Forms.TextBox _txtFax;
  private System.Windows.Forms.Label _lblEmail;
  private System.Windows.Forms.TextBox _txtEmail;
  private System.Windows.Forms.SplitContainer _scMain;
  private System.Windows.Forms.GroupBox _gpNotes;
  private System.Windows.Forms.GroupBox _gpTags;
  private System.Windows.Forms.ListView _lvTags;
  private System.Windows.Forms.GroupBox _gpContacts;
  private System.Windows.Forms.ListView _lvContactPersons;
  private System.Windows.Forms.FlowLayoutPanel _flpButtons;
  private System.Windows.Forms.Button _btnCancel;
  private System.Windows.Forms.Button _btnOk;
  private System.Windows.Forms.ColumnHeader _chCompare;
  private System.Windows.Forms.ColumnHeader _chName;
  private System.Windows.Forms.ColumnHeader _chMenu;
  private System.Windows.Forms.ColumnHeader _chMeasurement;
  private System.Windows.Forms.ColumnHeader _chPrint;
  private System.Windows.Forms.TextBox _txtNotes;
  private System.Windows.Forms.ContextMenuStrip _cmQuestions;
  private System.Windows.Forms.ToolStripMenuItem _miAdd;
  private System.Windows.Forms.ToolStripMenuItem _miDelete;
  private System.Windows.Forms.ContextMenuStrip _cmQuestions2;
  private System.Windows.Forms.ToolStripMenuItem _miAdd2;
  private System.Windows.Forms.ToolStripMenuItem _miDelete2;
  private System.Windows.Forms.ErrorProvider _epName;
  private System.Windows.Forms.HelpProvider _hpMain;
  private System.Windows.Forms.FlowLayoutPanel _flpNumber;
  private System.Windows.Forms.FlowLayoutPanel _pnCommonUsers;
  private System.Windows.Forms.FlowLayoutPanel _flpAddress;
  private System.Windows.Forms.FlowLayoutPanel _flpCity;
  private System.Windows.Forms.FlowLayoutPanel _flpPhone;
  private System.Windows.Forms.FlowLayoutPanel _flpEmail;
  private CommonUsersEditor _ucCommonUsersEditor;
}

/*
 * Creates or edits one contact person in a dialog. The form edits its own ContactPersonData
 * instance: ShowContactPerson fills the controls from it, and each TextChanged handler writes its
 * text box back into it. Tags come from the presenter's selection and are removed through the
 * list's selection, and the list is rebuilt after each change. OK stores the instance and, for an
 * existing person, copies it back into the caller's object; Cancel only closes.
 * InitializeComponent must run before ShowContactPerson, because the latter writes into the
 * controls.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Properties;
using UdPluginApi.Framework;

/// <summary>
/// Fenster zum Anlegen/Editieren eines Ansprechpartners.
/// </summary>
internal sealed class ContactPersonForm : Form {
    private readonly ICustomerSitePresenter presenter;
    private readonly IUdDbConnectionFactory dbCon;
    private readonly ContactPersonData contactPerson;
    /// <summary>
    /// Stays null when the form was opened without a person, so OkButtonClick then has nothing to
    /// copy back.
    /// </summary>
    private readonly ContactPersonData callerContactPerson;

    private IContainer components;
    private FlowLayoutPanel nameFlowLayoutPanel;
    private Label nameLabel;
    private TextBox nameTextBox;
    private FlowLayoutPanel phoneFlowLayoutPanel;
    private Label phoneLabel;
    private TextBox phoneTextBox;
    private Label mobileLabel;
    private TextBox mobileTextBox;
    private FlowLayoutPanel faxFlowLayoutPanel;
    private Label faxLabel;
    private TextBox faxTextBox;
    private Label emailLabel;
    private TextBox emailTextBox;
    private SplitContainer splitContainer;
    private GroupBox notesGroupBox;
    private TextBox notesTextBox;
    private FlowLayoutPanel buttonFlowLayoutPanel;
    private Button cancelButton;
    private Button okButton;
    private GroupBox tagGroupBox;
    private ListView tagListView;
    private ErrorProvider nameErrorProvider;
    private ContextMenuStrip tagContextMenuStrip;
    private ToolStripMenuItem tsAddTag;
    private ToolStripMenuItem tsRemoveTag;

    /// <summary>
    /// Erstellt ein neues Fenster zum Anlegen/Editieren eines Ansprechpartners.
    /// </summary>
    internal ContactPersonForm(ICustomerSitePresenter presenter, IUdDbConnectionFactory dbCon) {
        this.presenter = presenter;
        this.dbCon = dbCon;
        contactPerson = new ContactPersonData();
        InitializeComponent();
    }

    /// <summary>
    /// Erstellt ein neues Fenster zum Anlegen/Editieren eines Ansprechpartners.
    /// </summary>
    internal ContactPersonForm(ICustomerSitePresenter presenter, IUdDbConnectionFactory dbCon,
        ContactPersonData contactPerson)
    {
        this.presenter = presenter;
        this.dbCon = dbCon;
        // A copy is edited through the TextChanged handlers and written back to the passed
        // instance on OK only, so a caller sees no changes after Cancel.
        callerContactPerson = contactPerson;
        this.contactPerson = new ContactPersonData();
        CopyContactPerson(contactPerson, this.contactPerson);
        InitializeComponent();
        // Setting the Text properties can raise the TextChanged handlers, which then write the
        // same values back into contactPerson.
        ShowContactPerson();
    }

    /// <summary>
    /// Zeigt den Ansprechpartner in den UI-Elementen an.
    /// </summary>
    private void ShowContactPerson() {
        nameTextBox.Text = contactPerson.Name;
        phoneTextBox.Text = contactPerson.Phone;
        emailTextBox.Text = contactPerson.Email;
        mobileTextBox.Text = contactPerson.Mobile;
        faxTextBox.Text = contactPerson.Fax;
        notesTextBox.Text = contactPerson.Notes;

        // The list is cleared and rebuilt from contactPerson.Tags. Each item keeps its TagData in
        // Tag so that TsRemoveTag_Click can remove exactly that entry.
        tagListView.Items.Clear();
        foreach (TagData tag in contactPerson.Tags)
            tagListView.Items.Add(new ListViewItem(tag.Tag) { Tag = tag });
    }

    /// <summary>
    /// Kopiert Id, Felder und Schlagworte eines Ansprechpartners in einen anderen.
    /// </summary>
    private static void CopyContactPerson(ContactPersonData source, ContactPersonData target) {
        target.Id = source.Id;
        target.Name = source.Name;
        target.Phone = source.Phone;
        target.Mobile = source.Mobile;
        target.Fax = source.Fax;
        target.Email = source.Email;
        target.Notes = source.Notes;
        // Clearing first makes target hold exactly the tags of source, without leftovers or
        // doubles from an earlier copy.
        target.Tags.Clear();
        foreach (TagData tag in source.Tags)
            target.Tags.Add(tag);
    }

    #region ### Event Handling Code ###
    /// <summary>
    /// Der Text des Namen-Textfelder wurde geändert.
    /// </summary>
    private void NameTextChanged(object sender, EventArgs e) {
        contactPerson.Name = nameTextBox.Text;
    }

    /// <summary>
    /// Prüft, ob ein gültiger Name in das Textfeld eingetragen wurde.
    /// </summary>
    private void NameValidating(object sender, CancelEventArgs e) {
        // Only an exactly empty string counts as missing, so a name of "   " passes. The error
        // text set here is what OkButtonClick checks.
        if (string.Empty.Equals(nameTextBox.Text)) {
            nameErrorProvider.SetError(nameTextBox, Resources.EmptyName);
        } else {
            nameErrorProvider.SetError(nameTextBox, string.Empty);
        }
    }

    /// <summary>
    /// Der Text des Telefonnummer-Textfeldes wurde geändert.
    /// </summary>
    private void PhoneTextChanged(object sender, EventArgs e) {
        contactPerson.Phone = phoneTextBox.Text;
    }

    /// <summary>
    /// Der Text des mobilen Telefons wurde geändert.
    /// </summary>
    private void MobileTextChanged(object sender, EventArgs e) {
        contactPerson.Mobile = mobileTextBox.Text;
    }

    /// <summary>
    /// Der Text des Fax-Textfeldes wurde geändert.
    /// </summary>
    private void FaxTextChanged(object sender, EventArgs e) {
        contactPerson.Fax = faxTextBox.Text;
    }

    /// <summary>
    /// Der Text des Email-Textfeldes wurde geändert.
    /// </summary>
    private void EmailTextChanged(object sender, EventArgs e) {
        contactPerson.Email = emailTextBox.Text;
    }

    /// <summary>
    /// Der Text des Notizen-Textfeldes wurde geändert.
    /// </summary>
    private void NotesTextChanged(object sender, EventArgs e) {
        contactPerson.Notes = notesTextBox.Text;
    }

    /// <summary>
    /// Fügt dem Ansprechpartner Schlagworte hinzu.
    /// </summary>
    private void TsAddTag_Click(object sender, EventArgs e) {
        // Only tags whose Id is not yet present are added. For example, existing Ids {1, 2} and
        // selected {2, 3} add only 3. When the selection is cancelled, nothing changes and the
        // list is just redrawn.
        if (presenter.SelectTags(out var tags))
            foreach (TagData tag in tags)
                if (!contactPerson.Tags.Any(singleTag => singleTag.Id == tag.Id))
                    contactPerson.Tags.Add(tag);

        ShowContactPerson();
    }

    /// <summary>
    /// Entfernt ausgewählte Schlagworte aus der Liste des Ansprechpartners.
    /// </summary>
    private void TsRemoveTag_Click(object sender, EventArgs e) {
        // Removes the TagData objects stored in the selected items. With no selection, the tags
        // stay as they are.
        foreach (ListViewItem item in tagListView.SelectedItems)
            contactPerson.Tags.Remove((TagData) item.Tag);
        ShowContactPerson();
    }

    /// <summary>
    /// Speichert den Ansprechpartner in der in der Datenbank.
    /// </summary>
    private void OkButtonClick(object sender, EventArgs e) {
        // While the name error is set, OK does nothing and the dialog stays open.
        if (nameErrorProvider.GetError(nameTextBox) != string.Empty)
            return;

        // The person is stored before it is copied back. If storing throws, the caller's object
        // keeps its old values.
        ContactPersonData.StoreContactPerson(dbCon, contactPerson);
        if (callerContactPerson != null)
            CopyContactPerson(contactPerson, callerContactPerson);

        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Schließt das Form.
    /// </summary>
    private void CancelButtonClick(object sender, EventArgs e) {
        // cancelButton already carries DialogResult.Cancel. Closing here also ends the form when
        // it was shown without ShowDialog.
        DialogResult = DialogResult.Cancel;
        Close();
    }
    #endregion

    /// <summary>
    /// Gibt die verwendeten Ressourcen frei.
    /// </summary>
    protected override void Dispose(bool disposing) {
        // components owns the error provider and the context menu strip created in
        // InitializeComponent.
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }

    #region ### Windows Form Designer generated code ###
    /// <summary>
    /// Besides the layout, this wires every handler. AcceptButton lets Enter run OkButtonClick, and
    /// CancelButton lets Esc run CancelButtonClick.
    /// </summary>
    private void InitializeComponent() {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ContactPersonForm));
        nameFlowLayoutPanel = new FlowLayoutPanel();
        nameLabel = new Label();
        nameTextBox = new TextBox();
        phoneFlowLayoutPanel = new FlowLayoutPanel();
        phoneLabel = new Label();
        phoneTextBox = new TextBox();
        mobileLabel = new Label();
        mobileTextBox = new TextBox();
        faxFlowLayoutPanel = new FlowLayoutPanel();
        faxLabel = new Label();
        faxTextBox = new TextBox();
        emailLabel = new Label();
        emailTextBox = new TextBox();
        splitContainer = new SplitContainer();
        notesGroupBox = new GroupBox();
        notesTextBox = new TextBox();
        tagGroupBox = new GroupBox();
        tagListView = new ListView();
        tagContextMenuStrip = new ContextMenuStrip(components);
        tsAddTag = new ToolStripMenuItem();
        tsRemoveTag = new ToolStripMenuItem();
        buttonFlowLayoutPanel = new FlowLayoutPanel();
        cancelButton = new Button();
        okButton = new Button();
        nameErrorProvider = new ErrorProvider(components);
        nameFlowLayoutPanel.SuspendLayout();
        phoneFlowLayoutPanel.SuspendLayout();
        faxFlowLayoutPanel.SuspendLayout();
        splitContainer.Panel1.SuspendLayout();
        splitContainer.Panel2.SuspendLayout();
        splitContainer.SuspendLayout();
        notesGroupBox.SuspendLayout();
        tagGroupBox.SuspendLayout();
        tagContextMenuStrip.SuspendLayout();
        buttonFlowLayoutPanel.SuspendLayout();
        ((ISupportInitialize) nameErrorProvider).BeginInit();
        SuspendLayout();
        //
        // nameFlowLayoutPanel
        //
        nameFlowLayoutPanel.Controls.Add(nameLabel);
        nameFlowLayoutPanel.Controls.Add(nameTextBox);
        resources.ApplyResources(nameFlowLayoutPanel, "nameFlowLayoutPanel");
        nameFlowLayoutPanel.MaximumSize = new Size(0, 30);
        nameFlowLayoutPanel.MinimumSize = new Size(0, 30);
        nameFlowLayoutPanel.Name = "nameFlowLayoutPanel";
        //
        // nameLabel
        //
        resources.ApplyResources(nameLabel, "nameLabel");
        nameLabel.Name = "nameLabel";
        //
        // nameTextBox
        //
        resources.ApplyResources(nameTextBox, "nameTextBox");
        nameTextBox.Name = "nameTextBox";
        nameTextBox.TextChanged += NameTextChanged;
        nameTextBox.Validating += NameValidating;
        //
        // phoneFlowLayoutPanel
        //
        phoneFlowLayoutPanel.Controls.Add(phoneLabel);
        phoneFlowLayoutPanel.Controls.Add(phoneTextBox);
        phoneFlowLayoutPanel.Controls.Add(mobileLabel);
        phoneFlowLayoutPanel.Controls.Add(mobileTextBox);
        resources.ApplyResources(phoneFlowLayoutPanel, "phoneFlowLayoutPanel");
        phoneFlowLayoutPanel.MaximumSize = new Size(0, 30);
        phoneFlowLayoutPanel.MinimumSize = new Size(0, 30);
        phoneFlowLayoutPanel.Name = "phoneFlowLayoutPanel";
        //
        // phoneLabel
        //
        resources.ApplyResources(phoneLabel, "phoneLabel");
        phoneLabel.Name = "phoneLabel";
        //
        // phoneTextBox
        //
        resources.ApplyResources(phoneTextBox, "phoneTextBox");
        phoneTextBox.Name = "phoneTextBox";
        phoneTextBox.TextChanged += PhoneTextChanged;
        //
        // mobileLabel
        //
        resources.ApplyResources(mobileLabel, "mobileLabel");
        mobileLabel.Name = "mobileLabel";
        //
        // mobileTextBox
        //
        resources.ApplyResources(mobileTextBox, "mobileTextBox");
        mobileTextBox.Name = "mobileTextBox";
        mobileTextBox.TextChanged += MobileTextChanged;
        //
        // faxFlowLayoutPanel
        //
        faxFlowLayoutPanel.Controls.Add(faxLabel);
        faxFlowLayoutPanel.Controls.Add(faxTextBox);
        faxFlowLayoutPanel.Controls.Add(emailLabel);
        faxFlowLayoutPanel.Controls.Add(emailTextBox);
        resources.ApplyResources(faxFlowLayoutPanel, "faxFlowLayoutPanel");
        faxFlowLayoutPanel.MaximumSize = new Size(0, 30);
        faxFlowLayoutPanel.MinimumSize = new Size(0, 30);
        faxFlowLayoutPanel.Name = "faxFlowLayoutPanel";
        //
        // faxLabel
        //
        resources.ApplyResources(faxLabel, "faxLabel");
        faxLabel.Name = "faxLabel";
        //
        // faxTextBox
        //
        resources.ApplyResources(faxTextBox, "faxTextBox");
        faxTextBox.Name = "faxTextBox";
        faxTextBox.TextChanged += FaxTextChanged;
        //
        // emailLabel
        //
        resources.ApplyResources(emailLabel, "emailLabel");
        emailLabel.Name = "emailLabel";
        //
        // emailTextBox
        //
        resources.ApplyResources(emailTextBox, "emailTextBox");
        emailTextBox.Name = "emailTextBox";
        emailTextBox.TextChanged += EmailTextChanged;
        //
        // splitContainer
        //
        resources.ApplyResources(splitContainer, "splitContainer");
        splitContainer.Name = "splitContainer";
        splitContainer.Panel1.Controls.Add(notesGroupBox);
        splitContainer.Panel2.Controls.Add(tagGroupBox);
        //
        // notesGroupBox
        //
        notesGroupBox.Controls.Add(notesTextBox);
        resources.ApplyResources(notesGroupBox, "notesGroupBox");
        notesGroupBox.Name = "notesGroupBox";
        notesGroupBox.TabStop = false;
        //
        // notesTextBox
        //
        resources.ApplyResources(notesTextBox, "notesTextBox");
        notesTextBox.Name = "notesTextBox";
        notesTextBox.TextChanged += NotesTextChanged;
        //
        // tagGroupBox
        //
        tagGroupBox.Controls.Add(tagListView);
        resources.ApplyResources(tagGroupBox, "tagGroupBox");
        tagGroupBox.Name = "tagGroupBox";
        tagGroupBox.TabStop = false;
        //
        // tagListView
        //
        tagListView.ContextMenuStrip = tagContextMenuStrip;
        resources.ApplyResources(tagListView, "tagListView");
        tagListView.Name = "tagListView";
        tagListView.UseCompatibleStateImageBehavior = false;
        tagListView.View = View.List;
        //
        // tagContextMenuStrip
        //
        tagContextMenuStrip.Items.AddRange(new ToolStripItem[] { tsAddTag, tsRemoveTag });
        tagContextMenuStrip.Name = "tagContextMenuStrip";
        resources.ApplyResources(tagContextMenuStrip, "tagContextMenuStrip");
        //
        // tsAddTag
        //
        tsAddTag.Name = "tsAddTag";
        resources.ApplyResources(tsAddTag, "tsAddTag");
        tsAddTag.Click += TsAddTag_Click;
        //
        // tsRemoveTag
        //
        tsRemoveTag.Name = "tsRemoveTag";
        resources.ApplyResources(tsRemoveTag, "tsRemoveTag");
        tsRemoveTag.Click += TsRemoveTag_Click;
        //
        // buttonFlowLayoutPanel
        //
        buttonFlowLayoutPanel.Controls.Add(cancelButton);
        buttonFlowLayoutPanel.Controls.Add(okButton);
        resources.ApplyResources(buttonFlowLayoutPanel, "buttonFlowLayoutPanel");
        buttonFlowLayoutPanel.Name = "buttonFlowLayoutPanel";
        //
        // cancelButton
        //
        cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(cancelButton, "cancelButton");
        cancelButton.Name = "cancelButton";
        cancelButton.UseVisualStyleBackColor = true;
        cancelButton.Click += CancelButtonClick;
        //
        // okButton
        //
        resources.ApplyResources(okButton, "okButton");
        okButton.Name = "okButton";
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += OkButtonClick;
        //
        // nameErrorProvider
        //
        nameErrorProvider.ContainerControl = this;
        //
        // ContactPersonForm
        //
        AcceptButton = okButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        Controls.Add(splitContainer);
        Controls.Add(buttonFlowLayoutPanel);
        Controls.Add(faxFlowLayoutPanel);
        Controls.Add(phoneFlowLayoutPanel);
        Controls.Add(nameFlowLayoutPanel);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        KeyPreview = true;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ContactPersonForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        nameFlowLayoutPanel.ResumeLayout(false);
        nameFlowLayoutPanel.PerformLayout();
        phoneFlowLayoutPanel.ResumeLayout(false);
        phoneFlowLayoutPanel.PerformLayout();
        faxFlowLayoutPanel.ResumeLayout(false);
        faxFlowLayoutPanel.PerformLayout();
        splitContainer.Panel1.ResumeLayout(false);
        splitContainer.Panel2.ResumeLayout(false);
        splitContainer.ResumeLayout(false);
        notesGroupBox.ResumeLayout(false);
        notesGroupBox.PerformLayout();
        tagGroupBox.ResumeLayout(false);
        tagContextMenuStrip.ResumeLayout(false);
        buttonFlowLayoutPanel.ResumeLayout(false);
        ((ISupportInitialize) nameErrorProvider).EndInit();
        ResumeLayout(false);
    }
    #endregion
}

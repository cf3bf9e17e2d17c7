/*
 * Shows the tags stored through TagData and lets the user pick some, add new ones or delete
 * existing ones. Every add or delete writes through TagData and then rebuilds the whole list with
 * LoadTags. OK copies the TagData of the selected rows into _selectedItems, which callers read
 * through GetSelectedTags. The remove button acts as cancel and is visible only when the
 * constructor's flag is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Framework;
using ConfigurationConfig.Customers;

internal sealed class TagPickerDialog : Form
{
    private readonly IUdDbConnectionFactory _connectionFactory;
    internal IList<TagData> GetSelectedTags()
    {
        // Returns the live list that the OK handler appends to, not a copy.
        return _selectedItems;
    }
    IList<TagData> _selectedItems = new List<TagData>();
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox _textBox;
    private System.Windows.Forms.Button _addButton;
    private System.Windows.Forms.ListView listView1;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
    private System.Windows.Forms.Button _removeButton;
    private System.Windows.Forms.Button _okButton;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem _contextMenu;

    internal TagPickerDialog(IUdDbConnectionFactory c, bool remove)
    {
        _connectionFactory = c;
        // This must run before LoadTags, because listView1 is created in InitializeComponent.
        InitializeComponent();
        LoadTags();
        _removeButton.Visible = remove;
    }
    private void LoadTags()
    {
        // The list is rebuilt from the database each time; each row keeps its TagData in Tag for
        // later lookup.
        listView1.Clear();
        IList<TagData> savedTags = TagData.GetAllTags(_connectionFactory);
        foreach (TagData tag in savedTags)
        {
            ListViewItem item = new ListViewItem(tag.Tag);
            item.Tag = tag;
            listView1.Items.Add(item);
        }

    }

    private void ContextMenu_Click(object sender, EventArgs e)
    {
        // Every selected tag is deleted by id, then the list is reloaded once after the loop.
        foreach (ListViewItem item in listView1.SelectedItems)
        {
            TagData.RemoveTag(_connectionFactory, ((TagData)item.Tag).Id.Value);
        }
        LoadTags();
    }

    private void _textBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
    }

    private void _addButton_Click(object sender, System.EventArgs e)
    {
        // Text that is only whitespace is cleared instead of stored. Stored text is trimmed, so "
        // red " is saved as "red".
        if (_textBox.Text.Trim().Length == 0)
        {
            _textBox.Text = string.Empty;
            return;
        }

        TagData.StoreTag(_connectionFactory, new TagData(_textBox.Text.Trim()));
        _textBox.Text = string.Empty;
        LoadTags();
    }

    private void _okButton_Click(object sender, System.EventArgs e)
    {
        // Selected tags are appended in selection order to whatever the list already holds.
        foreach (ListViewItem item in listView1.SelectedItems)
        {
            GetSelectedTags().Add((TagData)item.Tag);
        }
        DialogResult = DialogResult.OK;
        Close();
    }

    private void _cancelButton_Click(object sender, System.EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void _textBox_TextChanged(object sender, System.EventArgs e)
    {
        // Any non-empty text enables the button, including spaces; the add handler rejects
        // whitespace-only input.
        _addButton.Enabled = !string.Empty.Equals(_textBox.Text);
    }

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
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagPickerDialog));
        flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
        label1 = new System.Windows.Forms.Label();
        _textBox = new System.Windows.Forms.TextBox();
        _addButton = new System.Windows.Forms.Button();
        listView1 = new System.Windows.Forms.ListView();
        contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(components);
        _contextMenu = new System.Windows.Forms.ToolStripMenuItem();
        flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
        _removeButton = new System.Windows.Forms.Button();
        _okButton = new System.Windows.Forms.Button();
        flowLayoutPanel1.SuspendLayout();
        contextMenuStrip1.SuspendLayout();
        flowLayoutPanel2.SuspendLayout();
        SuspendLayout();
        // 
        // flowLayoutPanel1
        // 
        flowLayoutPanel1.Controls.Add(label1);
        flowLayoutPanel1.Controls.Add(_textBox);
        flowLayoutPanel1.Controls.Add(_addButton);
        resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
        flowLayoutPanel1.MaximumSize = new System.Drawing.Size(0, 37);
        flowLayoutPanel1.MinimumSize = new System.Drawing.Size(0, 37);
        flowLayoutPanel1.Name = "flowLayoutPanel1";
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // _textBox
        // 
        resources.ApplyResources(_textBox, "_textBox");
        _textBox.Name = "_textBox";
        _textBox.TextChanged += new System.EventHandler(_textBox_TextChanged);
        _textBox.Validating += new System.ComponentModel.CancelEventHandler(_textBox_Validating);
        // 
        // _addButton
        // 
        resources.ApplyResources(_addButton, "_addButton");
        _addButton.Name = "_addButton";
        _addButton.UseVisualStyleBackColor = true;
        _addButton.Click += new System.EventHandler(_addButton_Click);
        // 
        // listView1
        // 
        listView1.ContextMenuStrip = contextMenuStrip1;
        resources.ApplyResources(listView1, "listView1");
        listView1.Name = "listView1";
        listView1.UseCompatibleStateImageBehavior = false;
        listView1.View = System.Windows.Forms.View.List;
        // 
        // contextMenuStrip1
        // 
        contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        _contextMenu});
        contextMenuStrip1.Name = "contextMenuStrip1";
        resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
        // 
        // _contextMenu
        // 
        _contextMenu.Name = "_contextMenu";
        resources.ApplyResources(_contextMenu, "_contextMenu");
        _contextMenu.Click += new System.EventHandler(ContextMenu_Click);
        // 
        // flowLayoutPanel2
        // 
        flowLayoutPanel2.Controls.Add(_removeButton);
        flowLayoutPanel2.Controls.Add(_okButton);
        resources.ApplyResources(flowLayoutPanel2, "flowLayoutPanel2");
        flowLayoutPanel2.MaximumSize = new System.Drawing.Size(0, 43);
        flowLayoutPanel2.MinimumSize = new System.Drawing.Size(0, 43);
        flowLayoutPanel2.Name = "flowLayoutPanel2";
        // 
        // _removeButton
        // 
        _removeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(_removeButton, "_removeButton");
        _removeButton.Name = "_removeButton";
        _removeButton.UseVisualStyleBackColor = true;
        _removeButton.Click += new System.EventHandler(_cancelButton_Click);
        // 
        // _okButton
        // 
        resources.ApplyResources(_okButton, "_okButton");
        _okButton.Name = "_okButton";
        _okButton.UseVisualStyleBackColor = true;
        _okButton.Click += new System.EventHandler(_okButton_Click);
        // 
        // TagChooser
        // 
        AcceptButton = _okButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = _removeButton;
        Controls.Add(listView1);
        Controls.Add(flowLayoutPanel1);
        Controls.Add(flowLayoutPanel2);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        Name = "TagChooser";
        ShowIcon = false;
        ShowInTaskbar = false;
        flowLayoutPanel1.ResumeLayout(false);
        flowLayoutPanel1.PerformLayout();
        contextMenuStrip1.ResumeLayout(false);
        flowLayoutPanel2.ResumeLayout(false);
        ResumeLayout(false);
    }
    #endregion
}

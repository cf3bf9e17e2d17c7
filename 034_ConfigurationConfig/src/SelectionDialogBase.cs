/*
 * Provides a base dialog that shows NameIdPair items in one of three modes fixed by the
 * constructor: a sorted checked list, a sorted multi-select list, or an empty ListView. Its
 * buttons route to virtual hooks that subclasses override: add and list double-click go to
 * CallBackDelegate, edit to OnEdit, confirm to OnConfirm and delete to ConfirmRemove.
 * PopulateItems fills the list on Load, but only when a list box exists. A confirmed removal sets
 * the modified flag, which callers read through GetModified.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Properties;

internal class SelectionDialogBase : Form
{
    /// <summary>
    /// The source items; PopulateItems copies them into the list box, and a null list leaves it
    /// empty.
    /// </summary>
    protected List<NameIdPair> items;
    /// <summary>
    /// The id of the item that PopulateItems checks when in check-list mode.
    /// </summary>
    protected int? selectedId;
    protected ListBox itemList;
    protected ListView listView;
    protected bool isCheckList;
    /// <summary>
    /// Set by ConfirmRemove or by subclasses through SetModified, and returned by GetModified.
    /// </summary>
    private bool _isOperationComplete = false;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    private System.Windows.Forms.FlowLayoutPanel _bottomPanel;
    private System.Windows.Forms.Button _cancelButton;
    private System.Windows.Forms.Button _confirmButton;
    private System.Windows.Forms.FlowLayoutPanel _actionPanel;
    private System.Windows.Forms.Panel _pnlListBoxHolder;
    private System.Windows.Forms.Button _addButton;
    private System.Windows.Forms.Button _editButton;
    private System.Windows.Forms.Button _deleteButton;

    internal SelectionDialogBase(List<NameIdPair> items, int? current, DisplayMode displayMode, bool isSingleSelection)
    {
        InitializeComponent();
        this.items = items;
        selectedId = current;
        // In check-list mode a single selection attaches the ItemCheck handler, so only one box
        // can be checked at once.
        if (displayMode == DisplayMode.CheckListBox)
        {
            itemList = new CheckedListBox();
            itemList.Sorted = true;
            if (isSingleSelection)
            {
                (itemList as CheckedListBox).ItemCheck += checkedListBox1_ItemCheck;
            }
            (itemList as CheckedListBox).CheckOnClick = true;

            _pnlListBoxHolder.Controls.Add(itemList);
            itemList.Dock = DockStyle.Fill;
            isCheckList = true;
            return;
        }
        if (displayMode == DisplayMode.ListBox)
        {
            itemList = new ListBox();
            itemList.Sorted = true;
            itemList.DoubleClick += ListBox_DoubleClick;
            itemList.SelectedIndexChanged += ListBox_SelectedIndexChanged;
            _pnlListBoxHolder.Controls.Add(itemList);
            itemList.Dock = DockStyle.Fill;
            itemList.SelectionMode = SelectionMode.MultiExtended;
            // In list-box mode, add and delete start disabled; ListBox_SelectedIndexChanged turns
            // them on once something is selected.
            _addButton.Enabled = false;
            _deleteButton.Enabled = false;
            return;
        }
        // In ListView mode itemList stays null, so GetSelectedItems would throw
        // a NullReferenceException in this mode.
        if (displayMode == DisplayMode.ListView)
        {
            listView = new ListView();
            _pnlListBoxHolder.Controls.Add(listView);
            listView.Dock = DockStyle.Fill;
            return;
        }

    }

    public bool GetModified()
    {
        return _isOperationComplete;
    }

    public void SetModified(bool isComplete)
    {
        _isOperationComplete = isComplete;
    }

    private void ListBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // This handler is attached only in ListBox mode, so it is the only place the add and
        // delete buttons get re-enabled.
        if (itemList.SelectedItems.Count > 0)
        {
            _addButton.Enabled = true;
            _deleteButton.Enabled = true;
        }
        else
        {
            _addButton.Enabled = false;
            _deleteButton.Enabled = false;
        }
    }

    private void ListBox_DoubleClick(object sender, System.EventArgs e)
    {
       if (itemList.SelectedItem != null)
        {
            CallBackDelegate();
        }
    }

    private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
    {
        ItemCheck(e);
    }

    /// <summary>
    /// Check-list mode returns null when nothing is checked and otherwise the checked items in
    /// display order. List mode returns an empty array when nothing is selected. For example, 2
    /// checked items out of 5 give an array of 2.
    /// </summary>
    internal NameIdPair[] GetSelectedItems()
    {
        NameIdPair[] result = null;
        if (isCheckList)
        {
            result = new NameIdPair[(itemList as CheckedListBox).CheckedItems.Count];
            if ((itemList as CheckedListBox).CheckedItems.Count == 0)
            {
                return null;
            }
            (itemList as CheckedListBox).CheckedItems.CopyTo(result, 0);
            return result;
        }
        result = new NameIdPair[itemList.SelectedItems.Count];
        itemList.SelectedItems.CopyTo(result, 0);
        return result;

    }
    protected virtual void CallBackDelegate()
    {
    }
    protected virtual void OnEdit()
    {
    }
    protected virtual void OnConfirm()
    {
    }
    protected virtual bool ConfirmRemove()
    {
        // Both checks are needed: check-list mode signals "nothing" with null, list mode with an
        // empty array.
        if (GetSelectedItems() == null)
        {
            return false;
        }
        if (GetSelectedItems().Count() == 0)
        {
            return false;
        }
        if (MessageBox.Show(Resources.RemoveItems, Resources.WarningTitle, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
        {
            return false;
        }
        // Items are not removed here; a true result tells an overriding subclass to do the
        // removal.
        SetModified(true);
        return true;
    }


    private void _addButton_Click(object sender, System.EventArgs e)
    {
        CallBackDelegate();
    }

    private void _editButton_Click(object sender, System.EventArgs e)
    {
        OnEdit();
    }

    private void SelectionDialogBase_Load(object sender, EventArgs e)
    {
        // Skipped in ListView mode, where itemList is null.
        if (itemList != null)
            PopulateItems();
    }

    protected void PopulateItems()
    {
        // Items are cleared first so a repeat call rebuilds the list instead of appending to it.
        itemList.Items.Clear();
        if (items != null)
        {
            foreach (NameIdPair item in items)
            {
                // Sorted is on, so Add returns the item's sorted position. That index, not the
                // loop count, is what SetItemChecked must receive.
                int idx = itemList.Items.Add(item);
                // A null selectedId matches no item. Only check-list mode checks the matching
                // item.
                if (item.Id == selectedId && isCheckList)
                {
                    (itemList as CheckedListBox).SetItemChecked(idx, true);
                }
            }
        }
    }

    private void _confirmButton_Click(object sender, System.EventArgs e)
    {
        // The confirm button's DialogResult is OK, so the modal dialog closes once this hook
        // returns.
        OnConfirm();
    }

    private void ItemCheck(ItemCheckEventArgs e)
    {
        //ignore trying to remove a checkbox.
        if (e.NewValue == CheckState.Checked)
        {
            for (int ix = 0; ix < itemList.Items.Count; ++ix)
            {
                if (e.Index != ix)
                {
                    (itemList as CheckedListBox).SetItemChecked(ix, false);
                }
            }
        }
    }

    private void _deleteButton_Click(object sender, EventArgs e)
    {
        ConfirmRemove();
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectionDialogBase));
        flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
        _bottomPanel = new System.Windows.Forms.FlowLayoutPanel();
        _cancelButton = new System.Windows.Forms.Button();
        _confirmButton = new System.Windows.Forms.Button();
        _actionPanel = new System.Windows.Forms.FlowLayoutPanel();
        _addButton = new System.Windows.Forms.Button();
        _editButton = new System.Windows.Forms.Button();
        _deleteButton = new System.Windows.Forms.Button();
        _pnlListBoxHolder = new System.Windows.Forms.Panel();
        _bottomPanel.SuspendLayout();
        _actionPanel.SuspendLayout();
        SuspendLayout();
        // 
        // flowLayoutPanel1
        // 
        resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
        flowLayoutPanel1.Name = "flowLayoutPanel1";
        // 
        // _bottomPanel
        // 
        _bottomPanel.Controls.Add(_cancelButton);
        _bottomPanel.Controls.Add(_confirmButton);
        resources.ApplyResources(_bottomPanel, "_bottomPanel");
        _bottomPanel.Name = "_bottomPanel";
        // 
        // _cancelButton
        // 
        _cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(_cancelButton, "_cancelButton");
        _cancelButton.Name = "_cancelButton";
        _cancelButton.UseVisualStyleBackColor = true;
        // 
        // _confirmButton
        // 
        _confirmButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(_confirmButton, "_confirmButton");
        _confirmButton.Name = "_confirmButton";
        _confirmButton.UseVisualStyleBackColor = true;
        _confirmButton.Click += new System.EventHandler(_confirmButton_Click);
        // 
        // _actionPanel
        // 
        _actionPanel.Controls.Add(_addButton);
        _actionPanel.Controls.Add(_editButton);
        _actionPanel.Controls.Add(_deleteButton);
        resources.ApplyResources(_actionPanel, "_actionPanel");
        _actionPanel.Name = "_actionPanel";
        // 
        // _addButton
        // 
        resources.ApplyResources(_addButton, "_addButton");
        _addButton.Name = "_addButton";
        _addButton.UseVisualStyleBackColor = true;
        _addButton.Click += new System.EventHandler(_addButton_Click);
        // 
        // _editButton
        // 
        resources.ApplyResources(_editButton, "_editButton");
        _editButton.Name = "_editButton";
        _editButton.UseVisualStyleBackColor = true;
        _editButton.Click += new System.EventHandler(_editButton_Click);
        // 
        // _deleteButton
        // 
        resources.ApplyResources(_deleteButton, "_deleteButton");
        _deleteButton.Name = "_deleteButton";
        _deleteButton.UseVisualStyleBackColor = true;
        _deleteButton.Click += new System.EventHandler(_deleteButton_Click);
        // 
        // _pnlListBoxHolder
        // 
        resources.ApplyResources(_pnlListBoxHolder, "_pnlListBoxHolder");
        _pnlListBoxHolder.Name = "_pnlListBoxHolder";
        // 
        // SelectionDialogBase
        // 
        AcceptButton = _confirmButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = _cancelButton;
        Controls.Add(_pnlListBoxHolder);
        Controls.Add(_actionPanel);
        Controls.Add(_bottomPanel);
        Controls.Add(flowLayoutPanel1);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        Name = "SelectionDialogBase";
        ShowIcon = false;
        ShowInTaskbar = false;
        Load += new System.EventHandler(SelectionDialogBase_Load);
        _bottomPanel.ResumeLayout(false);
        _actionPanel.ResumeLayout(false);
        ResumeLayout(false);
    }
    #endregion
}

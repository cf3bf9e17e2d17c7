/*
 * Shows two lists of device items, unassigned and assigned, and lets the user move items between
 * them, reorder the assigned ones and confirm. The constructor stores the available items and the
 * caller's id list, then fills both boxes. Until OK, the boxes alone hold the working state;
 * OkClicked then rewrites the caller's list in place with the assigned ids in on-screen order.
 * Every move goes through MoveItems. After items return to the available box, its Sorted flag is
 * set again so IndexSortedListBox reorders them by Index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using EvteTix.Config;

internal sealed class DeviceSelectionForm : Form
{
    /// <summary>
    /// Caps how many items the assigned box may hold, and is the number shown in the message when
    /// that cap is reached.
    /// </summary>
    private int PanelId;
    private List<UIDeviceData> AvailableElements;
    /// <summary>
    /// Holds the caller's own list object, not a copy; only OkClicked changes its contents.
    /// </summary>
    private List<int> AssignedElements;
    private IContainer components;
    private System.Windows.Forms.Panel listPanel;
    private System.Windows.Forms.Panel bottomPanel;
    private System.Windows.Forms.Button okbutton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Panel separatorPanel;
    private System.Windows.Forms.Button downButton;
    private System.Windows.Forms.Button upButton;
    private System.Windows.Forms.Button removeButton;
    private System.Windows.Forms.Button addButton;
    private System.Windows.Forms.ListBox AssignedListBox;
    protected IndexSortedListBox availableList;
    private System.Windows.Forms.Button removeAllButton;

    public DeviceSelectionForm(List<UIDeviceData> avalableElements, List<int> assignedElements, int id)
    {
        // Must run first, since FillListBoxes adds to list boxes created here.
        this.InitializeComponent();

        this.AvailableElements = avalableElements;

        this.SetSelectedIds(assignedElements);

        this.PanelId = id;
        FillListBoxes();
        // Set after filling, so the items already in the box are put in Index order by one sort.
        availableList.Sorted = true;
    }

    public List<int> GetSelectedIds()
    {
        return this.AssignedElements;
    }

    public void SetSelectedIds(List<int> value)
    {
        this.AssignedElements = value;
    }

    /// <summary>
    /// Assigned items keep the order of the id list. An id with no matching available item is
    /// skipped, and because OK rebuilds the list from the box, that id is then dropped. Every other
    /// available item goes to the available box.
    /// </summary>
    private void FillListBoxes()
    {
        foreach (int id in GetSelectedIds())
        {
            UIDeviceData dd = AvailableElements.Find(x => x.Id == id);

            if (dd != null)
            {
                AssignedListBox.Items.Add(dd);
            }
        }

        foreach (UIDeviceData dd in AvailableElements)
        {
            if (GetSelectedIds().Exists(x => x == dd.Id) == false)
            {
                availableList.Items.Add(dd);
            }
        }


    }

    private void AcceptDoubleClick(object sender, EventArgs e)
    {
        if (availableList.SelectedItem != null)
        {
            // Blocks the move when the box is full: with PanelId 4 and four assigned items, the
            // message is shown and nothing moves.
            if (AssignedListBox.Items.Count >= PanelId)
            {
                MessageBox.Show(string.Format(CultureResources.GetString(StringLookup.Lookup(653568625)), PanelId));
                return;
            }

            MoveItems(availableList, AssignedListBox, availableList.SelectedItem);
        }
    }

    private void AllocateClick(object sender, EventArgs e)
    {
        if (availableList.SelectedItem != null)
        {
            if (AssignedListBox.Items.Count >= PanelId)
            {
                MessageBox.Show(string.Format(CultureResources.GetString(StringLookup.Lookup(653568625)), PanelId));
                return;
            }

            MoveItems(availableList, AssignedListBox, availableList.SelectedItem);
        }        
    }

    private void RemoveDoubleClick(object sender, EventArgs e)
    {
        if (AssignedListBox.SelectedItem != null)
        {
            MoveItems(AssignedListBox, availableList, AssignedListBox.SelectedItem);
            // Setting Sorted again makes IndexSortedListBox sort, so the returned item, which was
            // appended at the end, moves back to its Index position.
            availableList.Sorted = true;
        }
    }

    private void RemoveClick(object sender, EventArgs e)
    {
        if (AssignedListBox.SelectedItem != null)
        {
            MoveItems(AssignedListBox, availableList, AssignedListBox.SelectedItem);
            availableList.Sorted = true;
        }
    }

    /// <summary>
    /// Moves the selected item up by removing it and reinserting it one slot higher, e.g. from
    /// index 2 to 1. It is then reselected so repeated clicks keep moving it; the first item stays
    /// put.
    /// </summary>
    private void UpClick(object sender, EventArgs e)
    {
        if (AssignedListBox.SelectedItem != null && AssignedListBox.Items.Count > 1)
        {
            int index = AssignedListBox.Items.IndexOf(AssignedListBox.SelectedItem);

            if (index > 0)
            {
                object tempItem = AssignedListBox.SelectedItem;

                AssignedListBox.Items.Remove(AssignedListBox.SelectedItem);

                AssignedListBox.Items.Insert(index - 1, tempItem);

                AssignedListBox.SelectedItem = tempItem;
            }
        }
    }

    private void DownClick(object sender, EventArgs e)
    {
        if (AssignedListBox.SelectedItem != null && AssignedListBox.Items.Count > 1)
        {
            int index = AssignedListBox.Items.IndexOf(AssignedListBox.SelectedItem);

            // The last item cannot move down; any other item is reinserted at index + 1, which
            // after the removal is the slot below its former neighbour.
            if (index < AssignedListBox.Items.Count - 1)
            {
                object tempItem = AssignedListBox.SelectedItem;

                AssignedListBox.Items.Remove(AssignedListBox.SelectedItem);

                AssignedListBox.Items.Insert(index + 1, tempItem);

                AssignedListBox.SelectedItem = tempItem;
            }
        }
    }

    /// <summary>
    /// Runs on the OK button, whose DialogResult is OK. Since only this handler writes the caller's
    /// list, closing with Cancel leaves the original ids in it.
    /// </summary>
    private void OkClicked(object sender, EventArgs e)
    {
        GetSelectedIds().Clear();

        foreach (UIDeviceData dd in AssignedListBox.Items)
        {
            GetSelectedIds().Add(dd.Id);
        }
    }

    private void RemoveAllClick(object sender, EventArgs e)
    {
        // Walks from the end so each removal leaves the indexes still to visit unchanged; one sort
        // follows all the moves.
        for (int index = AssignedListBox.Items.Count - 1; index >= 0; index--)
        {
            MoveItems(AssignedListBox, availableList, AssignedListBox.Items[index]);
        }

        availableList.Sorted = true;
    }

    private void MoveItems(ListBox source, ListBox dest, object item)
    {
        source.Items.Remove(item);
        dest.Items.Add(item);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls, applies their resources and wires the handlers. The add button and a
    /// double-click on the available box assign; the remove button and a double-click on the
    /// assigned box unassign.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceSelectionForm));
        this.listPanel = new System.Windows.Forms.Panel();
        this.removeAllButton = new System.Windows.Forms.Button();
        this.downButton = new System.Windows.Forms.Button();
        this.upButton = new System.Windows.Forms.Button();
        this.removeButton = new System.Windows.Forms.Button();
        this.addButton = new System.Windows.Forms.Button();
        this.AssignedListBox = new System.Windows.Forms.ListBox();
        this.availableList = new IndexSortedListBox();
        this.bottomPanel = new System.Windows.Forms.Panel();
        this.okbutton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.separatorPanel = new System.Windows.Forms.Panel();
        this.listPanel.SuspendLayout();
        this.bottomPanel.SuspendLayout();
        this.SuspendLayout();
        // 
        // listPanel
        // 
        this.listPanel.Controls.Add(this.removeAllButton);
        this.listPanel.Controls.Add(this.downButton);
        this.listPanel.Controls.Add(this.upButton);
        this.listPanel.Controls.Add(this.removeButton);
        this.listPanel.Controls.Add(this.addButton);
        this.listPanel.Controls.Add(this.AssignedListBox);
        this.listPanel.Controls.Add(this.availableList);
        resources.ApplyResources(this.listPanel, StringLookup.Lookup(653568984));
        this.listPanel.Name = StringLookup.Lookup(653568984);
        // 
        // removeAllButton
        // 
        resources.ApplyResources(this.removeAllButton, StringLookup.Lookup(653568606));
        this.removeAllButton.Name = StringLookup.Lookup(653568606);
        this.removeAllButton.UseVisualStyleBackColor = true;
        this.removeAllButton.Click += new System.EventHandler(this.RemoveAllClick);
        // 
        // downButton
        // 
        this.downButton.BackColor = System.Drawing.SystemColors.ControlLightLight;
        resources.ApplyResources(this.downButton, StringLookup.Lookup(653568686));
        this.downButton.Name = StringLookup.Lookup(653568686);
        this.downButton.UseVisualStyleBackColor = false;
        this.downButton.Click += new System.EventHandler(this.DownClick);
        // 
        // upButton
        // 
        this.upButton.BackColor = System.Drawing.SystemColors.ControlLightLight;
        resources.ApplyResources(this.upButton, StringLookup.Lookup(653568700));
        this.upButton.Name = StringLookup.Lookup(653568700);
        this.upButton.UseVisualStyleBackColor = false;
        this.upButton.Click += new System.EventHandler(this.UpClick);
        // 
        // removeButton
        // 
        resources.ApplyResources(this.removeButton, StringLookup.Lookup(653568688));
        this.removeButton.Name = StringLookup.Lookup(653568688);
        this.removeButton.UseVisualStyleBackColor = true;
        this.removeButton.Click += new System.EventHandler(this.RemoveClick);
        // 
        // addButton
        // 
        resources.ApplyResources(this.addButton, StringLookup.Lookup(653568640));
        this.addButton.Name = StringLookup.Lookup(653568640);
        this.addButton.UseVisualStyleBackColor = true;
        this.addButton.Click += new System.EventHandler(this.AllocateClick);
        // 
        // AssignedListBox
        // 
        this.AssignedListBox.FormattingEnabled = true;
        resources.ApplyResources(this.AssignedListBox, StringLookup.Lookup(653568661));
        this.AssignedListBox.Name = StringLookup.Lookup(653568661);
        this.AssignedListBox.DoubleClick += new System.EventHandler(this.RemoveDoubleClick);
        // 
        // availableList
        // 
        this.availableList.FormattingEnabled = true;
        resources.ApplyResources(this.availableList, StringLookup.Lookup(653568739));
        this.availableList.Name = StringLookup.Lookup(653568739);
        this.availableList.DoubleClick += new System.EventHandler(this.AcceptDoubleClick);
        // 
        // bottomPanel
        // 
        this.bottomPanel.Controls.Add(this.okbutton);
        this.bottomPanel.Controls.Add(this.cancelButton);
        resources.ApplyResources(this.bottomPanel, StringLookup.Lookup(653568566));
        this.bottomPanel.Name = StringLookup.Lookup(653568566);
        // 
        // okbutton
        // 
        this.okbutton.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.okbutton, StringLookup.Lookup(653568557));
        this.okbutton.Name = StringLookup.Lookup(653568557);
        this.okbutton.UseVisualStyleBackColor = true;
        this.okbutton.Click += new System.EventHandler(this.OkClicked);
        // 
        // cancelButton
        // 
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.cancelButton, StringLookup.Lookup(653568716));
        this.cancelButton.Name = StringLookup.Lookup(653568716);
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // separatorPanel
        // 
        resources.ApplyResources(this.separatorPanel, StringLookup.Lookup(653568732));
        this.separatorPanel.Name = StringLookup.Lookup(653568732);
        // 
        // DeviceSelectionForm
        // 
        resources.ApplyResources(this, StringLookup.Lookup(653568535));
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.listPanel);
        this.Controls.Add(this.separatorPanel);
        this.Controls.Add(this.bottomPanel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = StringLookup.Lookup(653568721);
        this.listPanel.ResumeLayout(false);
        this.bottomPanel.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    protected sealed class IndexSortedListBox : ListBox
    {
        public IndexSortedListBox()
        {
        }

        /// <summary>
        /// Bubble sort by Index: each pass runs from the last item down to the second, swapping
        /// neighbours that are out of order, and passes repeat until one makes no swap. Items
        /// [3,1,2] give [1,3,2] after the first pass and [1,2,3] after the second, and the third
        /// pass ends the loop.
        /// </summary>
        protected override void Sort()
        {
            if (Items.Count > 1)
            {
                UIDeviceData comparer;
                bool sorted;

                do
                {
                    int currentPos = Items.Count - 1;
                    sorted = false;

                    for (; currentPos > 0; currentPos--)
                    {
                        UIDeviceData current = (UIDeviceData)(Items[currentPos]);
                        comparer = (UIDeviceData)(Items[currentPos - 1]);

                        if (current.Index < comparer.Index)
                        {
                            object temp = Items[currentPos];

                            Items[currentPos] = Items[currentPos - 1];

                            Items[currentPos - 1] = temp;

                            sorted = true;
                        }
                    }
                }
                while (sorted);
            }

            // Resetting the flag makes the next assignment of true a change again, so it runs this
            // sort again and later adds are appended rather than placed.
            Sorted = false;
        }
    }
}

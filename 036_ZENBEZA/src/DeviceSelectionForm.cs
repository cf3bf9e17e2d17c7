/*
 * Two-list dialog for choosing an ordered set of devices, up to a limit. The constructor keeps the
 * caller's device list and id list by reference. It fills the selected list in id order and the
 * available list with every other device, then sorts the available list by Index. Buttons and
 * double-clicks move items between the lists, check the limit only when selecting, and reorder the
 * selected list. OK rewrites the shared id list in display order, so the caller reads the result
 * from GetSelectedIds after the dialog closes; Cancel leaves the list untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZalvaRel.Configuration;

internal sealed class DeviceSelectionForm : Form
{
    /// <summary>
    /// Checked only when an item is added. An initial selection longer than the limit is shown as
    /// is, and a limit of 0 blocks every selection.
    /// </summary>
    private int maxSelected;
    private List<UIDeviceData> allDevices;
    /// <summary>
    /// The same list instance the caller passed in; OkButton_Click clears and refills it in place.
    /// </summary>
    private List<int> selectedIds;
    private IContainer components;
    private Panel mainPanel;
    private Panel buttonPanel;
    private Button okButton;
    private Button cancelButton;
    private Panel spacerPanel;
    private Button downButton;
    private Button upButton;
    private Button unselectButton;
    private Button selectButton;
    private ListBox selectedList;
    protected SortedDeviceListBox availableList;
    private Button unselectAllButton;

    /// <summary>
    /// InitializeComponent must run first so the list boxes exist before FillLists adds to them.
    /// </summary>
    public DeviceSelectionForm(List<UIDeviceData> devices, List<int> selected, int maximum)
    {
        InitializeComponent();
        allDevices = devices;
        SetSelectedIds(selected);
        maxSelected = maximum;
        FillLists();
        // Setting Sorted to true calls the overridden Sort, which orders by Index and then resets
        // Sorted to false. That is why each handler that returns items sets Sorted again after
        // moving them.
        availableList.Sorted = true;
    }

    public List<int> GetSelectedIds()
    {
        return selectedIds;
    }

    public void SetSelectedIds(List<int> ids)
    {
        selectedIds = ids;
    }

    /// <summary>
    /// Ids with no matching device are skipped. A repeated id adds the same device to the selected
    /// list twice.
    /// </summary>
    private void FillLists()
    {
        foreach (int id in GetSelectedIds())
        {
            int deviceId = id;
            UIDeviceData device = allDevices.Find(d => d.Id == deviceId);
            if (device != null)
                selectedList.Items.Add(device);
        }

        foreach (UIDeviceData i in allDevices)
        {
            int id = i.Id;
            if (!GetSelectedIds().Exists(id.Equals))
                availableList.Items.Add(i);
        }
    }

    /// <summary>
    /// Remove takes out the first equal item, so moving by reference relies on each device object
    /// appearing once.
    /// </summary>
    private void MoveItem(ListBox source, ListBox target, object item)
    {
        source.Items.Remove(item);
        target.Items.Add(item);
    }

    private void SelectedList_DoubleClick(object sender, EventArgs e)
    {
        if (selectedList.SelectedItem != null)
        {
            MoveItem(selectedList, availableList, selectedList.SelectedItem);
            availableList.Sorted = true;
        }
    }

    private void AvailableList_DoubleClick(object sender, EventArgs e)
    {
        if (availableList.SelectedItem != null)
        {
            // Count is compared before adding, so with a limit of 3 the fourth selection is
            // refused and the message shows 3.
            if (selectedList.Items.Count >= maxSelected)
            {
                MessageBox.Show(string.Format(CultureResources.GetString("Device_Selector_Message"), maxSelected));
                return;
            }

            MoveItem(availableList, selectedList, availableList.SelectedItem);
        }
    }

    private void SelectButton_Click(object sender, EventArgs e)
    {
        if (availableList.SelectedItem != null)
        {
            if (selectedList.Items.Count >= maxSelected)
            {
                MessageBox.Show(string.Format(CultureResources.GetString("Device_Selector_Message"), maxSelected));
                return;
            }

            MoveItem(availableList, selectedList, availableList.SelectedItem);
        }
    }

    private void UnselectButton_Click(object sender, EventArgs e)
    {
        if (selectedList.SelectedItem != null)
        {
            MoveItem(selectedList, availableList, selectedList.SelectedItem);
            availableList.Sorted = true;
        }
    }

    private void UpButton_Click(object sender, EventArgs e)
    {
        if (selectedList.SelectedItem != null && selectedList.Items.Count > 1)
        {
            // Removing the item clears its selection, so it is reselected after the insert.
            // Example: [A,B,C] with B selected becomes [B,A,C].
            int index = selectedList.Items.IndexOf(selectedList.SelectedItem);

            if (index > 0)
            {
                object item = selectedList.SelectedItem;
                selectedList.Items.Remove(selectedList.SelectedItem);
                selectedList.Items.Insert(index - 1, item);
                selectedList.SelectedItem = item;
            }
        }
    }

    private void DownButton_Click(object sender, EventArgs e)
    {
        if (selectedList.SelectedItem != null && selectedList.Items.Count > 1)
        {
            int index = selectedList.Items.IndexOf(selectedList.SelectedItem);

            // The last item cannot move down; [A,B,C] with B selected becomes [A,C,B].
            if (index < selectedList.Items.Count - 1)
            {
                object item = selectedList.SelectedItem;
                selectedList.Items.Remove(selectedList.SelectedItem);
                selectedList.Items.Insert(index + 1, item);
                selectedList.SelectedItem = item;
            }
        }
    }

    /// <summary>
    /// Runs before the dialog closes through the button's DialogResult, so the id list is already
    /// updated when ShowDialog returns OK.
    /// </summary>
    private void OkButton_Click(object sender, EventArgs e)
    {
        GetSelectedIds().Clear();
        foreach (UIDeviceData device in selectedList.Items)
            GetSelectedIds().Add(device.Id);
    }

    private void UnselectAllButton_Click(object sender, EventArgs e)
    {
        // Walking backwards keeps the remaining indices valid while items are removed.
        for (int i = selectedList.Items.Count - 1; i >= 0; i--)
            MoveItem(selectedList, availableList, selectedList.Items[i]);

        availableList.Sorted = true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            if (components != null)
                components.Dispose();

        base.Dispose(disposing);
    }

    /// <summary>
    /// Layout and text come from resources under the listed keys. OK and Cancel carry a
    /// DialogResult, so clicking either closes the modal dialog.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSelectionForm));

        mainPanel = new Panel();
        unselectAllButton = new Button();
        downButton = new Button();
        upButton = new Button();
        unselectButton = new Button();
        selectButton = new Button();
        selectedList = new ListBox();
        availableList = new SortedDeviceListBox();
        buttonPanel = new Panel();
        okButton = new Button();
        cancelButton = new Button();
        spacerPanel = new Panel();
        mainPanel.SuspendLayout();
        buttonPanel.SuspendLayout();
        SuspendLayout();

        mainPanel.Controls.Add(unselectAllButton);
        mainPanel.Controls.Add(downButton);
        mainPanel.Controls.Add(upButton);
        mainPanel.Controls.Add(unselectButton);
        mainPanel.Controls.Add(selectButton);
        mainPanel.Controls.Add(selectedList);
        mainPanel.Controls.Add(availableList);
        resources.ApplyResources(mainPanel, "panel1");
        mainPanel.Name = "panel1";

        resources.ApplyResources(unselectAllButton, "ButtonUnselectedAll");
        unselectAllButton.Name = "ButtonUnselectedAll";
        unselectAllButton.UseVisualStyleBackColor = true;
        unselectAllButton.Click += UnselectAllButton_Click;

        downButton.BackColor = SystemColors.ControlLightLight;
        resources.ApplyResources(downButton, "ButtonDown");
        downButton.Name = "ButtonDown";
        downButton.UseVisualStyleBackColor = false;
        downButton.Click += DownButton_Click;

        upButton.BackColor = SystemColors.ControlLightLight;
        resources.ApplyResources(upButton, "ButtonUp");
        upButton.Name = "ButtonUp";
        upButton.UseVisualStyleBackColor = false;
        upButton.Click += UpButton_Click;

        resources.ApplyResources(unselectButton, "ButtonUnselect");
        unselectButton.Name = "ButtonUnselect";
        unselectButton.UseVisualStyleBackColor = true;
        unselectButton.Click += UnselectButton_Click;

        resources.ApplyResources(selectButton, "ButtonSelect");
        selectButton.Name = "ButtonSelect";
        selectButton.UseVisualStyleBackColor = true;
        selectButton.Click += SelectButton_Click;

        selectedList.FormattingEnabled = true;
        resources.ApplyResources(selectedList, "listBox1");
        selectedList.Name = "listBox1";
        selectedList.DoubleClick += SelectedList_DoubleClick;

        availableList.FormattingEnabled = true;
        resources.ApplyResources(availableList, "listBox2");
        availableList.Name = "listBox2";
        availableList.DoubleClick += AvailableList_DoubleClick;

        buttonPanel.Controls.Add(okButton);
        buttonPanel.Controls.Add(cancelButton);
        resources.ApplyResources(buttonPanel, "panel2");
        buttonPanel.Name = "panel2";

        okButton.DialogResult = DialogResult.OK;
        resources.ApplyResources(okButton, "ButtonOk");
        okButton.Name = "ButtonOk";
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += OkButton_Click;

        cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(cancelButton, "ButtonCancel");
        cancelButton.Name = "ButtonCancel";
        cancelButton.UseVisualStyleBackColor = true;

        resources.ApplyResources(spacerPanel, "panel3");
        spacerPanel.Name = "panel3";
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;

        Controls.Add(mainPanel);
        Controls.Add(spacerPanel);
        Controls.Add(buttonPanel);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        Name = "DeviceSelectorForm";
        mainPanel.ResumeLayout(false);
        buttonPanel.ResumeLayout(false);
        ResumeLayout(false);
    }

    /// <summary>
    /// List box whose sorting uses the devices' Index values instead of the built-in text
    /// comparison.
    /// </summary>
    protected sealed class SortedDeviceListBox : ListBox
    {
        public SortedDeviceListBox()
        {
        }

        /// <summary>
        /// Bubble sort that walks from the end to the start and swaps neighbours when the later
        /// item has the smaller Index, repeating until a pass makes no swap. Example: Index [3,1,2]
        /// becomes [1,3,2], then [1,2,3], then a pass with no swap ends it. Equal Index values keep
        /// their order, and every item must be a UIDeviceData or the cast throws.
        /// </summary>
        protected override void Sort()
        {
            if (Items.Count > 1)
            {
                UIDeviceData uidd;
                bool swapped;
                do
                {
                    int i = Items.Count - 1;
                    swapped = false;

                    for (; i > 0; i--)
                    {
                        UIDeviceData uidd2 = (UIDeviceData)Items[i];
                        uidd = (UIDeviceData)Items[i - 1];
                        if (uidd2.Index < uidd.Index)
                        {
                            object item = Items[i];
                            Items[i] = Items[i - 1];
                            Items[i - 1] = item;
                            swapped = true;
                        }
                    }
                } while (swapped);
            }

            // With Sorted false, items added later are appended rather than placed by the base
            // text comparison, so an Index order lasts only until the next Sorted assignment.
            Sorted = false;
        }
    }
}

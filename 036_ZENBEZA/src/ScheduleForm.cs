/*
 * A dialog that shows one item's schedule in a grid for a chosen week or month around a date. The
 * toolstrip combos pick the item and the period, and the date picker and previous/next buttons
 * move the date. Each change calls RefreshSchedule on the grid with the current date, context and
 * item id. The mInitializing flag blocks the change handlers while the constructor fills the
 * controls, and the grid is refreshed once at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed class ScheduleForm : Form
{
    private ScheduleGridControl mScheduleGrid;
    private List<ItemData> mItems;
    /// <summary>
    /// Holds the item's index field, not its position in the combo.
    /// </summary>
    private int mSelectedIndex;
    private ScheduleSlotsDelegate mSlotsDelegate;
    private ScheduleContext mContext;
    /// <summary>
    /// True while the constructor runs; every change handler returns early while it is set.
    /// </summary>
    private bool mInitializing;
    private IContainer components;
    private ToolStrip toolStrip;
    private ToolStripComboBox itemsComboBox;
    private ToolStripComboBox contextComboBox;
    private ToolStripButton previousButton;
    private ToolStripButton nextButton;
    private DateTimePicker datePicker;
    private Panel gridPanel;

    public ScheduleForm(List<ItemData> iItems, int iSelectedIndex, ScheduleSlotsDelegate iSlotsDelegate)
    {
        // The index is the id of the schedule to show (the items' index, as the combo's handler
        // reads it); an id the list does not hold shows the first item.
        int position = iItems.FindIndex(item => item.index == iSelectedIndex);
        if (position < 0)
        {
            position = iSelectedIndex = 0;
        }
        // Set before InitializeComponent wires the handlers. Selecting combo entries below would
        // otherwise call RefreshSchedule on a grid that is not yet created.
        mInitializing = true;
        InitializeComponent();
        mItems = iItems;
        mSelectedIndex = iSelectedIndex;
        mSlotsDelegate = iSlotsDelegate;
        ComboBox.ObjectCollection comboItems = itemsComboBox.Items;
        object[] itemArray = iItems.ToArray();
        comboItems.AddRange(itemArray);
        // Selects by list position, which is why FindIndex was needed above.
        itemsComboBox.SelectedIndex = position;
        (toolStrip.Items[StringTable.GetString2(908973553)] as ToolStripComboBox).Items.Add(ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908973443)));
        (toolStrip.Items[StringTable.GetString2(908973553)] as ToolStripComboBox).Items.Add(ZENBEZA.Config.CultureResources.GetString(StringTable.GetString2(908973459)));
        (toolStrip.Items[StringTable.GetString2(908973553)] as ToolStripComboBox).SelectedIndex = 0;
        mScheduleGrid = new ScheduleGridControl(iItems, iSelectedIndex, mSlotsDelegate);
        gridPanel.Controls.Add(mScheduleGrid);
        mScheduleGrid.Dock = DockStyle.Fill;
        // The context is set here rather than read from the combo, whose entry 0 was selected
        // while the handlers were blocked.
        mContext = ScheduleContext.Week;
        mInitializing = false;
        mScheduleGrid.RefreshSchedule(datePicker.Value, mContext, iSelectedIndex);
    }

    private void ScheduleForm_Load(object sender, EventArgs e)
    {
    }

    private void itemsComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (mInitializing)
        {
            return;
        }

        mSelectedIndex = ((ItemData)itemsComboBox.SelectedItem).index;
        mScheduleGrid.RefreshSchedule(datePicker.Value, mContext, mSelectedIndex);
    }

    private void contextComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (mInitializing)
        {
            return;
        }

        // The combo position is cast straight to ScheduleContext, so the entries added in the
        // constructor must stay in the enum's order.
        mContext = (ScheduleContext)(toolStrip.Items[StringTable.GetString2(908973553)] as ToolStripComboBox).SelectedIndex;
        mScheduleGrid.RefreshSchedule(datePicker.Value, mContext, mSelectedIndex);
    }

    private void datePicker_ValueChanged(object sender, EventArgs e)
    {
        if (mInitializing)
        {
            return;
        }

        mScheduleGrid.RefreshSchedule(datePicker.Value, mContext, mSelectedIndex);
    }

    private void nextButton_Click(object sender, EventArgs e)
    {
        try
        {
            if (mContext == ScheduleContext.Week)
            {
                // Week view steps seven days; any other context steps one month.
                datePicker.Value = datePicker.Value.AddDays(7d);
            }
            else
            {
                datePicker.Value = datePicker.Value.AddMonths(1);
            }
        }
        catch (Exception)
        {
            // A step past the range the picker or DateTime allows throws, and the picker then
            // jumps to the current time.
            datePicker.Value = DateTime.Now;
        }

        mScheduleGrid.RefreshSchedule(datePicker.Value, mContext, mSelectedIndex);
    }

    private void previousButton_Click(object sender, EventArgs e)
    {
        try
        {
            if (mContext == ScheduleContext.Week)
            {
                datePicker.Value = datePicker.Value.AddDays(-7d);
            }
            else
            {
                datePicker.Value = datePicker.Value.AddMonths(-1);
            }
        }
        catch (Exception)
        {
            datePicker.Value = DateTime.Now;
        }

        mScheduleGrid.RefreshSchedule(datePicker.Value, mContext, mSelectedIndex);
    }

    protected override void Dispose(bool iDisposing)
    {
        if (iDisposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(iDisposing);
    }

    /// <summary>
    /// Builds the toolstrip, date picker and grid panel, applies resources by name and wires the
    /// change handlers.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ScheduleForm));
        this.toolStrip = new ToolStrip();
        this.itemsComboBox = new ToolStripComboBox();
        this.contextComboBox = new ToolStripComboBox();
        this.previousButton = new ToolStripButton();
        this.nextButton = new ToolStripButton();
        this.datePicker = new DateTimePicker();
        this.gridPanel = new Panel();
        this.toolStrip.SuspendLayout();
        this.SuspendLayout();
        // 
        // toolStrip
        // 
        this.toolStrip.Items.AddRange(new ToolStripItem[] {
            this.itemsComboBox,
            this.contextComboBox,
            this.previousButton,
            this.nextButton});
        resources.ApplyResources(this.toolStrip, StringTable.GetString2(908973474));
        this.toolStrip.Name = StringTable.GetString2(908973474);
        // 
        // itemsComboBox
        // 
        this.itemsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.itemsComboBox.Name = StringTable.GetString2(908973489);
        resources.ApplyResources(this.itemsComboBox, StringTable.GetString2(908973489));
        this.itemsComboBox.SelectedIndexChanged += new EventHandler(this.itemsComboBox_SelectedIndexChanged);
        // 
        // contextComboBox
        // 
        this.contextComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.contextComboBox.Name = StringTable.GetString2(908973553);
        resources.ApplyResources(this.contextComboBox, StringTable.GetString2(908973553));
        this.contextComboBox.SelectedIndexChanged += new EventHandler(this.contextComboBox_SelectedIndexChanged);
        // 
        // previousButton
        // 
        this.previousButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
        resources.ApplyResources(this.previousButton, StringTable.GetString2(908973390));
        this.previousButton.Name = StringTable.GetString2(908973390);
        this.previousButton.Click += new EventHandler(this.previousButton_Click);
        // 
        // nextButton
        // 
        this.nextButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
        resources.ApplyResources(this.nextButton, StringTable.GetString2(908973392));
        this.nextButton.Name = StringTable.GetString2(908973392);
        this.nextButton.Click += new EventHandler(this.nextButton_Click);
        // 
        // datePicker
        // 
        this.datePicker.Format = DateTimePickerFormat.Short;
        resources.ApplyResources(this.datePicker, StringTable.GetString2(908973410));
        this.datePicker.Name = StringTable.GetString2(908973410);
        this.datePicker.ValueChanged += new EventHandler(this.datePicker_ValueChanged);
        // 
        // gridPanel
        // 
        resources.ApplyResources(this.gridPanel, StringTable.GetString2(908907571));
        this.gridPanel.Name = StringTable.GetString2(908907571);
        // 
        // ScheduleForm
        // 
        resources.ApplyResources(this, StringTable.GetString2(908908028));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.gridPanel);
        this.Controls.Add(this.datePicker);
        this.Controls.Add(this.toolStrip);
        this.Name = StringTable.GetString2(908973436);
        this.Load += new EventHandler(this.ScheduleForm_Load);
        this.toolStrip.ResumeLayout(false);
        this.toolStrip.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

/*
 * A window that shows a CalendarView for one schedule from a list. Its toolstrip picks the
 * schedule and a weekly or summary view, two buttons step back or forward, and a date picker sets
 * the shown period. Every handler stores the new choice in the form's fields and then calls
 * ShowPeriod with the picker date, the view and the schedule index. The isStartupPhase flag stops
 * the handlers from acting while the constructor fills the combo boxes, before the calendar
 * control exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using EvteTix.Config;

internal sealed class TimelineForm : Form
{
    CalendarView scheduleSummaryControl;

    List<ItemData> itemsList;
    int selectedScheduleIndex;

    DayPlanResolver viewType;

    ScheduleMode selectedView;

    bool isStartupPhase;

    IContainer components;
    ToolStrip scheduleTypeToolStrip;
    ToolStripComboBox scheduleComboBoxToolStripComboBox;
    ToolStripComboBox typeComboBoxToolStripComboBox;
    ToolStripButton previousWeekButton;
    ToolStripButton thisWeekButton;
    DateTimePicker summaryYearCalendar;
    Panel mainPanel;

    /// <summary>
    /// Initializes a new instance of the <see cref="TimelineForm"/> class.
    /// </summary>
    /// <param name="schedules">The schedules.</param>
    /// <param name="selectedIndex">Index of the selected.</param>
    /// <param name="viewType">Type of the view.</param>
    public TimelineForm(List<ItemData> schedules, int selectedIndex, DayPlanResolver viewType)
    {
        // Set before InitializeComponent and the combo setup, because assigning SelectedIndex
        // below raises SelectedIndexChanged while scheduleSummaryControl is still null.
        isStartupPhase = true;
        InitializeComponent();

        itemsList = schedules;
        selectedScheduleIndex = selectedIndex;
        this.viewType = viewType;

        this.scheduleComboBoxToolStripComboBox.Items.AddRange(schedules.ToArray());
        // Throws if selectedIndex is out of range for the combo box, as any index is when
        // schedules is empty.
        scheduleComboBoxToolStripComboBox.SelectedIndex = selectedIndex;
        
        ((ToolStripComboBox)scheduleTypeToolStrip.Items["typeComboBoxToolStripComboBox"]).Items.Add(CultureResources.GetString("ScheduleViewType_Weekly"));
        ((ToolStripComboBox)scheduleTypeToolStrip.Items["typeComboBoxToolStripComboBox"]).Items.Add(CultureResources.GetString("ScheduleViewType_Summary"));
        ((ToolStripComboBox)scheduleTypeToolStrip.Items["typeComboBoxToolStripComboBox"]).SelectedIndex = 0;

        
        scheduleSummaryControl = new CalendarView(schedules, selectedIndex, this.viewType);
        mainPanel.Controls.Add(scheduleSummaryControl);
        scheduleSummaryControl.Dock = DockStyle.Fill;

        // Weekly matches the type combo's first item, which is selected above. The first
        // ShowPeriod call uses selectedIndex as both the combo position and the schedule index.
        selectedView = ScheduleMode.Weekly;
        isStartupPhase = false;

        scheduleSummaryControl.ShowPeriod(summaryYearCalendar.Value,selectedView,selectedIndex);
    }

    void TimelineForm_Load(object sender, EventArgs e)
    {
    }

    void scheduleComboBoxToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isStartupPhase)
        {
            return;
        }

        // Later selections take the schedule index from the chosen ItemData, not from the combo
        // position.
        selectedScheduleIndex = ((ItemData)scheduleComboBoxToolStripComboBox.SelectedItem).index;
        
        scheduleSummaryControl.ShowPeriod(summaryYearCalendar.Value, selectedView, selectedScheduleIndex);
        
    }

    private void typeComboBoxToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isStartupPhase)
        {
            return;
        }

        // The lookup by name returns the typeComboBoxToolStripComboBox field. Its position is cast
        // to ScheduleMode, so the weekly-then-summary item order must match the enum's numeric
        // values.
        selectedView = (ScheduleMode)((ToolStripComboBox)scheduleTypeToolStrip.Items["typeComboBoxToolStripComboBox"]).SelectedIndex;

        scheduleSummaryControl.ShowPeriod(summaryYearCalendar.Value, selectedView, selectedScheduleIndex);
    }

    void summaryYearCalendar_ValueChanged(object sender, EventArgs e)
    {
        if (isStartupPhase)
        {
            return;
        }

        scheduleSummaryControl.ShowPeriod(summaryYearCalendar.Value, selectedView, selectedScheduleIndex);
    }

    void thisWeekButton_Click(object sender, EventArgs e)
    {
        try
        {
            // Steps forward a week in weekly view and a month otherwise. If the new date is
            // outside the picker's allowed range, setting Value throws and the picker jumps to the
            // current date.
            if (selectedView == ScheduleMode.Weekly)
            {
                summaryYearCalendar.Value = summaryYearCalendar.Value.AddDays(7);
            }
            else
            {
                summaryYearCalendar.Value = summaryYearCalendar.Value.AddMonths(1);
            }
        }
        catch (Exception ex)
        {                
            summaryYearCalendar.Value = DateTime.Now;
        }

        // When Value changed, summaryYearCalendar_ValueChanged has already called ShowPeriod, and
        // this call shows the same period again.
        scheduleSummaryControl.ShowPeriod(summaryYearCalendar.Value, selectedView, selectedScheduleIndex);
    }
          


    void previousWeekButton_Click(object sender, EventArgs e)
    {
        try
        {
            // Mirrors the forward button: back a week in weekly view, back a month otherwise, with
            // the same reset to today on failure.
            if (selectedView == ScheduleMode.Weekly)
            {
                summaryYearCalendar.Value = summaryYearCalendar.Value.AddDays(-7);
            }
            else
            {
                summaryYearCalendar.Value = summaryYearCalendar.Value.AddMonths(-1);
            }
        }
        catch (Exception ex)
        {
            summaryYearCalendar.Value = DateTime.Now;
        }

        scheduleSummaryControl.ShowPeriod(summaryYearCalendar.Value, selectedView, selectedScheduleIndex);
    }        

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(TimelineForm));
        this.scheduleTypeToolStrip = new ToolStrip();
        this.scheduleComboBoxToolStripComboBox = new ToolStripComboBox();
        this.typeComboBoxToolStripComboBox = new ToolStripComboBox();
        this.previousWeekButton = new ToolStripButton();
        this.thisWeekButton = new ToolStripButton();
        this.summaryYearCalendar = new DateTimePicker();
        this.mainPanel = new Panel();
        this.scheduleTypeToolStrip.SuspendLayout();
        this.SuspendLayout();
        // 
        // scheduleTypeToolStrip
        // 
        this.scheduleTypeToolStrip.Items.AddRange(new ToolStripItem[] {
            this.scheduleComboBoxToolStripComboBox,
            this.typeComboBoxToolStripComboBox,
            this.previousWeekButton,
            this.thisWeekButton});
        resources.ApplyResources(this.scheduleTypeToolStrip, "scheduleTypeToolStrip");
        this.scheduleTypeToolStrip.Name = "scheduleTypeToolStrip";
        // 
        // scheduleComboBoxToolStripComboBox
        // 
        this.scheduleComboBoxToolStripComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.scheduleComboBoxToolStripComboBox.Name = "scheduleComboBoxToolStripComboBox";
        resources.ApplyResources(this.scheduleComboBoxToolStripComboBox, "scheduleComboBoxToolStripComboBox");
        this.scheduleComboBoxToolStripComboBox.SelectedIndexChanged += new EventHandler(this.scheduleComboBoxToolStripComboBox_SelectedIndexChanged);
        // 
        // typeComboBoxToolStripComboBox
        // 
        this.typeComboBoxToolStripComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.typeComboBoxToolStripComboBox.Name = "typeComboBoxToolStripComboBox";
        resources.ApplyResources(this.typeComboBoxToolStripComboBox, "typeComboBoxToolStripComboBox");
        this.typeComboBoxToolStripComboBox.SelectedIndexChanged += new EventHandler(this.typeComboBoxToolStripComboBox_SelectedIndexChanged);
        // 
        // previousWeekButton
        // 
        this.previousWeekButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
        resources.ApplyResources(this.previousWeekButton, "previousWeekButton");
        this.previousWeekButton.Name = "previousWeekButton";
        this.previousWeekButton.Click += new EventHandler(this.previousWeekButton_Click);
        // 
        // thisWeekButton
        // 
        this.thisWeekButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
        resources.ApplyResources(this.thisWeekButton, "thisWeekButton");
        this.thisWeekButton.Name = "thisWeekButton";
        this.thisWeekButton.Click += new EventHandler(this.thisWeekButton_Click);
        // 
        // summaryYearCalendar
        // 
        this.summaryYearCalendar.Format = DateTimePickerFormat.Short;
        resources.ApplyResources(this.summaryYearCalendar, "summaryYearCalendar");
        this.summaryYearCalendar.Name = "summaryYearCalendar";
        this.summaryYearCalendar.ValueChanged += new EventHandler(this.summaryYearCalendar_ValueChanged);
        // 
        // mainPanel
        // 
        resources.ApplyResources(this.mainPanel, "mainPanel");
        this.mainPanel.Name = "mainPanel";
        // 
        // TimelineForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.mainPanel);
        this.Controls.Add(this.summaryYearCalendar);
        this.Controls.Add(this.scheduleTypeToolStrip);
        this.Name = "TimelineForm";
        this.Load += new EventHandler(this.TimelineForm_Load);
        this.scheduleTypeToolStrip.ResumeLayout(false);
        this.scheduleTypeToolStrip.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

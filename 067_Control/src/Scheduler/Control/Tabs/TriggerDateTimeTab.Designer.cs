using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Scheduler.Config;
using UdPluginApi.Framework;

namespace Scheduler.Control.Tabs {
  public class TriggerDateTimeTab : WizardUserControl {
    private IUdEnvironmentInfo _environmentInfo;
    private IContainer components;
    private TableLayoutPanel tlpMain;
    private TableLayoutPanel tlpDaysOfWeek;
    private CheckBox cbDaysOfWeekSunday;
    private CheckBox cbDaysOfWeekMonday;
    private CheckBox cbDaysOfWeekTuesday;
    private CheckBox cbDaysOfWeekWednesday;
    private CheckBox cbDaysOfWeekThursday;
    private CheckBox cbDaysOfWeekFriday;
    private CheckBox cbDaysOfWeekSaturday;
    private CheckBox cbMonthsJanuary;
    private CheckBox cbMonthsFebruary;
    private CheckBox cbMonthsMarch;
    private CheckBox cbMonthsApril;
    private CheckBox cbMonthsMay;
    private CheckBox cbMonthsJune;
    private CheckBox cbMonthsJuly;
    private CheckBox cbMonthsAugust;
    private CheckBox cbMonthsSeptember;
    private CheckBox cbMonthsOktober;
    private CheckBox cbMonthsNovember;
    private CheckBox cbMonthsDecember;
    private CheckBox cbDaysOfMonthFirst;
    private CheckBox cbDaysOfMonthSecond;
    private CheckBox cbDaysOfMonthThird;
    private CheckBox cbDaysOfMonthFourth;
    private CheckBox cbDaysOfMonthFifth;
    private CheckBox cbDaysOfMonthSixth;
    private CheckBox cbDaysOfMonthSeventh;
    private CheckBox cbDaysOfMonthEighth;
    private CheckBox cbDaysOfMonthNinth;
    private CheckBox cbDaysOfMonthTenth;
    private CheckBox cbDaysOfMonthEleventh;
    private CheckBox cbDaysOfMonthTwelfth;
    private CheckBox cbDaysOfMonthThirteenth;
    private CheckBox cbDaysOfMonthFourteenth;
    private CheckBox cbDaysOfMonthFifteenth;
    private CheckBox cbDaysOfMonthSixteenth;
    private CheckBox cbDaysOfMonthSeventeenth;
    private CheckBox cbDaysOfMonthEighteenth;
    private CheckBox cbDaysOfMonthNineteenth;
    private CheckBox cbDaysOfMonthTwentieth;
    private CheckBox cbDaysOfMonthTwentyfirst;
    private CheckBox cbDaysOfMonthTwentysecond;
    private CheckBox cbDaysOfMonthTwentythird;
    private CheckBox cbDaysOfMonthTwentyfourth;
    private CheckBox cbDaysOfMonthTwentyfifth;
    private CheckBox cbDaysOfMonthTwentysixth;
    private CheckBox cbDaysOfMonthTwentyseventh;
    private CheckBox cbDaysOfMonthTwentyeighth;
    private CheckBox cbDaysOfMonthTwentyninth;
    private CheckBox cbDaysOfMonthThirtieth;
    private CheckBox cbDaysOfMonthThirtyfirst;
    private Label lblMonths;
    private TableLayoutPanel tlpMonths;
    private CheckBox cbMonthsAllSelection;
    private Label lblDaysOfMonth;
    private Label lblDaysOfWeek;
    private TableLayoutPanel tlpDaysOfMonth;
    private CheckBox cbDaysOfMonthNoSelection;
    private FlowLayoutPanel flpMain;
    private CheckBox cbEnableEndDate;
    private DateTimePicker dtpEndDate;
    private DateTimePicker dtpEndDateTime;
    private FlowLayoutPanel flpStartDate;
    private Label lblStartDate;
    private DateTimePicker dtpStartDate;
    private DateTimePicker dtpStartDateTime;
    private FlowLayoutPanel flpType;
    private Label lblType;
    private RadioButton rbTypeOnce;
    private RadioButton rbTypeDaily;
    private RadioButton rbTypeWeekly;
    private RadioButton rbTypeMonthly;
    private FlowLayoutPanel flpDate;
    private ToolTip toolTip;
    private ErrorProvider errorProvider;
    private CheckBox cbDaysOfMonthAllSelection;
    private CheckBox cbDaysOfWeekAllSelection;
    public TriggerDateTimeTab() {
      InitializeComponent();
      toolTip.SetToolTip(rbTypeOnce, LocalizedResources.GetText56());
      toolTip.SetToolTip(rbTypeDaily, LocalizedResources.GetText45());
      toolTip.SetToolTip(rbTypeMonthly, LocalizedResources.GetText53());
      toolTip.SetToolTip(rbTypeWeekly, LocalizedResources.GetText62());
    }

    public void Init(IUdEnvironmentInfo environmentInfo) {
      _environmentInfo = environmentInfo;
    }

    public override int Id {
      get { return 2; }
    }

    public override string TabName {
      get { return LocalizedResources.GetText61(); }
    }

    internal TaskData GetTaskData() {
      return GetTag() as TaskData;
    }

    internal Trigger GetCurrentTrigger() {
      return GetTaskData().TriggerList[0];
    }

    public override bool CanMoveForward() {
      ResetErrorProvider();

      if (GetCurrentTrigger().Type == TriggerType.Weekly && !IsAnyWeekDaySelected()) {
        errorProvider.SetError(lblDaysOfWeek, LocalizedResources.GetText48());
        return false;
      }

      if (GetCurrentTrigger().Type == TriggerType.Monthly) {
        bool noError = true;
        if (!IsAnyMonthSelected()) {
          errorProvider.SetError(lblMonths, LocalizedResources.GetText54());
          noError = false;
        }
        if (!IsAnyDayofMonthSelected()) {
          errorProvider.SetError(lblDaysOfMonth, LocalizedResources.GetText47());
          noError = false;
        }
        if (!noError) {
          return false;
        }
      }
      if (cbEnableEndDate.Checked) {
        DateTime startDate = dtpStartDate.Value.Date.Add(dtpStartDateTime.Value.TimeOfDay);
        DateTime endDate = dtpEndDate.Value.Date.Add(dtpEndDateTime.Value.TimeOfDay);
        if (startDate > endDate) {
          errorProvider.SetError(dtpEndDateTime, LocalizedResources.GetText49());
          return false;
        }
      }

      return true;
    }

    public override void OnMoveForward() {
      SaveState();
      
      var startDate = dtpStartDate.Value.Date.Add(dtpStartDateTime.Value.TimeOfDay);
      GetCurrentTrigger().StartDate = startDate.ToUniversalTime();

      if (cbEnableEndDate.Checked) {
        var endDate = dtpEndDate.Value.Date.Add(dtpEndDateTime.Value.TimeOfDay);
        GetCurrentTrigger().EndDate = endDate.ToUniversalTime();
      } else {
        GetCurrentTrigger().EndDate = GetCurrentTrigger().StartDate;
      }

      GetCurrentTrigger().EnabledEndDate = cbEnableEndDate.Checked;

      GetCurrentTrigger().ScheduleByDaysOfWeek.Clear();
      foreach (var control in tlpDaysOfWeek.Controls) {
        var cb = (CheckBox) control;
        if (cb.Checked) {
          var id = Convert.ToInt32(cb.Tag);
          GetCurrentTrigger().ScheduleByDaysOfWeek.Add(id);
        }
      }

      GetCurrentTrigger().ScheduleByMonths.Clear();
      foreach (var control in tlpMonths.Controls) {
        var cb = (CheckBox) control;
        if (cb.Checked) {
          var id = Convert.ToInt32(cb.Tag);
          GetCurrentTrigger().ScheduleByMonths.Add(id);
        }
      }

      GetCurrentTrigger().ScheduleByDaysOfMonth.Clear();
      foreach (var control in tlpDaysOfMonth.Controls) {
        var cb = (CheckBox) control;
        if (cb.Checked) {
          var id = Convert.ToInt32(cb.Tag);
          GetCurrentTrigger().ScheduleByDaysOfMonth.Add(id);
        }
      }

    }

    public override void OnShowPage() {
      if (GetTaskData().TriggerList.Count == 0) {
        GetTaskData().TriggerList.Add(new Trigger(_environmentInfo.GetCurrentTime()));
      }

      // Trigger Type
      switch (GetCurrentTrigger().Type) {
        case TriggerType.OneTime:
          rbTypeOnce.Checked = true;
          break;
        case TriggerType.Daily:
          rbTypeDaily.Checked = true;
          break;
        case TriggerType.Monthly:
          rbTypeMonthly.Checked = true;
          break;
        case TriggerType.Weekly:
          rbTypeWeekly.Checked = true;
          break;
        default:
          rbTypeOnce.Checked = true;
          break;
      }

      InitDateTimeControls();

      // Startzeit
      dtpStartDate.Value = GetCurrentTrigger().StartDate.ToLocalTime();
      dtpStartDateTime.Value = GetCurrentTrigger().StartDate.ToLocalTime();

      // Endzeit
      if (GetCurrentTrigger().EnabledEndDate) {
        cbEnableEndDate.Checked = true;
        dtpEndDate.Value = GetCurrentTrigger().EndDate.ToLocalTime();
        dtpEndDateTime.Value = GetCurrentTrigger().EndDate.ToLocalTime();
      } else {
        cbEnableEndDate.Checked = false;
      }

      // Wochentage
      foreach (var control in tlpDaysOfWeek.Controls) {
        var cb = (CheckBox) control;
        var id = Convert.ToInt32(cb.Tag);
        cb.Checked = GetCurrentTrigger().ScheduleByDaysOfWeek.Contains(id);
      }

      // Monate
      foreach (var control in tlpMonths.Controls) {
        var cb = (CheckBox) control;
        var id = Convert.ToInt32(cb.Tag);
        cb.Checked = GetCurrentTrigger().ScheduleByMonths.Contains(id);
      }

      // Tage im Monat
      foreach (var control in tlpDaysOfMonth.Controls) {
        var cb = (CheckBox) control;
        var id = Convert.ToInt32(cb.Tag);
        cb.Checked = GetCurrentTrigger().ScheduleByDaysOfMonth.Contains(id);
      }
    }

    public override bool ShouldSkipPage() {
      return GetTaskData().TaskType == TaskType.IncomingPanelConnection;
    }

    void OnCbDaysOfMonthAllSelectionCheckedChanged(object sender, EventArgs e) {
      foreach (var control in tlpDaysOfMonth.Controls) {
        var cb = (CheckBox) control;
        cb.Checked = cbDaysOfMonthAllSelection.Checked;
      }
    }

    void OnCbDaysOfWeekAllSelectionCheckedChanged(object sender, EventArgs e) {
      foreach (var control in tlpDaysOfWeek.Controls) {
        var cb = (CheckBox) control;
        cb.Checked = cbDaysOfWeekAllSelection.Checked;
      }
    }

    void OnCbMonthsAllSelectionCheckedChanged(object sender, EventArgs e) {
      foreach (var control in tlpMonths.Controls) {
        var cb = (CheckBox) control;
        cb.Checked = cbMonthsAllSelection.Checked;
      }
    }

    void EnableEndDatePicker(object sender, EventArgs e) {
      dtpEndDate.Enabled = cbEnableEndDate.Checked;
      dtpEndDateTime.Enabled = cbEnableEndDate.Checked;
      if (!cbEnableEndDate.Checked) {
        dtpEndDate.Value = dtpStartDate.Value;
        dtpEndDateTime.Value = dtpStartDateTime.Value;
      }
    }

    void ResetErrorProvider() {
      errorProvider.SetError(lblDaysOfWeek, string.Empty);
      errorProvider.SetError(lblMonths, string.Empty);
      errorProvider.SetError(lblDaysOfMonth, string.Empty);
      errorProvider.SetError(dtpEndDateTime, string.Empty);
    }

    void InitDateTimeControls() {
      dtpStartDate.Enabled = true;
      dtpStartDateTime.Enabled = true;

      // Tage im Monat
      tlpDaysOfMonth.Enabled = (GetCurrentTrigger().Type == TriggerType.Monthly);
      cbDaysOfMonthAllSelection.Enabled = (GetCurrentTrigger().Type == TriggerType.Monthly);
      if (!cbDaysOfMonthAllSelection.Enabled) {
        cbDaysOfMonthAllSelection.Checked = false;
        OnCbDaysOfMonthAllSelectionCheckedChanged(this, EventArgs.Empty);
      }

      // Wochentage
      tlpDaysOfWeek.Enabled = (GetCurrentTrigger().Type == TriggerType.Weekly);
      cbDaysOfWeekAllSelection.Enabled = (GetCurrentTrigger().Type == TriggerType.Weekly);
      if (!cbDaysOfWeekAllSelection.Enabled) {
        cbDaysOfWeekAllSelection.Checked = false;
        OnCbDaysOfWeekAllSelectionCheckedChanged(this, EventArgs.Empty);
      }

      // Monate
      tlpMonths.Enabled = (GetCurrentTrigger().Type == TriggerType.Monthly);
      cbMonthsAllSelection.Enabled = (GetCurrentTrigger().Type == TriggerType.Monthly);
      if (!cbMonthsAllSelection.Enabled) {
        cbMonthsAllSelection.Checked = false;
        OnCbMonthsAllSelectionCheckedChanged(this, EventArgs.Empty);
      }

      // Endzeit
      cbEnableEndDate.Enabled = (GetCurrentTrigger().Type != TriggerType.OneTime);
      if (GetCurrentTrigger().Type == TriggerType.OneTime) {
        cbEnableEndDate.Checked = false;
      }

      EnableEndDatePicker(this, EventArgs.Empty);
    }

    void OnRbTypeCheckedChanged(object sender, EventArgs e) {
      ResetErrorProvider();

      SaveState();
      InitDateTimeControls();
    }

    void SaveState() {
      if (rbTypeOnce.Checked) {
        GetCurrentTrigger().Type = TriggerType.OneTime;
        return;
      }

      if (rbTypeDaily.Checked) {
        GetCurrentTrigger().Type = TriggerType.Daily;
        return;
      }

      if (rbTypeMonthly.Checked) {
        GetCurrentTrigger().Type = TriggerType.Monthly;
        return;
      }

      if (rbTypeWeekly.Checked == true) {
        GetCurrentTrigger().Type = TriggerType.Weekly;
      }
    }

    bool IsAnyWeekDaySelected() {
      foreach (var control in tlpDaysOfWeek.Controls) {
        var cb = (CheckBox) control;
        if (cb.Checked) {
          return true;
        }
      }
      return false;
    }

    bool IsAnyDayofMonthSelected() {
      foreach (var control in tlpDaysOfMonth.Controls) {
        var cb = (CheckBox) control;
        if (cb.Checked) {
          return true;
        }
      }
      return false;
    }

    bool IsAnyMonthSelected() {
      foreach (var control in tlpMonths.Controls) {
        var cb = (CheckBox) control;
        if (cb.Checked) {
          return true;
        }
      }
      return false;
    }

    #region Component-Designer-generierter Code

    /// <summary>
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Erforderliche Methode für die Designerunterstützung.
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TriggerDateTimeTab));
      this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
      this.cbDaysOfMonthAllSelection = new System.Windows.Forms.CheckBox();
      this.cbMonthsAllSelection = new System.Windows.Forms.CheckBox();
      this.tlpDaysOfMonth = new System.Windows.Forms.TableLayoutPanel();
      this.cbDaysOfMonthFirst = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthSecond = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthThird = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthFourth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthFifth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthSixth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthSeventh = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthEighth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthNinth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthTenth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthEleventh = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthTwelfth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthThirteenth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthFourteenth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthFifteenth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthSixteenth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthSeventeenth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthEighteenth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthNineteenth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthTwentieth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthTwentyfirst = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthTwentysecond = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthTwentythird = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthTwentyfourth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthTwentyfifth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthTwentysixth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthTwentyseventh = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthTwentyeighth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthTwentyninth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthThirtieth = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthThirtyfirst = new System.Windows.Forms.CheckBox();
      this.cbDaysOfMonthNoSelection = new System.Windows.Forms.CheckBox();
      this.lblDaysOfMonth = new System.Windows.Forms.Label();
      this.tlpMonths = new System.Windows.Forms.TableLayoutPanel();
      this.cbMonthsJanuary = new System.Windows.Forms.CheckBox();
      this.cbMonthsFebruary = new System.Windows.Forms.CheckBox();
      this.cbMonthsMarch = new System.Windows.Forms.CheckBox();
      this.cbMonthsApril = new System.Windows.Forms.CheckBox();
      this.cbMonthsMay = new System.Windows.Forms.CheckBox();
      this.cbMonthsJune = new System.Windows.Forms.CheckBox();
      this.cbMonthsJuly = new System.Windows.Forms.CheckBox();
      this.cbMonthsAugust = new System.Windows.Forms.CheckBox();
      this.cbMonthsSeptember = new System.Windows.Forms.CheckBox();
      this.cbMonthsOktober = new System.Windows.Forms.CheckBox();
      this.cbMonthsNovember = new System.Windows.Forms.CheckBox();
      this.cbMonthsDecember = new System.Windows.Forms.CheckBox();
      this.lblMonths = new System.Windows.Forms.Label();
      this.tlpDaysOfWeek = new System.Windows.Forms.TableLayoutPanel();
      this.cbDaysOfWeekMonday = new System.Windows.Forms.CheckBox();
      this.cbDaysOfWeekTuesday = new System.Windows.Forms.CheckBox();
      this.cbDaysOfWeekWednesday = new System.Windows.Forms.CheckBox();
      this.cbDaysOfWeekThursday = new System.Windows.Forms.CheckBox();
      this.cbDaysOfWeekFriday = new System.Windows.Forms.CheckBox();
      this.cbDaysOfWeekSaturday = new System.Windows.Forms.CheckBox();
      this.cbDaysOfWeekSunday = new System.Windows.Forms.CheckBox();
      this.lblDaysOfWeek = new System.Windows.Forms.Label();
      this.flpMain = new System.Windows.Forms.FlowLayoutPanel();
      this.flpStartDate = new System.Windows.Forms.FlowLayoutPanel();
      this.flpType = new System.Windows.Forms.FlowLayoutPanel();
      this.lblType = new System.Windows.Forms.Label();
      this.rbTypeOnce = new System.Windows.Forms.RadioButton();
      this.rbTypeDaily = new System.Windows.Forms.RadioButton();
      this.rbTypeWeekly = new System.Windows.Forms.RadioButton();
      this.rbTypeMonthly = new System.Windows.Forms.RadioButton();
      this.flpDate = new System.Windows.Forms.FlowLayoutPanel();
      this.lblStartDate = new System.Windows.Forms.Label();
      this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
      this.dtpStartDateTime = new System.Windows.Forms.DateTimePicker();
      this.cbEnableEndDate = new System.Windows.Forms.CheckBox();
      this.dtpEndDate = new System.Windows.Forms.DateTimePicker();
      this.dtpEndDateTime = new System.Windows.Forms.DateTimePicker();
      this.cbDaysOfWeekAllSelection = new System.Windows.Forms.CheckBox();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.tlpMain.SuspendLayout();
      this.tlpDaysOfMonth.SuspendLayout();
      this.tlpMonths.SuspendLayout();
      this.tlpDaysOfWeek.SuspendLayout();
      this.flpStartDate.SuspendLayout();
      this.flpType.SuspendLayout();
      this.flpDate.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // tlpMain
      // 
      resources.ApplyResources(this.tlpMain, "tlpMain");
      this.tlpMain.Controls.Add(this.cbDaysOfMonthAllSelection, 1, 7);
      this.tlpMain.Controls.Add(this.cbMonthsAllSelection, 1, 5);
      this.tlpMain.Controls.Add(this.tlpDaysOfMonth, 0, 8);
      this.tlpMain.Controls.Add(this.lblDaysOfMonth, 0, 7);
      this.tlpMain.Controls.Add(this.tlpMonths, 0, 6);
      this.tlpMain.Controls.Add(this.lblMonths, 0, 5);
      this.tlpMain.Controls.Add(this.tlpDaysOfWeek, 0, 3);
      this.tlpMain.Controls.Add(this.lblDaysOfWeek, 0, 2);
      this.tlpMain.Controls.Add(this.flpMain, 0, 1);
      this.tlpMain.Controls.Add(this.flpStartDate, 0, 0);
      this.tlpMain.Controls.Add(this.cbDaysOfWeekAllSelection, 1, 2);
      this.tlpMain.Name = "tlpMain";
      // 
      // cbDaysOfMonthAllSelection
      // 
      resources.ApplyResources(this.cbDaysOfMonthAllSelection, "cbDaysOfMonthAllSelection");
      this.cbDaysOfMonthAllSelection.Name = "cbDaysOfMonthAllSelection";
      this.cbDaysOfMonthAllSelection.UseVisualStyleBackColor = true;
      this.cbDaysOfMonthAllSelection.CheckedChanged += new System.EventHandler(this.OnCbDaysOfMonthAllSelectionCheckedChanged);
      // 
      // cbMonthsAllSelection
      // 
      resources.ApplyResources(this.cbMonthsAllSelection, "cbMonthsAllSelection");
      this.cbMonthsAllSelection.Name = "cbMonthsAllSelection";
      this.cbMonthsAllSelection.UseVisualStyleBackColor = true;
      this.cbMonthsAllSelection.CheckedChanged += new System.EventHandler(this.OnCbMonthsAllSelectionCheckedChanged);
      // 
      // tlpDaysOfMonth
      // 
      resources.ApplyResources(this.tlpDaysOfMonth, "tlpDaysOfMonth");
      this.tlpMain.SetColumnSpan(this.tlpDaysOfMonth, 2);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthThirtieth, 1, 4);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthTwentyninth, 0, 4);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthNoSelection, 3, 4);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthThirtyfirst, 2, 4);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthTwentyfourth, 2, 3);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthTwentythird, 1, 3);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthTwentysecond, 0, 3);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthTwentyfifth, 3, 3);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthTwentyeighth, 6, 3);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthTwentyseventh, 5, 3);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthTwentysixth, 4, 3);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthSeventeenth, 2, 2);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthTwentyfirst, 6, 2);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthTwentieth, 5, 2);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthThird, 2, 0);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthSecond, 1, 0);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthFirst, 0, 0);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthFourth, 3, 0);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthFifth, 4, 0);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthSixth, 5, 0);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthSeventh, 6, 0);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthNinth, 1, 1);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthEighth, 0, 1);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthTenth, 2, 1);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthEleventh, 3, 1);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthTwelfth, 4, 1);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthThirteenth, 5, 1);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthFourteenth, 6, 1);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthNineteenth, 4, 2);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthFifteenth, 0, 2);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthEighteenth, 3, 2);
      this.tlpDaysOfMonth.Controls.Add(this.cbDaysOfMonthSixteenth, 1, 2);
      this.tlpDaysOfMonth.Name = "tlpDaysOfMonth";
      // 
      // cbDaysOfMonthFirst
      // 
      resources.ApplyResources(this.cbDaysOfMonthFirst, "cbDaysOfMonthFirst");
      this.cbDaysOfMonthFirst.Name = "cbDaysOfMonthFirst";
      this.cbDaysOfMonthFirst.Tag = "1";
      this.cbDaysOfMonthFirst.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthSecond
      // 
      resources.ApplyResources(this.cbDaysOfMonthSecond, "cbDaysOfMonthSecond");
      this.cbDaysOfMonthSecond.Name = "cbDaysOfMonthSecond";
      this.cbDaysOfMonthSecond.Tag = "2";
      this.cbDaysOfMonthSecond.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthThird
      // 
      resources.ApplyResources(this.cbDaysOfMonthThird, "cbDaysOfMonthThird");
      this.cbDaysOfMonthThird.Name = "cbDaysOfMonthThird";
      this.cbDaysOfMonthThird.Tag = "3";
      this.cbDaysOfMonthThird.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthFourth
      // 
      resources.ApplyResources(this.cbDaysOfMonthFourth, "cbDaysOfMonthFourth");
      this.cbDaysOfMonthFourth.Name = "cbDaysOfMonthFourth";
      this.cbDaysOfMonthFourth.Tag = "4";
      this.cbDaysOfMonthFourth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthFifth
      // 
      resources.ApplyResources(this.cbDaysOfMonthFifth, "cbDaysOfMonthFifth");
      this.cbDaysOfMonthFifth.Name = "cbDaysOfMonthFifth";
      this.cbDaysOfMonthFifth.Tag = "5";
      this.cbDaysOfMonthFifth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthSixth
      // 
      resources.ApplyResources(this.cbDaysOfMonthSixth, "cbDaysOfMonthSixth");
      this.cbDaysOfMonthSixth.Name = "cbDaysOfMonthSixth";
      this.cbDaysOfMonthSixth.Tag = "6";
      this.cbDaysOfMonthSixth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthSeventh
      // 
      resources.ApplyResources(this.cbDaysOfMonthSeventh, "cbDaysOfMonthSeventh");
      this.cbDaysOfMonthSeventh.Name = "cbDaysOfMonthSeventh";
      this.cbDaysOfMonthSeventh.Tag = "7";
      this.cbDaysOfMonthSeventh.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthEighth
      // 
      resources.ApplyResources(this.cbDaysOfMonthEighth, "cbDaysOfMonthEighth");
      this.cbDaysOfMonthEighth.Name = "cbDaysOfMonthEighth";
      this.cbDaysOfMonthEighth.Tag = "8";
      this.cbDaysOfMonthEighth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthNinth
      // 
      resources.ApplyResources(this.cbDaysOfMonthNinth, "cbDaysOfMonthNinth");
      this.cbDaysOfMonthNinth.Name = "cbDaysOfMonthNinth";
      this.cbDaysOfMonthNinth.Tag = "9";
      this.cbDaysOfMonthNinth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthTenth
      // 
      resources.ApplyResources(this.cbDaysOfMonthTenth, "cbDaysOfMonthTenth");
      this.cbDaysOfMonthTenth.Name = "cbDaysOfMonthTenth";
      this.cbDaysOfMonthTenth.Tag = "10";
      this.cbDaysOfMonthTenth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthEleventh
      // 
      resources.ApplyResources(this.cbDaysOfMonthEleventh, "cbDaysOfMonthEleventh");
      this.cbDaysOfMonthEleventh.Name = "cbDaysOfMonthEleventh";
      this.cbDaysOfMonthEleventh.Tag = "11";
      this.cbDaysOfMonthEleventh.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthTwelfth
      // 
      resources.ApplyResources(this.cbDaysOfMonthTwelfth, "cbDaysOfMonthTwelfth");
      this.cbDaysOfMonthTwelfth.Name = "cbDaysOfMonthTwelfth";
      this.cbDaysOfMonthTwelfth.Tag = "12";
      this.cbDaysOfMonthTwelfth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthThirteenth
      // 
      resources.ApplyResources(this.cbDaysOfMonthThirteenth, "cbDaysOfMonthThirteenth");
      this.cbDaysOfMonthThirteenth.Name = "cbDaysOfMonthThirteenth";
      this.cbDaysOfMonthThirteenth.Tag = "13";
      this.cbDaysOfMonthThirteenth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthFourteenth
      // 
      resources.ApplyResources(this.cbDaysOfMonthFourteenth, "cbDaysOfMonthFourteenth");
      this.cbDaysOfMonthFourteenth.Name = "cbDaysOfMonthFourteenth";
      this.cbDaysOfMonthFourteenth.Tag = "14";
      this.cbDaysOfMonthFourteenth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthFifteenth
      // 
      resources.ApplyResources(this.cbDaysOfMonthFifteenth, "cbDaysOfMonthFifteenth");
      this.cbDaysOfMonthFifteenth.Name = "cbDaysOfMonthFifteenth";
      this.cbDaysOfMonthFifteenth.Tag = "15";
      this.cbDaysOfMonthFifteenth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthSixteenth
      // 
      resources.ApplyResources(this.cbDaysOfMonthSixteenth, "cbDaysOfMonthSixteenth");
      this.cbDaysOfMonthSixteenth.Name = "cbDaysOfMonthSixteenth";
      this.cbDaysOfMonthSixteenth.Tag = "16";
      this.cbDaysOfMonthSixteenth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthSeventeenth
      // 
      resources.ApplyResources(this.cbDaysOfMonthSeventeenth, "cbDaysOfMonthSeventeenth");
      this.cbDaysOfMonthSeventeenth.Name = "cbDaysOfMonthSeventeenth";
      this.cbDaysOfMonthSeventeenth.Tag = "17";
      this.cbDaysOfMonthSeventeenth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthEighteenth
      // 
      resources.ApplyResources(this.cbDaysOfMonthEighteenth, "cbDaysOfMonthEighteenth");
      this.cbDaysOfMonthEighteenth.Name = "cbDaysOfMonthEighteenth";
      this.cbDaysOfMonthEighteenth.Tag = "18";
      this.cbDaysOfMonthEighteenth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthNineteenth
      // 
      resources.ApplyResources(this.cbDaysOfMonthNineteenth, "cbDaysOfMonthNineteenth");
      this.cbDaysOfMonthNineteenth.Name = "cbDaysOfMonthNineteenth";
      this.cbDaysOfMonthNineteenth.Tag = "19";
      this.cbDaysOfMonthNineteenth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthTwentieth
      // 
      resources.ApplyResources(this.cbDaysOfMonthTwentieth, "cbDaysOfMonthTwentieth");
      this.cbDaysOfMonthTwentieth.Name = "cbDaysOfMonthTwentieth";
      this.cbDaysOfMonthTwentieth.Tag = "20";
      this.cbDaysOfMonthTwentieth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthTwentyfirst
      // 
      resources.ApplyResources(this.cbDaysOfMonthTwentyfirst, "cbDaysOfMonthTwentyfirst");
      this.cbDaysOfMonthTwentyfirst.Name = "cbDaysOfMonthTwentyfirst";
      this.cbDaysOfMonthTwentyfirst.Tag = "21";
      this.cbDaysOfMonthTwentyfirst.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthTwentysecond
      // 
      resources.ApplyResources(this.cbDaysOfMonthTwentysecond, "cbDaysOfMonthTwentysecond");
      this.cbDaysOfMonthTwentysecond.Name = "cbDaysOfMonthTwentysecond";
      this.cbDaysOfMonthTwentysecond.Tag = "22";
      this.cbDaysOfMonthTwentysecond.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthTwentythird
      // 
      resources.ApplyResources(this.cbDaysOfMonthTwentythird, "cbDaysOfMonthTwentythird");
      this.cbDaysOfMonthTwentythird.Name = "cbDaysOfMonthTwentythird";
      this.cbDaysOfMonthTwentythird.Tag = "23";
      this.cbDaysOfMonthTwentythird.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthTwentyfourth
      // 
      resources.ApplyResources(this.cbDaysOfMonthTwentyfourth, "cbDaysOfMonthTwentyfourth");
      this.cbDaysOfMonthTwentyfourth.Name = "cbDaysOfMonthTwentyfourth";
      this.cbDaysOfMonthTwentyfourth.Tag = "24";
      this.cbDaysOfMonthTwentyfourth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthTwentyfifth
      // 
      resources.ApplyResources(this.cbDaysOfMonthTwentyfifth, "cbDaysOfMonthTwentyfifth");
      this.cbDaysOfMonthTwentyfifth.Name = "cbDaysOfMonthTwentyfifth";
      this.cbDaysOfMonthTwentyfifth.Tag = "25";
      this.cbDaysOfMonthTwentyfifth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthTwentysixth
      // 
      resources.ApplyResources(this.cbDaysOfMonthTwentysixth, "cbDaysOfMonthTwentysixth");
      this.cbDaysOfMonthTwentysixth.Name = "cbDaysOfMonthTwentysixth";
      this.cbDaysOfMonthTwentysixth.Tag = "26";
      this.cbDaysOfMonthTwentysixth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthTwentyseventh
      // 
      resources.ApplyResources(this.cbDaysOfMonthTwentyseventh, "cbDaysOfMonthTwentyseventh");
      this.cbDaysOfMonthTwentyseventh.Name = "cbDaysOfMonthTwentyseventh";
      this.cbDaysOfMonthTwentyseventh.Tag = "27";
      this.cbDaysOfMonthTwentyseventh.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthTwentyeighth
      // 
      resources.ApplyResources(this.cbDaysOfMonthTwentyeighth, "cbDaysOfMonthTwentyeighth");
      this.cbDaysOfMonthTwentyeighth.Name = "cbDaysOfMonthTwentyeighth";
      this.cbDaysOfMonthTwentyeighth.Tag = "28";
      this.cbDaysOfMonthTwentyeighth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthTwentyninth
      // 
      resources.ApplyResources(this.cbDaysOfMonthTwentyninth, "cbDaysOfMonthTwentyninth");
      this.cbDaysOfMonthTwentyninth.Name = "cbDaysOfMonthTwentyninth";
      this.cbDaysOfMonthTwentyninth.Tag = "29";
      this.cbDaysOfMonthTwentyninth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthThirtieth
      // 
      resources.ApplyResources(this.cbDaysOfMonthThirtieth, "cbDaysOfMonthThirtieth");
      this.cbDaysOfMonthThirtieth.Name = "cbDaysOfMonthThirtieth";
      this.cbDaysOfMonthThirtieth.Tag = "30";
      this.cbDaysOfMonthThirtieth.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthThirtyfirst
      // 
      resources.ApplyResources(this.cbDaysOfMonthThirtyfirst, "cbDaysOfMonthThirtyfirst");
      this.cbDaysOfMonthThirtyfirst.Name = "cbDaysOfMonthThirtyfirst";
      this.cbDaysOfMonthThirtyfirst.Tag = "31";
      this.cbDaysOfMonthThirtyfirst.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfMonthNoSelection
      // 
      resources.ApplyResources(this.cbDaysOfMonthNoSelection, "cbDaysOfMonthNoSelection");
      this.cbDaysOfMonthNoSelection.Name = "cbDaysOfMonthNoSelection";
      this.cbDaysOfMonthNoSelection.Tag = "0";
      this.cbDaysOfMonthNoSelection.UseVisualStyleBackColor = true;
      // 
      // lblDaysOfMonth
      // 
      resources.ApplyResources(this.lblDaysOfMonth, "lblDaysOfMonth");
      this.lblDaysOfMonth.Name = "lblDaysOfMonth";
      // 
      // tlpMonths
      // 
      resources.ApplyResources(this.tlpMonths, "tlpMonths");
      this.tlpMain.SetColumnSpan(this.tlpMonths, 2);
      this.tlpMonths.Controls.Add(this.cbMonthsMarch, 2, 0);
      this.tlpMonths.Controls.Add(this.cbMonthsFebruary, 1, 0);
      this.tlpMonths.Controls.Add(this.cbMonthsJanuary, 0, 0);
      this.tlpMonths.Controls.Add(this.cbMonthsApril, 3, 0);
      this.tlpMonths.Controls.Add(this.cbMonthsMay, 4, 0);
      this.tlpMonths.Controls.Add(this.cbMonthsJune, 6, 0);
      this.tlpMonths.Controls.Add(this.cbMonthsJuly, 0, 1);
      this.tlpMonths.Controls.Add(this.cbMonthsAugust, 1, 1);
      this.tlpMonths.Controls.Add(this.cbMonthsSeptember, 2, 1);
      this.tlpMonths.Controls.Add(this.cbMonthsOktober, 3, 1);
      this.tlpMonths.Controls.Add(this.cbMonthsNovember, 4, 1);
      this.tlpMonths.Controls.Add(this.cbMonthsDecember, 6, 1);
      this.tlpMonths.Name = "tlpMonths";
      // 
      // cbMonthsJanuary
      // 
      resources.ApplyResources(this.cbMonthsJanuary, "cbMonthsJanuary");
      this.cbMonthsJanuary.Name = "cbMonthsJanuary";
      this.cbMonthsJanuary.Tag = "1";
      this.cbMonthsJanuary.UseVisualStyleBackColor = true;
      // 
      // cbMonthsFebruary
      // 
      resources.ApplyResources(this.cbMonthsFebruary, "cbMonthsFebruary");
      this.cbMonthsFebruary.Name = "cbMonthsFebruary";
      this.cbMonthsFebruary.Tag = "2";
      this.cbMonthsFebruary.UseVisualStyleBackColor = true;
      // 
      // cbMonthsMarch
      // 
      resources.ApplyResources(this.cbMonthsMarch, "cbMonthsMarch");
      this.cbMonthsMarch.Name = "cbMonthsMarch";
      this.cbMonthsMarch.Tag = "3";
      this.cbMonthsMarch.UseVisualStyleBackColor = true;
      // 
      // cbMonthsApril
      // 
      resources.ApplyResources(this.cbMonthsApril, "cbMonthsApril");
      this.cbMonthsApril.Name = "cbMonthsApril";
      this.cbMonthsApril.Tag = "4";
      this.cbMonthsApril.UseVisualStyleBackColor = true;
      // 
      // cbMonthsMay
      // 
      resources.ApplyResources(this.cbMonthsMay, "cbMonthsMay");
      this.cbMonthsMay.Name = "cbMonthsMay";
      this.cbMonthsMay.Tag = "5";
      this.cbMonthsMay.UseVisualStyleBackColor = true;
      // 
      // cbMonthsJune
      // 
      resources.ApplyResources(this.cbMonthsJune, "cbMonthsJune");
      this.cbMonthsJune.Name = "cbMonthsJune";
      this.cbMonthsJune.Tag = "6";
      this.cbMonthsJune.UseVisualStyleBackColor = true;
      // 
      // cbMonthsJuly
      // 
      resources.ApplyResources(this.cbMonthsJuly, "cbMonthsJuly");
      this.cbMonthsJuly.Name = "cbMonthsJuly";
      this.cbMonthsJuly.Tag = "7";
      this.cbMonthsJuly.UseVisualStyleBackColor = true;
      // 
      // cbMonthsAugust
      // 
      resources.ApplyResources(this.cbMonthsAugust, "cbMonthsAugust");
      this.cbMonthsAugust.Name = "cbMonthsAugust";
      this.cbMonthsAugust.Tag = "8";
      this.cbMonthsAugust.UseVisualStyleBackColor = true;
      // 
      // cbMonthsSeptember
      // 
      resources.ApplyResources(this.cbMonthsSeptember, "cbMonthsSeptember");
      this.cbMonthsSeptember.Name = "cbMonthsSeptember";
      this.cbMonthsSeptember.Tag = "9";
      this.cbMonthsSeptember.UseVisualStyleBackColor = true;
      // 
      // cbMonthsOktober
      // 
      resources.ApplyResources(this.cbMonthsOktober, "cbMonthsOktober");
      this.cbMonthsOktober.Name = "cbMonthsOktober";
      this.cbMonthsOktober.Tag = "10";
      this.cbMonthsOktober.UseVisualStyleBackColor = true;
      // 
      // cbMonthsNovember
      // 
      resources.ApplyResources(this.cbMonthsNovember, "cbMonthsNovember");
      this.cbMonthsNovember.Name = "cbMonthsNovember";
      this.cbMonthsNovember.Tag = "11";
      this.cbMonthsNovember.UseVisualStyleBackColor = true;
      // 
      // cbMonthsDecember
      // 
      resources.ApplyResources(this.cbMonthsDecember, "cbMonthsDecember");
      this.cbMonthsDecember.Name = "cbMonthsDecember";
      this.cbMonthsDecember.Tag = "12";
      this.cbMonthsDecember.UseVisualStyleBackColor = true;
      // 
      // lblMonths
      // 
      resources.ApplyResources(this.lblMonths, "lblMonths");
      this.lblMonths.Name = "lblMonths";
      // 
      // tlpDaysOfWeek
      // 
      resources.ApplyResources(this.tlpDaysOfWeek, "tlpDaysOfWeek");
      this.tlpMain.SetColumnSpan(this.tlpDaysOfWeek, 2);
      this.tlpDaysOfWeek.Controls.Add(this.cbDaysOfWeekWednesday, 2, 0);
      this.tlpDaysOfWeek.Controls.Add(this.cbDaysOfWeekTuesday, 1, 0);
      this.tlpDaysOfWeek.Controls.Add(this.cbDaysOfWeekMonday, 0, 0);
      this.tlpDaysOfWeek.Controls.Add(this.cbDaysOfWeekThursday, 3, 0);
      this.tlpDaysOfWeek.Controls.Add(this.cbDaysOfWeekFriday, 4, 0);
      this.tlpDaysOfWeek.Controls.Add(this.cbDaysOfWeekSaturday, 5, 0);
      this.tlpDaysOfWeek.Controls.Add(this.cbDaysOfWeekSunday, 6, 0);
      this.tlpDaysOfWeek.Name = "tlpDaysOfWeek";
      // 
      // cbDaysOfWeekMonday
      // 
      resources.ApplyResources(this.cbDaysOfWeekMonday, "cbDaysOfWeekMonday");
      this.cbDaysOfWeekMonday.Name = "cbDaysOfWeekMonday";
      this.cbDaysOfWeekMonday.Tag = "1";
      this.cbDaysOfWeekMonday.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfWeekTuesday
      // 
      resources.ApplyResources(this.cbDaysOfWeekTuesday, "cbDaysOfWeekTuesday");
      this.cbDaysOfWeekTuesday.Name = "cbDaysOfWeekTuesday";
      this.cbDaysOfWeekTuesday.Tag = "2";
      this.cbDaysOfWeekTuesday.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfWeekWednesday
      // 
      resources.ApplyResources(this.cbDaysOfWeekWednesday, "cbDaysOfWeekWednesday");
      this.cbDaysOfWeekWednesday.Name = "cbDaysOfWeekWednesday";
      this.cbDaysOfWeekWednesday.Tag = "3";
      this.cbDaysOfWeekWednesday.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfWeekThursday
      // 
      resources.ApplyResources(this.cbDaysOfWeekThursday, "cbDaysOfWeekThursday");
      this.cbDaysOfWeekThursday.Name = "cbDaysOfWeekThursday";
      this.cbDaysOfWeekThursday.Tag = "4";
      this.cbDaysOfWeekThursday.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfWeekFriday
      // 
      resources.ApplyResources(this.cbDaysOfWeekFriday, "cbDaysOfWeekFriday");
      this.cbDaysOfWeekFriday.Name = "cbDaysOfWeekFriday";
      this.cbDaysOfWeekFriday.Tag = "5";
      this.cbDaysOfWeekFriday.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfWeekSaturday
      // 
      resources.ApplyResources(this.cbDaysOfWeekSaturday, "cbDaysOfWeekSaturday");
      this.cbDaysOfWeekSaturday.Name = "cbDaysOfWeekSaturday";
      this.cbDaysOfWeekSaturday.Tag = "6";
      this.cbDaysOfWeekSaturday.UseVisualStyleBackColor = true;
      // 
      // cbDaysOfWeekSunday
      // 
      resources.ApplyResources(this.cbDaysOfWeekSunday, "cbDaysOfWeekSunday");
      this.cbDaysOfWeekSunday.Name = "cbDaysOfWeekSunday";
      this.cbDaysOfWeekSunday.Tag = "7";
      this.cbDaysOfWeekSunday.UseVisualStyleBackColor = true;
      // 
      // lblDaysOfWeek
      // 
      resources.ApplyResources(this.lblDaysOfWeek, "lblDaysOfWeek");
      this.lblDaysOfWeek.Name = "lblDaysOfWeek";
      // 
      // flpMain
      // 
      resources.ApplyResources(this.flpMain, "flpMain");
      this.flpMain.Name = "flpMain";
      // 
      // flpStartDate
      // 
      resources.ApplyResources(this.flpStartDate, "flpStartDate");
      this.tlpMain.SetColumnSpan(this.flpStartDate, 2);
      this.flpStartDate.Controls.Add(this.flpType);
      this.flpStartDate.Controls.Add(this.flpDate);
      this.flpStartDate.Name = "flpStartDate";
      // 
      // flpType
      // 
      resources.ApplyResources(this.flpType, "flpType");
      this.flpType.Controls.Add(this.lblType);
      this.flpType.Controls.Add(this.rbTypeOnce);
      this.flpType.Controls.Add(this.rbTypeDaily);
      this.flpType.Controls.Add(this.rbTypeWeekly);
      this.flpType.Controls.Add(this.rbTypeMonthly);
      this.flpType.Name = "flpType";
      // 
      // lblType
      // 
      resources.ApplyResources(this.lblType, "lblType");
      this.flpType.SetFlowBreak(this.lblType, true);
      this.lblType.Name = "lblType";
      // 
      // rbTypeOnce
      // 
      resources.ApplyResources(this.rbTypeOnce, "rbTypeOnce");
      this.rbTypeOnce.Checked = true;
      this.rbTypeOnce.Name = "rbTypeOnce";
      this.rbTypeOnce.TabStop = true;
      this.rbTypeOnce.UseVisualStyleBackColor = true;
      this.rbTypeOnce.CheckedChanged += new System.EventHandler(this.OnRbTypeCheckedChanged);
      // 
      // rbTypeDaily
      // 
      resources.ApplyResources(this.rbTypeDaily, "rbTypeDaily");
      this.rbTypeDaily.Name = "rbTypeDaily";
      this.rbTypeDaily.TabStop = true;
      this.rbTypeDaily.UseVisualStyleBackColor = true;
      this.rbTypeDaily.CheckedChanged += new System.EventHandler(this.OnRbTypeCheckedChanged);
      // 
      // rbTypeWeekly
      // 
      resources.ApplyResources(this.rbTypeWeekly, "rbTypeWeekly");
      this.rbTypeWeekly.Name = "rbTypeWeekly";
      this.rbTypeWeekly.TabStop = true;
      this.rbTypeWeekly.UseVisualStyleBackColor = true;
      this.rbTypeWeekly.CheckedChanged += new System.EventHandler(this.OnRbTypeCheckedChanged);
      // 
      // rbTypeMonthly
      // 
      resources.ApplyResources(this.rbTypeMonthly, "rbTypeMonthly");
      this.rbTypeMonthly.Name = "rbTypeMonthly";
      this.rbTypeMonthly.TabStop = true;
      this.rbTypeMonthly.UseVisualStyleBackColor = true;
      this.rbTypeMonthly.CheckedChanged += new System.EventHandler(this.OnRbTypeCheckedChanged);
      // 
      // flpDate
      // 
      this.flpDate.Controls.Add(this.lblStartDate);
      this.flpDate.Controls.Add(this.dtpStartDate);
      this.flpDate.Controls.Add(this.dtpStartDateTime);
      this.flpDate.Controls.Add(this.cbEnableEndDate);
      this.flpDate.Controls.Add(this.dtpEndDate);
      this.flpDate.Controls.Add(this.dtpEndDateTime);
      resources.ApplyResources(this.flpDate, "flpDate");
      this.flpDate.Name = "flpDate";
      // 
      // lblStartDate
      // 
      resources.ApplyResources(this.lblStartDate, "lblStartDate");
      this.lblStartDate.Name = "lblStartDate";
      // 
      // dtpStartDate
      // 
      resources.ApplyResources(this.dtpStartDate, "dtpStartDate");
      this.dtpStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
      this.dtpStartDate.Name = "dtpStartDate";
      // 
      // dtpStartDateTime
      // 
      resources.ApplyResources(this.dtpStartDateTime, "dtpStartDateTime");
      this.dtpStartDateTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
      this.dtpStartDateTime.Name = "dtpStartDateTime";
      this.dtpStartDateTime.ShowUpDown = true;
      this.dtpStartDateTime.Value = new System.DateTime(2013, 1, 28, 0, 0, 0, 0);
      // 
      // cbEnableEndDate
      // 
      resources.ApplyResources(this.cbEnableEndDate, "cbEnableEndDate");
      this.cbEnableEndDate.Name = "cbEnableEndDate";
      this.cbEnableEndDate.UseVisualStyleBackColor = true;
      this.cbEnableEndDate.CheckedChanged += new System.EventHandler(this.EnableEndDatePicker);
      // 
      // dtpEndDate
      // 
      resources.ApplyResources(this.dtpEndDate, "dtpEndDate");
      this.dtpEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
      this.dtpEndDate.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
      this.dtpEndDate.Name = "dtpEndDate";
      // 
      // dtpEndDateTime
      // 
      resources.ApplyResources(this.dtpEndDateTime, "dtpEndDateTime");
      this.dtpEndDateTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
      this.dtpEndDateTime.Name = "dtpEndDateTime";
      this.dtpEndDateTime.ShowUpDown = true;
      // 
      // cbDaysOfWeekAllSelection
      // 
      resources.ApplyResources(this.cbDaysOfWeekAllSelection, "cbDaysOfWeekAllSelection");
      this.cbDaysOfWeekAllSelection.Name = "cbDaysOfWeekAllSelection";
      this.cbDaysOfWeekAllSelection.UseVisualStyleBackColor = true;
      this.cbDaysOfWeekAllSelection.CheckedChanged += new System.EventHandler(this.OnCbDaysOfWeekAllSelectionCheckedChanged);
      // 
      // errorProvider
      // 
      this.errorProvider.ContainerControl = this;
      // 
      // TriggerDateTimeTab
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tlpMain);
      this.Name = "TriggerDateTimeTab";
      this.tlpMain.ResumeLayout(false);
      this.tlpMain.PerformLayout();
      this.tlpDaysOfMonth.ResumeLayout(false);
      this.tlpDaysOfMonth.PerformLayout();
      this.tlpMonths.ResumeLayout(false);
      this.tlpMonths.PerformLayout();
      this.tlpDaysOfWeek.ResumeLayout(false);
      this.tlpDaysOfWeek.PerformLayout();
      this.flpStartDate.ResumeLayout(false);
      this.flpStartDate.PerformLayout();
      this.flpType.ResumeLayout(false);
      this.flpType.PerformLayout();
      this.flpDate.ResumeLayout(false);
      this.flpDate.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion
  }

}

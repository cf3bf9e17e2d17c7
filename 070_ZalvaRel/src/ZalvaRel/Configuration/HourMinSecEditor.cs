/*
 * Lets the user pick a duration on a dropdown form with three track bars for hours, minutes and
 * seconds. The editor constructor parses "h:m:s" strings for the minimum, maximum and default,
 * sets the track bar ranges and loads an incoming value given in seconds. Every track bar's
 * ValueChanged event rewrites the read-only text box as a zero-padded "hh:mm:ss" string. GetResult
 * turns the three bars back into total seconds, or null while the text box is empty. Closing the
 * form closes the dropdown through the stored editor service.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace ZalvaRel.Configuration
{
    /// <summary>
    /// Editor for time users for providing dropdown element to specify hour-min-sec as single mask input value
    /// </summary>
    public class HourMinSecEditor : Form
    {
        /// <summary>
        /// Parsed from defaultValue in the editor constructor and read by the click handlers that
        /// reset a bar to its default.
        /// </summary>
        private int defaultHours;
        private int defaultMinutes;
        private int defaultSeconds;
        /// <summary>
        /// Set only by the editor constructor and used only when the form closes.
        /// </summary>
        private IWindowsFormsEditorService wfes;
        private IContainer components;
        private TrackBar trackBarMinutes;
        private TextBox textBoxModel;
        private Label LabelHmax;
        private Label LabelHmin;
        private Label LabelDefaultVal;
        private Button btnOk;
        private Label ptn_hr1;
        private Label panel3;
        private Label LabelSecMin;
        private Label LabelSecDefVal;
        private Label LabelSecMax;
        private TrackBar trackBarSeconds;
        private Label panel5;
        private Label LabelHourMax;
        private Label LabelHourDefVal;
        private Label LabelHourMin;
        private TrackBar trackBarHours;
        private Label panel1;

        /// <summary>
        /// Hour min sec editor constructor
        /// </summary>
        public HourMinSecEditor()
        {
            // Builds the controls only; the defaults stay zero and no editor service is stored.
            InitializeComponent();
        }

        /// <summary>
        /// Hour min sec editor constructor
        /// </summary>
        public HourMinSecEditor(
            object value,
            object min,
            object max,
            object defaultValue,
            StringConverter typeConverter,
            IWindowsFormsEditorService fes)
        {
            this.InitializeComponent();
            // Only the text before the first ':' is kept, so a minimum of "2:30:00" gives "2".
            // That part must be an integer for Convert.ToInt32 below.
            var number = min.ToString().Split(':')[0];
            var num = max.ToString().Split(':')[0];
            var str = defaultValue.ToString();
            // defaultValue needs at least three ':'-separated integer parts, or the index or the
            // parse throws. For example, "01:15:30" gives 1, 15 and 30.
            this.defaultHours = int.Parse(str.Split(':')[0]);
            this.defaultMinutes = int.Parse(str.Split(':')[1]);
            this.defaultSeconds = int.Parse(str.Split(':')[2]);
            this.wfes = fes;
            // Without a converter, the bars keep the ranges set in InitializeComponent.
            if (typeConverter != null)
            {
                this.trackBarMinutes.Minimum = 0;
                this.trackBarMinutes.Maximum = 59;
                this.trackBarSeconds.Minimum = 0;
                this.trackBarSeconds.Maximum = 59;
                this.trackBarHours.Minimum = Convert.ToInt32(number);
                this.trackBarHours.Maximum = Convert.ToInt32(num);
            }
            // An empty value leaves the bars and the text box as InitializeComponent set them.
            if (!value.ToString().Equals(string.Empty, StringComparison.CurrentCultureIgnoreCase))
            {
                if (typeConverter != null)
                    this.textBoxModel.Text = ((string)typeConverter.ConvertTo((ITypeDescriptorContext)null, (System.Globalization.CultureInfo)null, value, typeof(string)));
                else
                    this.textBoxModel.Text = this.trackBarHours.Value.ToString("00") + ":" + this.trackBarMinutes.Value.ToString("00") + ":" + this.trackBarSeconds.Value.ToString("00") + StringResources.mp(-649237194);
                // The value is read as a count of seconds, e.g. 3725 gives 1 h 2 min 5 s. Whole
                // days are counted as hours: 90000 s gives 25 h.
                TimeSpan timeSpan = TimeSpan.FromSeconds((double)Convert.ToInt32(value));
                // Each Value must lie within the bar's Minimum and Maximum, or TrackBar throws;
                // 90000 s gives 25, which needs an hour maximum of at least 25. A changed Value
                // raises ValueChanged, which replaces the text set just above.
                this.trackBarHours.Value = (int)timeSpan.TotalHours;
                this.trackBarMinutes.Value = timeSpan.Minutes;
                this.trackBarSeconds.Value = timeSpan.Seconds;
            }
            this.LabelHmin.Text = "Hour";
            this.LabelHmax.Text = "Min";
            this.LabelDefaultVal.Text = this.defaultMinutes.ToString();
            this.LabelSecDefVal.Text = "Hour";
            this.LabelSecMax.Text = "Sec";
            this.LabelSecMin.Text = this.defaultSeconds.ToString();
            // number and num already hold only the part before ':', so this split returns them
            // unchanged.
            this.LabelHourDefVal.Text = number.Split(':')[0];
            this.LabelHourMin.Text = num.Split(':')[0];
            this.LabelHourMax.Text = this.defaultHours.ToString();
            this.btnOk.Text = ResourceStrings.ResourceText22();
        }

        /// <summary>
        /// Shared by all three bars. For example, 5, 7 and 9 give "05:07:09" followed by a resource
        /// string. Hours above 99 print three digits.
        /// </summary>
        private void trackBar_ValueChanged(object sender, EventArgs e)
        {
            this.textBoxModel.Text = this.trackBarHours.Value.ToString("00") + ":" + this.trackBarMinutes.Value.ToString("00") + ":" + this.trackBarSeconds.Value.ToString("00") + StringResources.mp(-649237194);
        }

        /// <summary>
        /// Obtain hour min sec editor result value
        /// </summary>
        public int? GetResult
        {
            get
            {
                // The result comes from the bars, not the text, so the text only decides between
                // null and a number.
                if (this.textBoxModel.Text.Equals(string.Empty, StringComparison.CurrentCultureIgnoreCase))
                    return new int?();
                // For example, 1 h 2 min 5 s gives 3725.
                return new int?((int)new TimeSpan(this.trackBarHours.Value, this.trackBarMinutes.Value, this.trackBarSeconds.Value).TotalSeconds);
            }
        }

        /// <summary>
        /// Each of these one-line handlers moves one bar to its Minimum, Maximum or stored default.
        /// The bar's ValueChanged event then refreshes the text box.
        /// </summary>
        private void LabelMin_Click(object sender, EventArgs e) => this.trackBarMinutes.Value = this.trackBarMinutes.Minimum;

        private void LabelHr_Click(object sender, EventArgs e) => this.trackBarMinutes.Value = this.trackBarMinutes.Maximum;

        /// <summary>
        /// Ends the dropdown session so the caller can read GetResult.
        /// </summary>
        private void HourMinSecEditor_FormClosed(object sender, FormClosedEventArgs e) => this.wfes.CloseDropDown();

        private void LabelMinDefaultVal_Click(object sender, EventArgs e) => this.trackBarMinutes.Value = this.defaultMinutes;

        /// <summary>
        /// The text is rebuilt explicitly because ValueChanged does not fire when a bar already
        /// holds its default.
        /// </summary>
        private void LabelDefaultVal_Click(object sender, EventArgs e)
        {
            this.trackBarMinutes.Value = this.defaultMinutes;
            this.trackBarSeconds.Value = this.defaultSeconds;
            this.trackBarHours.Value = this.defaultHours;
            this.textBoxModel.Text = this.trackBarHours.Value.ToString("00") + ":" + this.trackBarMinutes.Value.ToString("00") + ":" + this.trackBarSeconds.Value.ToString("00") + StringResources.mp(-649237194);
        }

        private void LabelSecMin_Click(object sender, EventArgs e) => this.trackBarSeconds.Value = this.trackBarSeconds.Minimum;

        private void LabelSecDefVal_Click(object sender, EventArgs e) => this.trackBarSeconds.Value = this.defaultSeconds;

        private void LabelSecMax_Click(object sender, EventArgs e) => this.trackBarSeconds.Value = this.trackBarSeconds.Maximum;

        private void LabelHourMin_Click(object sender, EventArgs e) => this.trackBarHours.Value = this.trackBarHours.Minimum;

        private void LabelHourDefVal_Click(object sender, EventArgs e) => this.trackBarHours.Value = this.defaultHours;

        private void LabelHourMax_Click(object sender, EventArgs e) => this.trackBarHours.Value = this.trackBarHours.Maximum;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wraps setup in BeginInit/EndInit and SuspendLayout/ResumeLayout so that resource values
        /// apply before layout runs and before the handlers react. The designer ranges and
        /// positions come from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            var componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(HourMinSecEditor));
            trackBarMinutes = new TrackBar();
            textBoxModel = new TextBox();
            LabelHmax = new Label();
            LabelHmin = new Label();
            LabelDefaultVal = new Label();
            btnOk = new Button();
            ptn_hr1 = new Label();
            panel3 = new Label();
            LabelSecMin = new Label();
            LabelSecDefVal = new Label();
            LabelSecMax = new Label();
            trackBarSeconds = new TrackBar();
            panel5 = new Label();
            LabelHourMax = new Label();
            LabelHourDefVal = new Label();
            LabelHourMin = new Label();
            trackBarHours = new TrackBar();
            panel1 = new Label();
            ((ISupportInitialize)trackBarMinutes).BeginInit();
            ((ISupportInitialize)trackBarSeconds).BeginInit();
            ((ISupportInitialize)trackBarHours).BeginInit();
            SuspendLayout();
            componentResourceManager.ApplyResources(trackBarMinutes, "trackBarMinutes");
            trackBarMinutes.Name = "trackBarMinutes";
            trackBarMinutes.ValueChanged += new EventHandler(trackBar_ValueChanged);
            componentResourceManager.ApplyResources(textBoxModel, "textBoxModel");
            textBoxModel.Name = "textBoxModel";
            textBoxModel.ReadOnly = true;
            componentResourceManager.ApplyResources(LabelHmax, "LabelHmax");
            LabelHmax.Cursor = Cursors.Hand;
            LabelHmax.Name = "LabelHmax";
            LabelHmax.Click += new EventHandler(LabelHr_Click);
            componentResourceManager.ApplyResources(LabelHmin, "LabelHmin");
            LabelHmin.Cursor = Cursors.Hand;
            LabelHmin.Name = "LabelHmin";
            LabelHmin.Click += new EventHandler(LabelMin_Click);
            componentResourceManager.ApplyResources(LabelDefaultVal, "LabelDefaultVal");
            LabelDefaultVal.Cursor = Cursors.Hand;
            LabelDefaultVal.Name = "LabelDefaultVal";
            LabelDefaultVal.Click += new EventHandler(LabelMinDefaultVal_Click);
            componentResourceManager.ApplyResources(btnOk, "btnOk");
            btnOk.Name = "btnOk";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(LabelDefaultVal_Click);
            componentResourceManager.ApplyResources(ptn_hr1, "ptn_hr1");
            ptn_hr1.Name = "ptn_hr1";
            componentResourceManager.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            componentResourceManager.ApplyResources(LabelSecMin, "LabelSecMin");
            LabelSecMin.Cursor = Cursors.Hand;
            LabelSecMin.Name = "LabelSecMin";
            LabelSecMin.Click += new EventHandler(LabelSecDefVal_Click);
            componentResourceManager.ApplyResources(LabelSecDefVal, "LabelSecDefVal");
            LabelSecDefVal.Cursor = Cursors.Hand;
            LabelSecDefVal.Name = "LabelSecDefVal";
            LabelSecDefVal.Click += new EventHandler(LabelSecMin_Click);
            componentResourceManager.ApplyResources(LabelSecMax, "LabelSecMax");
            LabelSecMax.Cursor = Cursors.Hand;
            LabelSecMax.Name = "LabelSecMax";
            LabelSecMax.Click += new EventHandler(LabelSecMax_Click);
            componentResourceManager.ApplyResources(trackBarSeconds, "trackBarSeconds");
            trackBarSeconds.Name = "trackBarSeconds";
            trackBarSeconds.ValueChanged += new EventHandler(trackBar_ValueChanged);
            componentResourceManager.ApplyResources(panel5, "panel5");
            panel5.Name = "panel5";
            componentResourceManager.ApplyResources(LabelHourMax, "LabelHourMax");
            LabelHourMax.Cursor = Cursors.Hand;
            LabelHourMax.Name = "LabelHourMax";
            LabelHourMax.Click += new EventHandler(LabelHourDefVal_Click);
            componentResourceManager.ApplyResources(LabelHourDefVal, "LabelHourDefVal");
            LabelHourDefVal.Cursor = Cursors.Hand;
            LabelHourDefVal.Name = "LabelHourDefVal";
            LabelHourDefVal.Click += new EventHandler(LabelHourMin_Click);
            componentResourceManager.ApplyResources(LabelHourMin, "LabelHourMin");
            LabelHourMin.Cursor = Cursors.Hand;
            LabelHourMin.Name = "LabelHourMin";
            LabelHourMin.Click += new EventHandler(LabelHourMax_Click);
            componentResourceManager.ApplyResources(trackBarHours, "trackBarHours");
            trackBarHours.Name = "trackBarHours";
            trackBarHours.ValueChanged += new EventHandler(trackBar_ValueChanged);
            componentResourceManager.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            componentResourceManager.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panel1);
            Controls.Add(panel5);
            Controls.Add(LabelHourMax);
            Controls.Add(LabelHourDefVal);
            Controls.Add(LabelHourMin);
            Controls.Add(trackBarHours);
            Controls.Add(panel3);
            Controls.Add(LabelSecMin);
            Controls.Add(LabelSecDefVal);
            Controls.Add(LabelSecMax);
            Controls.Add(trackBarSeconds);
            Controls.Add(ptn_hr1);
            Controls.Add(btnOk);
            Controls.Add(LabelDefaultVal);
            Controls.Add(LabelHmin);
            Controls.Add(LabelHmax);
            Controls.Add(textBoxModel);
            Controls.Add(trackBarMinutes);
            MaximizeBox = false;
            Name = "HourMinSecEditor";
            FormClosed += new FormClosedEventHandler(HourMinSecEditor_FormClosed);
            ((ISupportInitialize)trackBarMinutes).EndInit();
            ((ISupportInitialize)trackBarSeconds).EndInit();
            ((ISupportInitialize)trackBarHours).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

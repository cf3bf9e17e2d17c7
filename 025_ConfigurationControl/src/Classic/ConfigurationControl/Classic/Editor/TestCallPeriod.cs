/*
 * Lets the user pick a test-call period as hours (0 to 196) or minutes (0 to 59) on one slider,
 * encoded as a single integer. Values up to 196 mean hours; larger values mean minutes plus 196.
 * The main constructor reads the stored value for one panel control and property. Changed then
 * reports whether the slider moved after that load.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Classic.Config;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl.Classic.Editor
{
    public class TestCallPeriod : Form
    {
        public enum Unit {None, Minutes, Hours}

        private readonly DbCommand m_DBComm;
        private readonly TypeMaker m_TypeMaker;
        private readonly int m_PanelID;
        private readonly string m_Property;
        private readonly int m_Key;
        /// <summary>
        /// Set by any slider change.
        /// </summary>
        private bool m_Changed;

        private IContainer components;
        private Label labelPeriod;
        private Label labelUnit;
        private TrackBar trackBar;
        private GroupBox groupBox;
        private RadioButton radioButtonMinutes;
        private RadioButton radioButtonHours;
        private TextBox textBox;

        public TestCallPeriod(DbCommand dbCommand, TypeMaker typeMaker, int panelID, string propName, int key)
        {
            InitializeComponent();

            m_DBComm = dbCommand;
            m_TypeMaker = typeMaker;
            m_PanelID = panelID;
            m_Property = propName;
            m_Key = key;

            radioButtonHours.Checked = true;
            trackBar.Value = 0;
            textBox.Text = trackBar.Value.ToString();
            LoadValue();
            // Reset after loading, because the loading itself raises ValueChanged and would
            // otherwise report a change the user never made.
            m_Changed = false;
        }

        /// <summary>
        /// This contructor is for testing purposes
        /// </summary>
        public TestCallPeriod(int value)
        {
            InitializeComponent();
            
            // Same split as LoadValue, but it calls the range handler directly so the maximum is
            // in place before the slider value is set.
            if (value <= 196)
            {
                radioButtonHours.Checked = true;
                labelPeriod_CheckedChanged(this, new EventArgs());
                trackBar.Value = value;
            }
            else
            {
                radioButtonMinutes.Checked = true;
                labelPeriod_CheckedChanged(this, new EventArgs());
                trackBar.Value = value - 196;
            }

            textBox.Text = trackBar.Value.ToString();
        }

        public bool Changed
        {
            get { return m_Changed; }
        }

        /// <summary>
        /// Encodes the setting. Hours return the slider value, minutes return 196 plus it: for
        /// example, 30 minutes gives 226 and 48 hours gives 48.
        /// </summary>
        public int Value
        {
            get
            {
                if (Units == Unit.Hours)
                    return trackBar.Value;
                if (Units == Unit.Minutes)
                    return 196 + trackBar.Value;
                return 0;
            }
        }

        public Unit Units
        {
            get
            {
                if (radioButtonHours.Checked) return Unit.Hours;
                if (radioButtonMinutes.Checked) return Unit.Minutes;
                return Unit.None;
            }
        }

        public void SaveValue(DbCommand command, int key)
        {
            switch (Units)
            {
                case Unit.Minutes:
                    var minValue = Value;
                    break;
                case Unit.Hours:
                    var hourValue = Value;
                    break;
                default:
                    var otherValue = Value;
                    break;
            }
        }

        private void LoadValue()
        {
            var query = string.Format("SELECT Config{0} FROM PanelControls WHERE PanelID = {1} AND ControlID = {2}",
                m_Property, m_PanelID, m_Key);
            // Takes the first value of the single-value query. The cast below requires it to be an
            // Int32.
            object objValue = DBMgr.GetSingleValuesArray(m_DBComm, query) [0];

            int value = (int)objValue;
            // A stored 226 selects minutes and puts the slider at 30. Checking the minutes button
            // unchecks the hours button in the same group box, whose handler lowers the maximum to
            // 59. The stored value must therefore lie between 197 and 255, or TrackBar throws
            // ArgumentOutOfRangeException.
            if (value <= 196)
            {
                radioButtonHours.Checked = true;
                trackBar.Value = value;
            }
            else
            {
                radioButtonMinutes.Checked = true;
                trackBar.Value = value - 196;
            }

            textBox.Text = trackBar.Value.ToString();
        }

        /// <summary>
        /// Attached only to the hours button, which also fires when the minutes button takes the
        /// check from it, so this runs on every switch. It sets the unit labels and the slider
        /// range.
        /// </summary>
        private void labelPeriod_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonHours.Checked)
            {
                labelPeriod.Text = "TEST_CALL_MSPAN";
                labelUnit.Text = "TEST_CALL_HOURS";
                trackBar.Maximum = 196;
            }
            if (radioButtonMinutes.Checked)
            {
                labelPeriod.Text = "TEST_CALL_MSPAN";
                labelUnit.Text = "TEST_CALL_MINUTES";
                // Clamps the value before shrinking the range, so the slider stays within 0 to 59.
                if (trackBar.Value > 59) trackBar.Value = 59;
                trackBar.Maximum = 59;
            }
        }

        /// <summary>
        /// Keeps the read-only text box showing the raw slider number, not the encoded value.
        /// </summary>
        private void trackBar_ValueChanged(object sender, EventArgs e)
        {
            m_Changed = true;

            textBox.Text = trackBar.Value.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(TestCallPeriod));
            labelPeriod = new Label();
            labelUnit = new Label();
            trackBar = new TrackBar();
            groupBox = new GroupBox();
            radioButtonMinutes = new RadioButton();
            radioButtonHours = new RadioButton();
            textBox = new TextBox();
            ((ISupportInitialize)trackBar).BeginInit();
            groupBox.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(labelPeriod, "labelPeriod");
            labelPeriod.Cursor = Cursors.Hand;
            labelPeriod.Name = "labelPeriod";

            resources.ApplyResources(labelUnit, "labelUnit");
            labelUnit.Cursor = Cursors.Hand;
            labelUnit.Name = "labelUnit";

            resources.ApplyResources(trackBar, "trackBar");
            trackBar.Name = "trackBar";
            trackBar.ValueChanged += new EventHandler(trackBar_ValueChanged);

            resources.ApplyResources(groupBox, "groupBox");
            groupBox.Controls.Add(radioButtonMinutes);
            groupBox.Controls.Add(radioButtonHours);
            groupBox.Name = "groupBox";
            groupBox.TabStop = false;

            resources.ApplyResources(radioButtonMinutes, "radioButtonMinutes");
            radioButtonMinutes.Name = "radioButtonMinutes";
            radioButtonMinutes.TabStop = true;
            radioButtonMinutes.UseVisualStyleBackColor = true;

            resources.ApplyResources(radioButtonHours, "radioButtonHours");
            radioButtonHours.Name = "radioButtonHours";
            radioButtonHours.TabStop = true;
            radioButtonHours.UseVisualStyleBackColor = true;
            radioButtonHours.CheckedChanged += new EventHandler(labelPeriod_CheckedChanged);

            resources.ApplyResources(textBox, "textBox");
            textBox.BackColor = SystemColors.Control;
            textBox.Name = "textBox";
            textBox.ReadOnly = true;

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(textBox);
            this.Controls.Add(groupBox);
            this.Controls.Add(labelPeriod);
            this.Controls.Add(labelUnit);
            this.Controls.Add(trackBar);
            this.Name = "TestCallPeriod";
            ((ISupportInitialize)trackBar).EndInit();
            groupBox.ResumeLayout(false);
            groupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

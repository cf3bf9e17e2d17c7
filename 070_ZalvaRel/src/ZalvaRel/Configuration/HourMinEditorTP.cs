/*
 * Provides a form, opened through a Windows Forms editor service, for picking a duration stored as
 * a total number of minutes using an hour trackbar and a minute trackbar. The constructor reads
 * the hour bounds and an "H:M" default, loads the current value into both trackbars and labels the
 * ends of each range. Every trackbar change rewrites the read-only result text. Clickable labels
 * and a button move a trackbar to its minimum, maximum or default. GetResult turns the trackbars
 * back into minutes, and closing the form closes the editor's drop-down.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ZalvaRel.Configuration
{
    public class HourMinEditorTP : Form
    {
        /// <summary>
        /// Minute and hour parts of the "H:M" default, used by the default label and button
        /// handlers.
        /// </summary>
        private int defaultMinute;

        private int defaultHour;

        private IWindowsFormsEditorService editorService;

        private IContainer components;

        private TrackBar tbHour;

        private TextBox txtResult;

        private Label lblMaxHour;

        private Label lblMinHour;

        private Label lblDefaultHour;

        private Button btnDefaultTime;

        private Label label1;

        private Label label2;

        private Label lblDefaultMinute;

        private Label lblMinMinute;

        private Label lblMaxMinute;

        private TrackBar tbMinute;

        public HourMinEditorTP()
        {
            InitializeComponent();
        }

        public HourMinEditorTP(object value, object min, object max, object defaultValue, StringConverter typeConverter, IWindowsFormsEditorService fes)
        {
            InitializeComponent();
            // Only the part before the colon is kept, so min and max bound the hours, while
            // minutes get a fixed 0 to 59 range below.
            string minHour = min.ToString().Split(':')[0];
            string maxHour = max.ToString().Split(':')[0];
            string defaultText = defaultValue.ToString();
            defaultMinute = int.Parse(defaultText.Split(':')[1]);
            defaultHour = int.Parse(defaultText.Split(':')[0]);
            editorService = fes;
            // The ranges are set before Value below because a TrackBar rejects any value outside
            // Minimum to Maximum. With a null converter, the ranges from InitializeComponent stay.
            if (typeConverter != null)
            {
                tbHour.Minimum = Convert.ToInt32(minHour);
                tbHour.Maximum = Convert.ToInt32(maxHour);
                tbMinute.Minimum = 0;
                tbMinute.Maximum = 59;
            }
            // value is a total of minutes, so 135 gives hour 2 and minute 15, shown as "2:15".
            // "#0" does not pad, so 125 shows "2:5". An empty value leaves the text empty.
            if (!value.ToString().Equals(string.Empty, StringComparison.CurrentCultureIgnoreCase))
            {
                tbHour.Value = Convert.ToInt32(value) / 60;
                tbMinute.Value = Convert.ToInt32(value) % 60;
                txtResult.Text = tbHour.Value.ToString("#0") + ":" + tbMinute.Value.ToString("#0");
            }
            lblMinHour.Text = minHour.Split(':')[0];
            lblMaxHour.Text = maxHour.Split(':')[0];
            lblDefaultHour.Text = defaultHour.ToString();
            lblMinMinute.Text = "00";
            lblMaxMinute.Text = "59";
            lblDefaultMinute.Text = defaultMinute.ToString();
        }

        private void TrackBar_ValueChanged(object sender, EventArgs e)
        {
            txtResult.Text = tbHour.Value.ToString("#0") + ":" + tbMinute.Value.ToString("#0");
        }

        /// <summary>
        /// Null while the text is empty, meaning no starting value was given and no trackbar has
        /// changed yet. Otherwise 2 hours and 15 minutes give 135.
        /// </summary>
        public int? GetResult
        {
            get
            {
                if (txtResult.Text.Equals(string.Empty, StringComparison.CurrentCultureIgnoreCase))
                {
                    return null;
                }
                return tbHour.Value * 60 + tbMinute.Value;
            }
        }

        private void lblMinHour_Click(object sender, EventArgs e)
        {
            tbHour.Value = tbHour.Minimum;
        }

        private void lblMaxHour_Click(object sender, EventArgs e)
        {
            tbHour.Value = tbHour.Maximum;
        }

        private void HourMinEditorTP_FormClosed(object sender, FormClosedEventArgs e)
        {
            editorService.CloseDropDown();
        }

        private void lblDefaultHour_Click(object sender, EventArgs e)
        {
            tbHour.Value = defaultHour;
        }

        /// <summary>
        /// The text is also set here because a TrackBar raises ValueChanged only when its value
        /// differs, so trackbars already at the default would leave the text empty.
        /// </summary>
        private void btnDefaultTime_Click(object sender, EventArgs e)
        {
            tbHour.Value = defaultHour;
            tbMinute.Value = defaultMinute;
            txtResult.Text = tbHour.Value.ToString("#0") + ":" + tbMinute.Value.ToString("#0");
        }

        private void lblMinMinute_Click(object sender, EventArgs e)
        {
            tbMinute.Value = tbMinute.Minimum;
        }

        private void lblDefaultMinute_Click(object sender, EventArgs e)
        {
            tbMinute.Value = defaultMinute;
        }

        private void lblMaxMinute_Click(object sender, EventArgs e)
        {
            tbMinute.Value = tbMinute.Maximum;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HourMinEditorTP));
            tbHour = new System.Windows.Forms.TrackBar();
            txtResult = new System.Windows.Forms.TextBox();
            lblMaxHour = new System.Windows.Forms.Label();
            lblMinHour = new System.Windows.Forms.Label();
            lblDefaultHour = new System.Windows.Forms.Label();
            btnDefaultTime = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            lblDefaultMinute = new System.Windows.Forms.Label();
            lblMinMinute = new System.Windows.Forms.Label();
            lblMaxMinute = new System.Windows.Forms.Label();
            tbMinute = new System.Windows.Forms.TrackBar();
            ((System.ComponentModel.ISupportInitialize)tbHour).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tbMinute).BeginInit();
            SuspendLayout();
            resources.ApplyResources(tbHour, "tbHour");
            tbHour.Name = "tbHour";
            tbHour.ValueChanged += new System.EventHandler(TrackBar_ValueChanged);
            resources.ApplyResources(txtResult, "txtResult");
            txtResult.Name = "txtResult";
            txtResult.ReadOnly = true;
            resources.ApplyResources(lblMaxHour, "lblMaxHour");
            lblMaxHour.Cursor = System.Windows.Forms.Cursors.Hand;
            lblMaxHour.Name = "lblMaxHour";
            lblMaxHour.Click += new System.EventHandler(lblMaxHour_Click);
            resources.ApplyResources(lblMinHour, "lblMinHour");
            lblMinHour.Cursor = System.Windows.Forms.Cursors.Hand;
            lblMinHour.Name = "lblMinHour";
            lblMinHour.Click += new System.EventHandler(lblMinHour_Click);
            resources.ApplyResources(lblDefaultHour, "lblDefaultHour");
            lblDefaultHour.Cursor = System.Windows.Forms.Cursors.Hand;
            lblDefaultHour.Name = "lblDefaultHour";
            lblDefaultHour.Click += new System.EventHandler(lblDefaultHour_Click);
            resources.ApplyResources(btnDefaultTime, "btnDefaultTime");
            btnDefaultTime.Name = "btnDefaultTime";
            btnDefaultTime.UseVisualStyleBackColor = true;
            btnDefaultTime.Click += new System.EventHandler(btnDefaultTime_Click);
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            resources.ApplyResources(lblDefaultMinute, "lblDefaultMinute");
            lblDefaultMinute.Cursor = System.Windows.Forms.Cursors.Hand;
            lblDefaultMinute.Name = "lblDefaultMinute";
            lblDefaultMinute.Click += new System.EventHandler(lblDefaultMinute_Click);
            resources.ApplyResources(lblMinMinute, "lblMinMinute");
            lblMinMinute.Cursor = System.Windows.Forms.Cursors.Hand;
            lblMinMinute.Name = "lblMinMinute";
            lblMinMinute.Click += new System.EventHandler(lblMinMinute_Click);
            resources.ApplyResources(lblMaxMinute, "lblMaxMinute");
            lblMaxMinute.Cursor = System.Windows.Forms.Cursors.Hand;
            lblMaxMinute.Name = "lblMaxMinute";
            lblMaxMinute.Click += new System.EventHandler(lblMaxMinute_Click);
            resources.ApplyResources(tbMinute, "tbMinute");
            tbMinute.Name = "tbMinute";
            tbMinute.ValueChanged += new System.EventHandler(TrackBar_ValueChanged);
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(label2);
            Controls.Add(lblDefaultMinute);
            Controls.Add(lblMinMinute);
            Controls.Add(lblMaxMinute);
            Controls.Add(tbMinute);
            Controls.Add(label1);
            Controls.Add(btnDefaultTime);
            Controls.Add(lblDefaultHour);
            Controls.Add(lblMinHour);
            Controls.Add(lblMaxHour);
            Controls.Add(txtResult);
            Controls.Add(tbHour);
            MaximizeBox = false;
            Name = "HourMinEditorTP";
            FormClosed += new System.Windows.Forms.FormClosedEventHandler(HourMinEditorTP_FormClosed);
            ((System.ComponentModel.ISupportInitialize)tbHour).EndInit();
            ((System.ComponentModel.ISupportInitialize)tbMinute).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

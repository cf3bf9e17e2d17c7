/*
 * Form shown in a property-grid drop-down that edits a duration stored as total seconds, using one
 * slider for minutes and one for seconds. The constructor splits the incoming value across the two
 * sliders. Every slider change rewrites the read-only text box. GetResult recombines the sliders
 * into seconds. Clickable labels and a button snap the sliders to their bounds or to the default,
 * and closing the form closes the editor service's drop-down.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRel.Configuration
{
    public class MinSecEditor : Form
    {
        /// <summary>
        /// Default minutes and seconds, parsed once from a "minutes:seconds" default string and
        /// reused by the reset handlers.
        /// </summary>
        private int DefSec, DefMin;
        /// <summary>
        /// Stored so that closing the form can close the drop-down; the parameterless constructor
        /// leaves it null.
        /// </summary>
        private System.Windows.Forms.Design.IWindowsFormsEditorService newds;
        private IContainer components = null;
        private TrackBar trackBar1;
        private TextBox txttime;
        private Label labelMax;
        private Label labelMin;
        private Label labelDef;
        private Button buttonDef;
        private Label label1;
        private Label label2;
        private Label label4;
        private Label label5;
        private Label label6;
        private TrackBar trackBar2;
        private Label label7;

        public MinSecEditor()
        {
            InitializeComponent();
        }

        public MinSecEditor(object value, object min, object max, object defaultValue, StringConverter typeConverter, System.Windows.Forms.Design.IWindowsFormsEditorService fes)
        {
            InitializeComponent();
            // Only the text before the first colon of min and max is kept, so both bounds are
            // whole minutes.
            var minS = min.ToString().Split(':')[0];
            var maxS = max.ToString().Split(':')[0];
            var def = defaultValue.ToString();
            // defaultValue must contain a colon with an integer on each side, otherwise int.Parse
            // or the [1] index throws.
            DefMin = int.Parse(def.Split(':')[0]);
            DefSec = int.Parse(def.Split(':')[1]);
            newds = fes;
            if (typeConverter != null)
            {

                // Ranges are set only when a converter is passed; otherwise the sliders keep the
                // ranges from the resource file.
                trackBar1.Minimum = Convert.ToInt32(minS);
                trackBar1.Maximum = Convert.ToInt32(maxS);
                trackBar2.Minimum = 0;
                trackBar2.Maximum = 59;
            }
            // An empty value leaves the text box empty, so GetResult returns null until a slider
            // changes.
            if (!value.ToString().Equals(string.Empty, StringComparison.CurrentCultureIgnoreCase))
            {
                // value is total seconds, so 125 puts 2 on the minute slider and 5 on the seconds
                // slider, shown as **02:05**. A minute count outside the slider range makes
                // TrackBar throw.
                trackBar1.Value = Convert.ToInt32(value) / 60;
                trackBar2.Value = Convert.ToInt32(value) % 60;
                if (typeConverter != null)
                    txttime.Text = "**" + trackBar1.Value.ToString("00") + ":" + trackBar2.Value.ToString("00") + "**";
                else
                    txttime.Text = "**" + trackBar1.Value.ToString("00") + ":" + trackBar2.Value.ToString("00") + "**";
            }
            labelMin.Text = minS.Split(':')[0];
            labelMax.Text = maxS.Split(':')[0];
            labelDef.Text = DefMin.ToString();
            label5.Text = "Default";
            label6.Text = "= ";
            label4.Text = DefSec.ToString();
        }

        private void TextTime(object e = null, EventArgs s = null)
        {
            txttime.Text = "**" + trackBar1.Value.ToString("00") + ":" + trackBar2.Value.ToString("00") + "**";

        }

        public int? GetResult
        {
            get
            {
                if (string.IsNullOrEmpty(txttime.Text))
                    return null;
                // Converts back to total seconds, for example 2 minutes and 5 seconds gives 125.
                return trackBar1.Value * 60 + trackBar2.Value;
            }
        }

        private void RestMin(object e, EventArgs s) => trackBar1.Value = trackBar1.Minimum;

        private void RestMax(object e, EventArgs s) => trackBar1.Value = trackBar1.Maximum;

        /// <summary>
        /// Relies on the editor service passed to the six-argument constructor.
        /// </summary>
        private void MinSecEditor_FormClosed(object e, FormClosedEventArgs s) => this.newds.CloseDropDown();

        private void RestDefMin(object e, EventArgs s) => trackBar1.Value = DefMin;

        private void RestDef(object e, EventArgs s)
        {
            trackBar1.Value = DefMin;
            trackBar2.Value = DefSec;
            // The text is written here directly because ValueChanged does not fire when both
            // sliders already hold the defaults.
            txttime.Text = "**" + trackBar1.Value.ToString("00") + ":" + trackBar2.Value.ToString("00") + "**";
        }

        private void RestSecMin(object e, EventArgs s) => trackBar2.Value = trackBar2.Minimum;

        private void RestSecDef(object e, EventArgs s) => trackBar2.Value = DefSec;

        private void RestSecMax(object e, EventArgs s) => trackBar2.Value = trackBar2.Maximum;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and applies their layout from the resource file. Both sliders redraw
        /// the text on ValueChanged. labelMin, labelMax and labelDef reset the minutes. label4,
        /// label5 and label6 set the seconds to the default, minimum and maximum. buttonDef
        /// restores both parts.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(MinSecEditor));
            trackBar1 = new TrackBar();
            txttime = new TextBox();
            labelMax = new Label();
            labelMin = new Label();
            labelDef = new Label();
            buttonDef = new Button();
            label1 = new Label();
            label2 = new Label();
            label4 = new Label();
            label5 = new Label();
            label6 = new Label();
            trackBar2 = new TrackBar();
            label7 = new Label();
            ((ISupportInitialize)trackBar1).BeginInit();
            ((ISupportInitialize)trackBar2).BeginInit();
            SuspendLayout();
            componentResourceManager.ApplyResources(trackBar1, "MinSec");
            trackBar1.Name = "MinSec";
            trackBar1.ValueChanged += TextTime;
            componentResourceManager.ApplyResources(txttime, "TextBox");
            txttime.Name = "TextBox";
            txttime.ReadOnly = true;
            componentResourceManager.ApplyResources(labelMax, "LabelMax");
            labelMax.Cursor = Cursors.Hand;
            labelMax.Name = "LabelMax";
            labelMax.Click += RestMax;
            componentResourceManager.ApplyResources(labelMin, "LabelMin");
            labelMin.Cursor = Cursors.Hand;
            labelMin.Name = "LabelMin";
            labelMin.Click += RestMin;
            componentResourceManager.ApplyResources(labelDef, "LabelDef");
            labelDef.Cursor = Cursors.Hand;
            labelDef.Name = "LabelDef";
            labelDef.Click += RestDefMin;
            componentResourceManager.ApplyResources(buttonDef, "ButtonDef");
            buttonDef.Name = "ButtonDef";
            buttonDef.UseVisualStyleBackColor = true;
            buttonDef.Click += RestDef;
            componentResourceManager.ApplyResources(label1, "Label1");
            label1.Name = "Label1";
            componentResourceManager.ApplyResources(label2, "Label2");
            label2.Name = "Label2";
            componentResourceManager.ApplyResources(label4, "Label4");
            label4.Cursor = Cursors.Hand;
            label4.Name = "Label4";
            label4.Click += RestSecDef;
            componentResourceManager.ApplyResources(label5, "Label5");
            label5.Cursor = Cursors.Hand;
            label5.Name = "Label5";
            label5.Click += RestSecMin;
            componentResourceManager.ApplyResources(label6, "Label6");
            label6.Cursor = Cursors.Hand;
            label6.Name = "Label6";
            label6.Click += RestSecMax;
            componentResourceManager.ApplyResources(trackBar2, "TracBar2");
            trackBar2.Name = "TracBar2";
            trackBar2.ValueChanged += TextTime;
            componentResourceManager.ApplyResources(label7, "Label3");
            label7.Name = "Label3";
            componentResourceManager.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(label7);
            Controls.Add(label2);
            Controls.Add(label4);
            Controls.Add(label5);
            Controls.Add(label6);
            Controls.Add(trackBar2);
            Controls.Add(label1);
            Controls.Add(buttonDef);
            Controls.Add(labelDef);
            Controls.Add(labelMin);
            Controls.Add(labelMax);
            Controls.Add(txttime);
            Controls.Add(trackBar1);
            MaximizeBox = false;
            Name = "MinSecEditor";
            FormClosed += MinSecEditor_FormClosed;
            ((ISupportInitialize)trackBar1).EndInit();
            ((ISupportInitialize)trackBar2).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

/*
 * A WinForms dialog that edits a duration, held as a whole number of minutes, with two track bars:
 * one for hours and one for minutes. The constructor takes the hour bounds and the default hours
 * and minutes from strings of the form "H:MM". It splits the incoming minute total across the two
 * sliders. Each slider change rebuilds the read-only text box, and GetResult joins the sliders
 * back into minutes, or returns null while that text is empty. Clickable labels and the button
 * move the sliders to a bound or to the default, and closing the form closes the editor service's
 * drop-down.
 */
namespace ZalvaRel.Configuration
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    /// <summary>
    /// HourMinEditor
    /// </summary>
    public class HourMinEditor : Form
    {
        /// <summary>
        /// initial minute value
        /// </summary>
        private int initialMinValue;

        /// <summary>
        /// initial hour value
        /// </summary>
        private int initialHourValue;

        /// <summary>
        /// editor service
        /// </summary>
        private IWindowsFormsEditorService editorService;

        /// <summary>
        /// required designer variable
        /// </summary>
        private IContainer components;

        /// <summary>
        /// trackBar1
        /// </summary>
        private TrackBar trackBar1;

        /// <summary>
        /// textBox1
        /// </summary>
        private TextBox textBox1;

        /// <summary>
        /// labelMax
        /// </summary>
        private Label labelMax;

        /// <summary>
        /// labelMin
        /// </summary>
        private Label labelMin;

        /// <summary>
        /// labelDefaultValue
        /// </summary>
        private Label labelDefaultValue;

        /// <summary>
        /// button1
        /// </summary>
        private Button button1;

        /// <summary>
        /// labelTitle
        /// </summary>
        private Label labelTitle;

        /// <summary>
        /// label1
        /// </summary>
        private Label label1;

        /// <summary>
        /// labelInitialValue
        /// </summary>
        private Label labelInitialValue;

        /// <summary>
        /// labelMinText
        /// </summary>
        private Label labelMinText;

        /// <summary>
        /// labelInitialText
        /// </summary>
        private Label labelInitialText;

        /// <summary>
        /// trackBar2
        /// </summary>
        private TrackBar trackBar2;

        /// <summary>
        /// label2
        /// </summary>
        private Label label2;

        /// <summary>
        /// Initializes a new instance of the <see cref="HourMinEditor" /> class.
        /// </summary>
        public HourMinEditor()
        {
            // Builds the controls only, so the slider ranges, the initial hour and minute and the
            // editor service stay at their default values.
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HourMinEditor" /> class.
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="min">min</param>
        /// <param name="max">max</param>
        /// <param name="defaultValue">default value</param>
        /// <param name="typeConverter">type converter</param>
        /// <param name="fes">windows forms editor service</param>
        public HourMinEditor(
            object value,
            object min,
            object max,
            object defaultValue,
            StringConverter typeConverter,
            IWindowsFormsEditorService fes)
        {
            this.InitializeComponent();

            // Only the text before the first colon becomes an hour bound, so a min of "2:30" gives
            // "2"; text without a colon is used whole.
            string minValue = min.ToString().Split(':')[0];
            string maxValue = max.ToString().Split(':')[0];
            string defaultValueConverted = defaultValue.ToString();
            // defaultValue needs an integer on each side of a colon. For "1:45", initialHourValue
            // is 1 and initialMinValue is 45; int.Parse throws on a non-numeric part, and a string
            // with no colon throws on the index.
            this.initialMinValue = int.Parse(defaultValueConverted.Split(':')[1]);
            this.initialHourValue = int.Parse(defaultValueConverted.Split(':')[0]);
            this.editorService = fes;

            // Without a converter, the sliders keep whatever range the form resources gave them.
            if (typeConverter != null)
            {
                this.trackBar1.Minimum = Convert.ToInt32(minValue);
                this.trackBar1.Maximum = Convert.ToInt32(maxValue);
                // Limiting minutes to 0..59 matches the % 60 split applied to the value below.
                this.trackBar2.Minimum = 0;
                this.trackBar2.Maximum = 59;
            }

            // An empty value leaves the sliders and the text box as InitializeComponent left them,
            // so GetResult can report null until a slider or the button changes the text.
            if (!value.ToString().Equals(
                string.Empty,
                StringComparison.CurrentCultureIgnoreCase))
            {
                // The value is total minutes: 135 gives hour 2 and minute 15. TrackBar throws
                // ArgumentOutOfRangeException if the hour falls outside the range set above. Each
                // assignment that changes a value also raises ValueChanged, which rewrites
                // textBox1.
                this.trackBar1.Value = Convert.ToInt32(value) / 60;
                this.trackBar2.Value = Convert.ToInt32(value) % 60;

                if (typeConverter != null)
                {
                    // The text is built in the same format the ValueChanged handlers use: hours, a
                    // separator, minutes, then a suffix, with both numbers using one format
                    // string.
                    this.textBox1.Text = this.trackBar1.Value.ToString(StringResources.mp(-649237445))
                        + StringResources.mp(-649237454)
                        + this.trackBar2.Value.ToString(StringResources.mp(-649237445))
                        + StringResources.mp(-649237431);
                }
                else
                {
                    this.textBox1.Text = this.trackBar1.Value.ToString(StringResources.mp(-649237445))
                        + StringResources.mp(-649237454)
                        + this.trackBar2.Value.ToString(StringResources.mp(-649237445))
                        + StringResources.mp(-649237431);
                }
            }

            // These labels show the hour bounds, and clicking them moves the hour slider to that
            // bound.
            this.labelMax.Text = maxValue.Split(':')[0];
            this.labelMin.Text = minValue.Split(':')[0];
            // labelDefaultValue shows the default hour and labelInitialValue shows the default
            // minute; clicking either moves its slider to that value.
            this.labelDefaultValue.Text = this.initialHourValue.ToString();
            // These two labels are wired in InitializeComponent to move the minute slider to its
            // minimum and maximum.
            this.labelMinText.Text = StringResources.mp(-649238751);
            this.labelInitialText.Text = StringResources.mp(-649237435);
            this.labelInitialValue.Text = this.initialMinValue.ToString();
        }

        /// <summary>
        /// Gets result
        /// </summary>
        public int? GetResult
        {
            get
            {
                // Empty text means no duration has been shown or chosen, and returning null lets
                // the caller tell that apart from zero minutes.
                if (this.textBox1.Text.Equals(
                    string.Empty,
                    StringComparison.CurrentCultureIgnoreCase))
                {
                    return null;
                }

                // Reverses the constructor's split: 2 hours and 15 minutes give 2 * 60 + 15 = 135.
                return this.trackBar1.Value * 60 + this.trackBar2.Value;
            }
        }

        /// <summary>
        /// trackBar1_ValueChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void TrackBar1ValueChanged(object sender, EventArgs e)
        {
            // This runs for user drags and also for programmatic assignments in the constructor
            // and click handlers, and it reads the minute slider's current value.
            this.textBox1.Text = this.trackBar1.Value.ToString(StringResources.mp(-649237445))
                        + StringResources.mp(-649237454)
                        + this.trackBar2.Value.ToString(StringResources.mp(-649237445))
                        + StringResources.mp(-649237431);
        }

        /// <summary>
        /// labelMin_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void LabelMinClick(object sender, EventArgs e)
        {
            // When the value changes, TrackBar1ValueChanged refreshes the text; if the slider is
            // already at its minimum, nothing is raised.
            this.trackBar1.Value = this.trackBar1.Minimum;
        }

        /// <summary>
        /// labelMax_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void LabelMaxClick(object sender, EventArgs e)
        {
            this.trackBar1.Value = this.trackBar1.Maximum;
        }

        /// <summary>
        /// HourMonEditor_FormClosed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void HourMonEditorFormClosed(object sender, FormClosedEventArgs e)
        {
            // The drop-down belongs to the editor service passed to the constructor, so the
            // parameterless constructor leaves nothing to close here.
            this.editorService.CloseDropDown();
        }

        /// <summary>
        /// labelDefaultValue_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void LabelDefaultValueClick(object sender, EventArgs e)
        {
            // Only the hour is reset here; the minute slider keeps its position.
            this.trackBar1.Value = this.initialHourValue;
        }

        /// <summary>
        /// button1_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Button1Click(object sender, EventArgs e)
        {
            // Both sliders return to the defaults parsed from defaultValue.
            this.trackBar1.Value = this.initialHourValue;
            this.trackBar2.Value = this.initialMinValue;
            // The text is set explicitly because ValueChanged is not raised when both sliders
            // already sit at the defaults; without this line an empty text box would stay empty.
            this.textBox1.Text = this.trackBar1.Value.ToString(StringResources.mp(-649237445))
                        + StringResources.mp(-649237454)
                        + this.trackBar2.Value.ToString(StringResources.mp(-649237445))
                        + StringResources.mp(-649237431);
        }

        /// <summary>
        /// label1_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Label1Click(object sender, EventArgs e)
        {
            // This handler is attached to labelMinText; label1 has no click handler.
            this.trackBar2.Value = this.trackBar2.Minimum;
        }

        /// <summary>
        /// labelInitialValue_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void LabelInitialValueClick(object sender, EventArgs e)
        {
            // Only the minute is reset to its default; the hour is unchanged.
            this.trackBar2.Value = this.initialMinValue;
        }

        /// <summary>
        /// label2_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Label2Click(object sender, EventArgs e)
        {
            // This handler is attached to labelInitialText; label2 has no click handler.
            this.trackBar2.Value = this.trackBar2.Maximum;
        }

        /// <summary>
        /// trackBar2_ValueChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void TrackBar2ValueChanged(object sender, EventArgs e)
        {
            // Mirrors TrackBar1ValueChanged, so a change to either slider produces the same
            // combined text.
            this.textBox1.Text = this.trackBar1.Value.ToString(StringResources.mp(-649237445))
                        + StringResources.mp(-649237454)
                        + this.trackBar2.Value.ToString(StringResources.mp(-649237445))
                        + StringResources.mp(-649237431);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose call, not from a finalizer,
            // and before the form's own cleanup runs.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify the contents of
        /// this method with the code editor
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HourMinEditor));
            this.trackBar1 = new TrackBar();
            this.textBox1 = new TextBox();
            this.labelMax = new Label();
            this.labelMin = new Label();
            this.labelDefaultValue = new Label();
            this.button1 = new Button();
            this.labelTitle = new Label();
            this.label1 = new Label();
            this.labelInitialValue = new Label();
            this.labelMinText = new Label();
            this.labelInitialText = new Label();
            this.trackBar2 = new TrackBar();
            this.label2 = new Label();
            ((ISupportInitialize)(this.trackBar1)).BeginInit();
            ((ISupportInitialize)(this.trackBar2)).BeginInit();
            this.SuspendLayout();

            resources.ApplyResources(this.trackBar1, "trackBar1");
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.ValueChanged +=
                new EventHandler(this.TrackBar1ValueChanged);

            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;

            resources.ApplyResources(this.labelMax, "labelMax");
            this.labelMax.Cursor = Cursors.Hand;
            this.labelMax.Name = "labelMax";
            this.labelMax.Click +=
                new EventHandler(this.LabelMaxClick);

            resources.ApplyResources(this.labelMin, "labelMin");
            this.labelMin.Cursor = Cursors.Hand;
            this.labelMin.Name = "labelMin";
            this.labelMin.Click +=
                new EventHandler(this.LabelMinClick);

            resources.ApplyResources(this.labelDefaultValue, "labelDefaultValue");
            this.labelDefaultValue.Cursor = Cursors.Hand;
            this.labelDefaultValue.Name = "labelDefaultValue";
            this.labelDefaultValue.Click+=
                new EventHandler(this.LabelDefaultValueClick);

            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click+=
                new EventHandler(this.Button1Click);

            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";

            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            resources.ApplyResources(this.labelInitialValue, "labelInitialValue");
            this.labelInitialValue.Cursor = Cursors.Hand;
            this.labelInitialValue.Name = "labelInitialValue";
            this.labelInitialValue.Click+=
                new EventHandler(this.LabelInitialValueClick);

            resources.ApplyResources(this.labelMinText, "labelMinText");
            this.labelMinText.Cursor = Cursors.Hand;
            this.labelMinText.Name = "labelMinText";
            this.labelMinText.Click+=
                new EventHandler(this.Label1Click);

            resources.ApplyResources(this.labelInitialText, StringResources.mp(-649237293));
            this.labelInitialText.Cursor = Cursors.Hand;
            this.labelInitialText.Name = StringResources.mp(-649237293);
            this.labelInitialText.Click+=
                new EventHandler(this.Label2Click);

            resources.ApplyResources(this.trackBar2, "trackBar2");
            this.trackBar2.Name = "trackBar2";
            this.trackBar2.ValueChanged +=
                new EventHandler(this.TrackBar2ValueChanged);

            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            resources.ApplyResources(this, "$");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelInitialValue);
            this.Controls.Add(this.labelMinText);
            this.Controls.Add(this.labelInitialText);
            this.Controls.Add(this.trackBar2);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.labelDefaultValue);
            this.Controls.Add(this.labelMin);
            this.Controls.Add(this.labelMax);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.trackBar1);
            this.MaximizeBox = false;
            this.Name = "HourMinEditor";
            this.FormClosed +=
                new FormClosedEventHandler(this.HourMonEditorFormClosed);
            ((ISupportInitialize)(this.trackBar1)).EndInit();
            ((ISupportInitialize)(this.trackBar2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

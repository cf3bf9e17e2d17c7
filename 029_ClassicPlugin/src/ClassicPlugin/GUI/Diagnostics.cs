/*
 * Builds a diagnostics settings panel whose numeric fields, gain choice and save options are
 * packed into a flat key/value array and handed to a host callback when the button is clicked. The
 * constructor creates the controls, relabels them from Config.CultureResources, and then applies
 * the gain-dependent ranges. UpdateNumeric rewrites the limits and values of pairs of
 * NumericUpDown fields while a shared flag keeps OnNumericValueChanged from reacting. Outside
 * those rewrites, OnNumericValueChanged keeps each pair ordered, so that span ≤ offset, delay ≤
 * threshold and level ≤ power. Nothing is sent until AddRunAction has supplied a callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Config = Classic.Config;

namespace ClassicPlugin.GUI
{
    public class Diagnostics : UserControl
    {
        /// <summary>
        /// Host callback that receives a command number and the flattened settings. It stays null
        /// until AddRunAction sets it, so a click before then does nothing.
        /// </summary>
        internal Action<int, object[]> RunAction;
        
        /// <summary>
        /// Set only while UpdateNumeric is rewriting ranges and values, so that the pair-ordering
        /// checks in OnNumericValueChanged do not clamp values that are only half updated.
        /// </summary>
        private bool diCheckingNumericErrors;

        private IContainer components;
        private Panel diPanel;
        private Button diBtSave;
        private GroupBox diGroupNumeric;
        private GroupBox diGroupAdj;
        private Label dilblNumEnumv;
        private Label diLabelADJInit;
        private Label dilblADJVref;
        private Label dilblADJVpos;
        private Label diLabelUnitPower;
        private Label diLabelUnitDelay;
        private Label diLabelSepPower;
        private Label diLabelOffset;
        private Label diLabelSepDelay;
        private Label diLabelSpan;
        private ComboBox diNumGain;
        private Label diLabelSepSpan;
        private Label diLabelGain;
        private SaveFileDialog diSaveFileDialog;
        private GroupBox diGroupImg;
        private CheckBox diChkImageSave;
        private CheckBox diChkNumSave;
        private NumericUpDown diNumLines;
        private NumericUpDown diNumBeam;
        private NumericUpDown diNumSetPower;
        private NumericUpDown diNumSetLevel;
        private NumericUpDown diNumThreshold;
        private NumericUpDown diNumDelay;
        private NumericUpDown diNumOffset;
        private NumericUpDown diNumSpan;
        
        /// <summary>
        /// Order matters here. ApplyLocalization must run after InitializeComponent or the designer
        /// text would win. SetupDefaults fires OnDiNumGainChange through SelectedIndexChanged, and
        /// ChangeGainIndex then also sets the delay/threshold and level/power ranges.
        /// </summary>
        public Diagnostics()
        {
            InitializeComponent();
            ApplyLocalization();
            SetupDefaults();
            ChangeGainIndex();
            this.RunAction = null;
        }

        void SetupDefaults()
        {
            this.diNumGain.SelectedIndex = 1;
        }

        public void AddRunAction(Action<int, object[]> run)
        {
            this.RunAction = run;
        }

        /// <summary>
        /// Replaces the designer-assigned captions with culture resource strings. The unit and
        /// separator labels keep their designer text.
        /// </summary>
        void ApplyLocalization()
        {
            this.diGroupAdj.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__groupBox_ADJ);
            this.dilblADJVpos.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__label_ADJVpos);
            this.diLabelADJInit.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__label_ADJInit);
            this.dilblADJVref.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__label_ADJVref);
            this.dilblNumEnumv.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__label_ADJVref);
            this.diGroupNumeric.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__groupBox_Numeric);
            this.diLabelGain.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__label_Gain);
            this.diLabelSpan.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__label_Span);
            this.diLabelOffset.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__label_Offset);
            this.diGroupImg.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__groupBox_IMG);
            this.diChkNumSave.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__checkBox_NumSave);
            this.diChkImageSave.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__checkBox_ImageSave);
            this.diBtSave.Text = Config.CultureResources.GetString(StringId.DL__Diagnostics__button_Save);


        }

        /// <summary>
        /// Snapshot of the current UI state. Span and offset are read in whichever scale the
        /// current gain index imposes: 0–255 whole numbers for index 0, or one decimal place up to
        /// 2600 for index 1.
        /// </summary>
        Dictionary<string, object> GetDiagnosticsSet()
        {
            return new Dictionary<string, object> {
                { "Span Code", this.diNumSpan.Value },
                { "Offset Value", this.diNumOffset.Value },
                { "Numeric Gain", this.diNumGain.Text },
                { "Numeric Gain Index", this.diNumGain.SelectedIndex },
                { "Delay", this.diNumDelay.Value },
                { "Threshold", this.diNumThreshold.Value },
                { "Target Pulse", this.diNumSetLevel.Value },
                { "Max Power", this.diNumSetPower.Value },
                { "Beam Num", this.diNumBeam.Value },
                { "Acquired Lines", this.diNumLines.Value },
                { "Store Numeric", this.diChkNumSave.Checked },
                { "Store Image", this.diChkImageSave.Checked }
            };
        }
        
        /// <summary>
        /// Flattens the map into alternating key and value entries in enumeration order, e.g.
        /// {"Span Code", 4.3, "Offset Value", 9.7, ...}. The 12 entries from GetDiagnosticsSet
        /// yield 24 elements.
        /// </summary>
        object[] BuildDiagnosticsXAct(Dictionary<string, object> set)
        {
            List<object> _list = new List<object>();
            foreach (var s in set.Keys)
            {
                _list.Add(s);
                _list.Add(set[s]);
            }
            return _list.ToArray();
        }

        /// <summary>
        /// Wired to diBtSave.Click. It passes command number 5 with the flattened settings.
        /// </summary>
        void OnDiExecute(object sender, EventArgs e)
        {
            RunAction?.Invoke(5, BuildDiagnosticsXAct(GetDiagnosticsSet()));
        }

        /// <summary>
        /// Sets span/offset for the selected gain, and always resets the delay/threshold (0–15000,
        /// 10000/14000) and level/power (0–3000, 0/3000) pairs. Any other index, such as -1, leaves
        /// span/offset as they are.
        /// </summary>
        void ChangeGainIndex()
        {
            switch (diNumGain.SelectedIndex)
            {
                case 0: // ciFine
                    UpdateNumeric(diNumSpan, diNumOffset, 0, 255, 0, 125, 174);
                    break;

                case 1: // ciNormal
                    UpdateNumeric(diNumSpan, diNumOffset, 0, 2600, 1, 4.3M, 9.7M);
                    break;

            }
            UpdateNumeric(diNumDelay, diNumThreshold, 0, 15000, 0, 10000, 14000);
            UpdateNumeric(diNumSetLevel, diNumSetPower, 0, 3000, 0, 0, 3000);
        }

        /// <summary>
        /// Each field gets DecimalPlaces, then Minimum, Maximum, Value and Increment. Value must
        /// already lie inside the new range or NumericUpDown throws ArgumentOutOfRangeException.
        /// The step is 1/10^places, so 1 place gives 0.1 and 0 places gives 1. Without the flag,
        /// switching to index 0 would set span to 125 while offset is still 9.7, and the ordering
        /// check would snap span back to 9.7.
        /// </summary>
        void UpdateNumeric(NumericUpDown min, NumericUpDown max, decimal range_min, decimal range_max, int decimal_places, decimal min_val, decimal max_val)
        {
            try
            {
                diCheckingNumericErrors = true;
                decimal step_val = 1.0M / (decimal)Math.Pow(10, decimal_places);

                min.DecimalPlaces = decimal_places;
                min.Minimum = range_min;
                min.Maximum = range_max;
                min.Value = min_val;
                min.Increment = step_val;

                max.DecimalPlaces = decimal_places;
                max.Minimum = range_min;
                max.Maximum = range_max;
                max.Value = max_val;
                max.Increment = step_val;
            }
            finally { diCheckingNumericErrors = false; }
        }

        /// <summary>
        /// The case voltage = 255 returns 2600 because the denominator would otherwise be zero.
        /// Example: 127 → round(571.5/128 = 4.46) = 4.
        /// </summary>
        decimal CalcCode(decimal voltage)
        {
            if (voltage == 255.0M)
                return 2600M;
            else return Math.Round(4.5M * voltage / (255.0M - voltage), 0);
        }

        /// <summary>
        /// Inverse of CalcCode. For example, 4.3 → round(1096.5/8.8 = 124.6) = 125 and 9.7 →
        /// round(2473.5/14.2 = 174.2) = 174.
        /// </summary>
        decimal CalcVoltage(decimal code)
        {
            return Math.Round(255.0M * code / (4.5M + code), 0);
        }

        /// <summary>
        /// Wired to SelectedIndexChanged. Unlike ChangeGainIndex, it only resets span/offset, so
        /// delay, threshold, level and power keep what the user entered.
        /// </summary>
        void OnDiNumGainChange(object sender, EventArgs e)
        {
            switch (diNumGain.SelectedIndex)
            {
                case 0: // ciFine
                    UpdateNumeric(diNumSpan, diNumOffset, 0, 255, 0, 127, 174);
                    break;

                case 1: // ciNormal
                    UpdateNumeric(diNumSpan, diNumOffset, 0, 2600, 1, 4.3M, 9.7M);
                    break;
            }
        }

        /// <summary>
        /// Whichever field of a pair the user moved is clamped to its partner. For example,
        /// lowering offset to 3 while span is 4.3 puts offset back to 4.3. The assignment re-raises
        /// ValueChanged, but the values are then equal, so it stops there.
        /// </summary>
        void OnNumericValueChanged(object sender, EventArgs e)
        {
            if (!diCheckingNumericErrors)
            {
                #region check Span/Offset
                if (diNumSpan.Value > diNumOffset.Value)
                {
                    if (sender == diNumOffset)
                    {
                        diNumOffset.Value = diNumSpan.Value;
                    }
                    else if (sender == diNumSpan)
                    {
                        diNumSpan.Value = diNumOffset.Value;
                    }
                }
                #endregion

                #region check Delay/Threshold
                if (diNumDelay.Value > diNumThreshold.Value)
                {
                    if (sender == diNumThreshold)
                    {
                        diNumThreshold.Value = diNumDelay.Value;
                    }
                    else if (sender == diNumDelay)
                    {
                        diNumDelay.Value = diNumThreshold.Value;
                    }
                }
                #endregion

                #region check Level/Power
                if (diNumSetLevel.Value > diNumSetPower.Value)
                {
                    if (sender == diNumSetPower)
                    {
                        diNumSetPower.Value = diNumSetLevel.Value;
                    }
                    else if (sender == diNumSetLevel)
                    {
                        diNumSetLevel.Value = diNumSetPower.Value;
                    }
                }

                #endregion
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// In each decimal(int[]) constructor the fourth int is the flags word, and 65536 sets
        /// scale 1. So {97,0,0,65536} is 9.7 and {1,0,0,65536} is 0.1.
        /// </summary>
        private void InitializeComponent()
        {
            this.diPanel = new Panel();
            this.diGroupImg = new GroupBox();
            this.diChkImageSave = new CheckBox();
            this.diChkNumSave = new CheckBox();
            this.diGroupNumeric = new GroupBox();
            this.diNumSetPower = new NumericUpDown();
            this.diNumSetLevel = new NumericUpDown();
            this.diNumThreshold = new NumericUpDown();
            this.diNumDelay = new NumericUpDown();
            this.diNumOffset = new NumericUpDown();
            this.diNumSpan = new NumericUpDown();
            this.diLabelUnitPower = new Label();
            this.diLabelUnitDelay = new Label();
            this.diLabelSepPower = new Label();
            this.diLabelOffset = new Label();
            this.diLabelSepDelay = new Label();
            this.diLabelSpan = new Label();
            this.diNumGain = new ComboBox();
            this.diLabelSepSpan = new Label();
            this.diLabelGain = new Label();
            this.diGroupAdj = new GroupBox();
            this.diNumLines = new NumericUpDown();
            this.diNumBeam = new NumericUpDown();
            this.dilblNumEnumv = new Label();
            this.diLabelADJInit = new Label();
            this.dilblADJVref = new Label();
            this.dilblADJVpos = new Label();
            this.diBtSave = new Button();
            this.diSaveFileDialog = new SaveFileDialog();
            this.diPanel.SuspendLayout();
            this.diGroupImg.SuspendLayout();
            this.diGroupNumeric.SuspendLayout();
            ((ISupportInitialize)(this.diNumSetPower)).BeginInit();
            ((ISupportInitialize)(this.diNumSetLevel)).BeginInit();
            ((ISupportInitialize)(this.diNumThreshold)).BeginInit();
            ((ISupportInitialize)(this.diNumDelay)).BeginInit();
            ((ISupportInitialize)(this.diNumOffset)).BeginInit();
            ((ISupportInitialize)(this.diNumSpan)).BeginInit();
            this.diGroupAdj.SuspendLayout();
            ((ISupportInitialize)(this.diNumLines)).BeginInit();
            ((ISupportInitialize)(this.diNumBeam)).BeginInit();
            this.SuspendLayout();
            // 
            // diPanel
            // 
            this.diPanel.AutoScroll = true;
            this.diPanel.AutoSize = true;
            this.diPanel.BorderStyle = BorderStyle.FixedSingle;
            this.diPanel.Controls.Add(this.diGroupImg);
            this.diPanel.Controls.Add(this.diGroupNumeric);
            this.diPanel.Controls.Add(this.diGroupAdj);
            this.diPanel.Controls.Add(this.diBtSave);
            this.diPanel.Dock = DockStyle.Fill;
            this.diPanel.Location = new Point(0, 0);
            this.diPanel.Name = StringLookup.GetString(2076195959);
            this.diPanel.Size = new Size(825, 652);
            this.diPanel.TabIndex = 0;
            // 
            // diGroupImg
            // 
            this.diGroupImg.Controls.Add(this.diChkImageSave);
            this.diGroupImg.Controls.Add(this.diChkNumSave);
            this.diGroupImg.Location = new Point(397, 3);
            this.diGroupImg.Name = StringLookup.GetString(2076195963);
            this.diGroupImg.Size = new Size(200, 79);
            this.diGroupImg.TabIndex = 5;
            this.diGroupImg.TabStop = false;
            this.diGroupImg.Text = LocalizedStrings.GetStringResource03() + StringLookup.GetString(2076195043);
            // 
            // diChkImageSave
            // 
            this.diChkImageSave.AutoSize = true;
            this.diChkImageSave.Location = new Point(16, 40);
            this.diChkImageSave.Name = StringLookup.GetString(2076196745);
            this.diChkImageSave.Size = new Size(101, 17);
            this.diChkImageSave.TabIndex = 1;
            this.diChkImageSave.Text = LocalizedStrings.GetStringResource08();
            this.diChkImageSave.UseVisualStyleBackColor = true;
            // 
            // diChkNumSave
            // 
            this.diChkNumSave.AutoSize = true;
            this.diChkNumSave.Location = new Point(16, 19);
            this.diChkNumSave.Name = StringLookup.GetString(2076196768);
            this.diChkNumSave.Size = new Size(170, 17);
            this.diChkNumSave.TabIndex = 0;
            this.diChkNumSave.Text = LocalizedStrings.GetStringResource07();
            this.diChkNumSave.UseVisualStyleBackColor = true;
            // 
            // diGroupNumeric
            // 
            this.diGroupNumeric.Controls.Add(this.diNumSetPower);
            this.diGroupNumeric.Controls.Add(this.diNumSetLevel);
            this.diGroupNumeric.Controls.Add(this.diNumThreshold);
            this.diGroupNumeric.Controls.Add(this.diNumDelay);
            this.diGroupNumeric.Controls.Add(this.diNumOffset);
            this.diGroupNumeric.Controls.Add(this.diNumSpan);
            this.diGroupNumeric.Controls.Add(this.diLabelUnitPower);
            this.diGroupNumeric.Controls.Add(this.diLabelUnitDelay);
            this.diGroupNumeric.Controls.Add(this.diLabelSepPower);
            this.diGroupNumeric.Controls.Add(this.diLabelOffset);
            this.diGroupNumeric.Controls.Add(this.diLabelSepDelay);
            this.diGroupNumeric.Controls.Add(this.diLabelSpan);
            this.diGroupNumeric.Controls.Add(this.diNumGain);
            this.diGroupNumeric.Controls.Add(this.diLabelSepSpan);
            this.diGroupNumeric.Controls.Add(this.diLabelGain);
            this.diGroupNumeric.Location = new Point(5, 84);
            this.diGroupNumeric.Name = StringLookup.GetString(2076196797);
            this.diGroupNumeric.Size = new Size(386, 100);
            this.diGroupNumeric.TabIndex = 4;
            this.diGroupNumeric.TabStop = false;
            this.diGroupNumeric.Text = LocalizedStrings.GetStringResource01();
            // 
            // diNumSetPower
            // 
            this.diNumSetPower.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.diNumSetPower.Location = new Point(228, 70);
            this.diNumSetPower.Maximum = new decimal(new int[] { 3000, 0, 0, 0 });
            this.diNumSetPower.Name = StringLookup.GetString(2076196821);
            this.diNumSetPower.Size = new Size(63, 20);
            this.diNumSetPower.TabIndex = 20;
            this.diNumSetPower.Value = new decimal(new int[] { 3000, 0, 0, 0 });
            this.diNumSetPower.ValueChanged += new EventHandler(this.OnNumericValueChanged);
            // 
            // diNumSetLevel
            // 
            this.diNumSetLevel.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.diNumSetLevel.Location = new Point(120, 70);
            this.diNumSetLevel.Maximum = new decimal(new int[] { 3000, 0, 0, 0 });
            this.diNumSetLevel.Name = StringLookup.GetString(2076196838);
            this.diNumSetLevel.Size = new Size(63, 20);
            this.diNumSetLevel.TabIndex = 19;
            this.diNumSetLevel.ValueChanged += new EventHandler(this.OnNumericValueChanged);
            // 
            // diNumThreshold
            // 
            this.diNumThreshold.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.diNumThreshold.Location = new Point(228, 44);
            this.diNumThreshold.Maximum = new decimal(new int[] { 15000, 0, 0, 0 });
            this.diNumThreshold.Name = StringLookup.GetString(2076196849);
            this.diNumThreshold.Size = new Size(63, 20);
            this.diNumThreshold.TabIndex = 18;
            this.diNumThreshold.Value = new decimal(new int[] { 14000, 0, 0, 0 });
            this.diNumThreshold.ValueChanged += new EventHandler(this.OnNumericValueChanged);
            // 
            // diNumDelay
            // 
            this.diNumDelay.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.diNumDelay.Location = new Point(120, 44);
            this.diNumDelay.Maximum = new decimal(new int[] { 15000, 0, 0, 0 });
            this.diNumDelay.Name = StringLookup.GetString(2076196610);
            this.diNumDelay.Size = new Size(63, 20);
            this.diNumDelay.TabIndex = 17;
            this.diNumDelay.Value = new decimal(new int[] { 10000, 0, 0, 0 });
            this.diNumDelay.ValueChanged += new EventHandler(this.OnNumericValueChanged);
            // 
            // diNumOffset
            // 
            this.diNumOffset.DecimalPlaces = 1;
            this.diNumOffset.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.diNumOffset.Location = new Point(228, 17);
            this.diNumOffset.Maximum = new decimal(new int[] { 250, 0, 0, 0 });
            this.diNumOffset.Name = StringLookup.GetString(2076196637);
            this.diNumOffset.Size = new Size(63, 20);
            this.diNumOffset.TabIndex = 16;
            this.diNumOffset.Value = new decimal(new int[] { 97, 0, 0, 65536 });
            this.diNumOffset.ValueChanged += new EventHandler(this.OnNumericValueChanged);
            // 
            // diNumSpan
            // 
            this.diNumSpan.DecimalPlaces = 1;
            this.diNumSpan.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.diNumSpan.Location = new Point(120, 17);
            this.diNumSpan.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.diNumSpan.Name = StringLookup.GetString(2076196652);
            this.diNumSpan.Size = new Size(63, 20);
            this.diNumSpan.TabIndex = 15;
            this.diNumSpan.Value = new decimal(new int[] { 43, 0, 0, 65536 });
            this.diNumSpan.ValueChanged += new EventHandler(this.OnNumericValueChanged);
            // 
            // diLabelUnitPower
            // 
            this.diLabelUnitPower.AutoSize = true;
            this.diLabelUnitPower.Location = new Point(305, 73);
            this.diLabelUnitPower.Name = StringLookup.GetString(2076196669);
            this.diLabelUnitPower.Size = new Size(28, 13);
            this.diLabelUnitPower.TabIndex = 14;
            this.diLabelUnitPower.Text = StringLookup.GetString(2076196673);
            // 
            // diLabelUnitDelay
            // 
            this.diLabelUnitDelay.AutoSize = true;
            this.diLabelUnitDelay.Location = new Point(305, 47);
            this.diLabelUnitDelay.Name = StringLookup.GetString(2076196692);
            this.diLabelUnitDelay.Size = new Size(28, 13);
            this.diLabelUnitDelay.TabIndex = 13;
            this.diLabelUnitDelay.Text = StringLookup.GetString(2076196696);
            // 
            // diLabelSepPower
            // 
            this.diLabelSepPower.AutoSize = true;
            this.diLabelSepPower.Font = new Font(StringLookup.GetString(2076196707), 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.diLabelSepPower.Location = new Point(201, 73);
            this.diLabelSepPower.Name = StringLookup.GetString(2076196486);
            this.diLabelSepPower.Size = new Size(11, 13);
            this.diLabelSepPower.TabIndex = 11;
            this.diLabelSepPower.Text = StringLookup.GetString(2076195194);
            // 
            // diLabelOffset
            // 
            this.diLabelOffset.AutoSize = true;
            this.diLabelOffset.Location = new Point(6, 72);
            this.diLabelOffset.Name = StringLookup.GetString(2076196500);
            this.diLabelOffset.Size = new Size(75, 13);
            this.diLabelOffset.TabIndex = 9;
            this.diLabelOffset.Text = LocalizedStrings.GetStringResource26();
            // 
            // diLabelSepDelay
            // 
            this.diLabelSepDelay.AutoSize = true;
            this.diLabelSepDelay.Font = new Font(StringLookup.GetString(2076196707), 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.diLabelSepDelay.Location = new Point(201, 47);
            this.diLabelSepDelay.Name = StringLookup.GetString(2076196515);
            this.diLabelSepDelay.Size = new Size(11, 13);
            this.diLabelSepDelay.TabIndex = 7;
            this.diLabelSepDelay.Text = StringLookup.GetString(2076195194);
            // 
            // diLabelSpan
            // 
            this.diLabelSpan.AutoSize = true;
            this.diLabelSpan.Location = new Point(6, 46);
            this.diLabelSpan.Name = StringLookup.GetString(2076196529);
            this.diLabelSpan.Size = new Size(73, 13);
            this.diLabelSpan.TabIndex = 5;
            this.diLabelSpan.Text = LocalizedStrings.GetStringResource75();
            // 
            // diNumGain
            // 
            this.diNumGain.DropDownStyle = ComboBoxStyle.DropDownList;
            this.diNumGain.FormattingEnabled = true;
            this.diNumGain.Items.AddRange(new object[] {
                StringLookup.GetString(2076196559),
                StringLookup.GetString(2076196563)});
            this.diNumGain.Location = new Point(306, 16);
            this.diNumGain.Name = StringLookup.GetString(2076196582);
            this.diNumGain.Size = new Size(67, 21);
            this.diNumGain.TabIndex = 4;
            this.diNumGain.SelectedIndexChanged += new EventHandler(this.OnDiNumGainChange);
            // 
            // diLabelSepSpan
            // 
            this.diLabelSepSpan.AutoSize = true;
            this.diLabelSepSpan.Font = new Font(StringLookup.GetString(2076196707), 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.diLabelSepSpan.Location = new Point(201, 20);
            this.diLabelSepSpan.Name = StringLookup.GetString(2076196592);
            this.diLabelSepSpan.Size = new Size(11, 13);
            this.diLabelSepSpan.TabIndex = 2;
            this.diLabelSepSpan.Text = StringLookup.GetString(2076195194);
            // 
            // diLabelGain
            // 
            this.diLabelGain.AutoSize = true;
            this.diLabelGain.Location = new Point(6, 20);
            this.diLabelGain.Name = StringLookup.GetString(2076196358);
            this.diLabelGain.Size = new Size(65, 13);
            this.diLabelGain.TabIndex = 0;
            this.diLabelGain.Text = LocalizedStrings.GetStringResource46();
            // 
            // diGroupAdj
            // 
            this.diGroupAdj.Controls.Add(this.diNumLines);
            this.diGroupAdj.Controls.Add(this.diNumBeam);
            this.diGroupAdj.Controls.Add(this.dilblNumEnumv);
            this.diGroupAdj.Controls.Add(this.diLabelADJInit);
            this.diGroupAdj.Controls.Add(this.dilblADJVref);
            this.diGroupAdj.Controls.Add(this.dilblADJVpos);
            this.diGroupAdj.Location = new Point(5, 3);
            this.diGroupAdj.Name = StringLookup.GetString(2076196371);
            this.diGroupAdj.Size = new Size(386, 79);
            this.diGroupAdj.TabIndex = 2;
            this.diGroupAdj.TabStop = false;
            this.diGroupAdj.Text = LocalizedStrings.GetStringResource09();
            // 
            // diNumLines
            // 
            this.diNumLines.Location = new Point(180, 41);
            this.diNumLines.Maximum = new decimal(new int[] { 65536, 0, 0, 0 });
            this.diNumLines.Name = StringLookup.GetString(2076196395);
            this.diNumLines.Size = new Size(101, 20);
            this.diNumLines.TabIndex = 7;
            // 
            // diNumBeam
            // 
            this.diNumBeam.Location = new Point(180, 16);
            this.diNumBeam.Maximum = new decimal(new int[] { 65536, 0, 0, 0 });
            this.diNumBeam.Name = StringLookup.GetString(2076196417);
            this.diNumBeam.Size = new Size(101, 20);
            this.diNumBeam.TabIndex = 6;
            // 
            // dilblNumEnumv
            // 
            this.dilblNumEnumv.AutoSize = true;
            this.dilblNumEnumv.Location = new Point(286, 44);
            this.dilblNumEnumv.Name = StringLookup.GetString(2076196444);
            this.dilblNumEnumv.Size = new Size(29, 13);
            this.dilblNumEnumv.TabIndex = 5;
            this.dilblNumEnumv.Text = LocalizedStrings.GetStringResource27();
            // 
            // diLabelADJInit
            // 
            this.diLabelADJInit.AutoSize = true;
            this.diLabelADJInit.Location = new Point(6, 44);
            this.diLabelADJInit.Name = StringLookup.GetString(2076196458);
            this.diLabelADJInit.Size = new Size(116, 13);
            this.diLabelADJInit.TabIndex = 4;
            this.diLabelADJInit.Text = LocalizedStrings.GetStringResource63();
            // 
            // dilblADJVref
            // 
            this.dilblADJVref.AutoSize = true;
            this.dilblADJVref.Location = new Point(286, 19);
            this.dilblADJVref.Name = StringLookup.GetString(2076193154);
            this.dilblADJVref.Size = new Size(29, 13);
            this.dilblADJVref.TabIndex = 2;
            this.dilblADJVref.Text = LocalizedStrings.GetStringResource27();
            // 
            // dilblADJVpos
            // 
            this.dilblADJVpos.AutoSize = true;
            this.dilblADJVpos.Location = new Point(6, 22);
            this.dilblADJVpos.Name = StringLookup.GetString(2076193181);
            this.dilblADJVpos.Size = new Size(103, 13);
            this.dilblADJVpos.TabIndex = 1;
            this.dilblADJVpos.Text = LocalizedStrings.GetStringResource62();
            // 
            // diBtSave
            // 
            this.diBtSave.Location = new Point(497, 161);
            this.diBtSave.Name = StringLookup.GetString(2076193194);
            this.diBtSave.Size = new Size(100, 23);
            this.diBtSave.TabIndex = 1;
            this.diBtSave.Text = LocalizedStrings.GetStringResource54();
            this.diBtSave.UseVisualStyleBackColor = true;
            this.diBtSave.Click += new EventHandler(this.OnDiExecute);
            // 
            // diSaveFileDialog
            // 
            this.diSaveFileDialog.Filter = StringLookup.GetString(2076193215);
            this.diSaveFileDialog.Title = LocalizedStrings.GetStringResource55();
            // 
            // Diagnostics
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.diPanel);
            this.Name = StringLookup.GetString(2076193238);
            this.Size = new Size(825, 652);
            this.diPanel.ResumeLayout(false);
            this.diGroupImg.ResumeLayout(false);
            this.diGroupImg.PerformLayout();
            this.diGroupNumeric.ResumeLayout(false);
            this.diGroupNumeric.PerformLayout();
            ((ISupportInitialize)(this.diNumSetPower)).EndInit();
            ((ISupportInitialize)(this.diNumSetLevel)).EndInit();
            ((ISupportInitialize)(this.diNumThreshold)).EndInit();
            ((ISupportInitialize)(this.diNumDelay)).EndInit();
            ((ISupportInitialize)(this.diNumOffset)).EndInit();
            ((ISupportInitialize)(this.diNumSpan)).EndInit();
            this.diGroupAdj.ResumeLayout(false);
            this.diGroupAdj.PerformLayout();
            ((ISupportInitialize)(this.diNumLines)).EndInit();
            ((ISupportInitialize)(this.diNumBeam)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

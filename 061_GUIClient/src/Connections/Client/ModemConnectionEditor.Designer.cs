using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using GUIClient.Properties;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;
using RalroLin.Api;
using RalroLin.Connection;
using RalroLin.Connection.Data;

namespace GUIClient.Connections.Client
{
    static class BooleanExtensions
    {
        public static string ToDefString(this bool value)
        {
            return value ? Resources.DefaultConnectionYes : "";
        }
    }

    internal class ModemClientConnectionEditor : UserControl, IClientConnectionEditor
    {
        readonly IUdFailureLog failureLog;
        readonly IList<string> groups;
        private IContainer components;

        internal ModemClientConnectionEditor(IUdFailureLog failureLog)
        {
            this.failureLog = failureLog;
            groups = new List<string>();
            InitializeComponent();
        }

        #region IClientConnectionEditor Members

        public event EventHandler OnChange;

        Uri IClientConnectionEditor.ConnectionString
        {
            get
            {
                var ringingTime = Convert.ToInt32(numericUpDownModemRingingTime.Value);
                var numberOfCalls = Convert.ToInt32(numericUpDownModemNumberOfCalls.Value);
                var mode = checkBoxModemCallback.Checked ? ModemClientMode.Callback : ModemClientMode.Dial;
                var safetyCall = checkBoxAnswerMachineDefeat.Checked;

                return new ModemClientConnectionData(
                    mode,
                    comboBoxNetworkId.Text,
                    textBoxModemPhoneNumber.Text,
                    ringingTime,
                    numberOfCalls,
                    safetyCall).Uri;
            }
            set
            {
                var data = new ModemClientConnectionData(value);

                textBoxModemPhoneNumber.Text = data.PhoneNumber;
                numericUpDownModemRingingTime.Value = data.RingingTime;
                numericUpDownModemNumberOfCalls.Value = data.NumberOfCalls;
                checkBoxAnswerMachineDefeat.Checked = data.AnswerMachineDefeat;
                ResetModemGroups(data.NetworkId ?? string.Empty);
                comboBoxNetworkId.Text = data.NetworkId;
                switch (data.Mode)
                {
                    case ModemClientMode.Dial:
                        checkBoxModemCallback.Checked = false;
                        break;
                    case ModemClientMode.Callback:
                        checkBoxModemCallback.Checked = true;
                        break;
                }
            }
        }

        bool IClientConnectionEditor.OHCallback
        {
            get { return false; }
            set { value = false; }
        }

        public bool IsValid
        {
            get
            {
                try
                {
                    var ringingTime = Convert.ToInt32(numericUpDownModemRingingTime.Value);
                    var numberOfCalls = Convert.ToInt32(numericUpDownModemNumberOfCalls.Value);
                    var mode = checkBoxModemCallback.Checked ? ModemClientMode.Callback : ModemClientMode.Dial;
                    var safetyCall = checkBoxAnswerMachineDefeat.Checked;

                    new ModemClientConnectionData(
                        mode,
                        comboBoxNetworkId.Text,
                        textBoxModemPhoneNumber.Text,
                        ringingTime,
                        numberOfCalls,
                        safetyCall);
                    return true;
                }
                catch (Exception e)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.Connections.Client.ModemClientConnectionEditor.IsValid FAILED. Exception: {e}");
                    return false;
                }
            }
        }

        public bool Accept(Uri connectionString)
        {
            return ModemClientConnectionData.IsSupported(connectionString);
        }

        void IClientConnectionEditor.Initialize(DefaultParameters defaultParameters)
        {
            numericUpDownModemRingingTime.Minimum = 0;
            numericUpDownModemRingingTime.Maximum = 255;
            numericUpDownModemRingingTime.Value = defaultParameters.ModemRingingTime;
            numericUpDownModemNumberOfCalls.Minimum = 1;
            numericUpDownModemNumberOfCalls.Maximum = 10;
            numericUpDownModemNumberOfCalls.Value = defaultParameters.ModemNumberOfCalls;
            toolTip.SetupGenericToolTip(numericUpDownModemNumberOfCalls, null);
            toolTip.SetupGenericToolTip(numericUpDownModemRingingTime, Resources.RingingTime0Hint);
        }

        #endregion

        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.Collections.Generic.HashSet`1<System.String>.#ctor(System.Collections.Generic.IEnumerable`1<System.String>,System.Collections.Generic.IEqualityComparer`1<System.String>)")]
        internal void SetModemGroups(IEnumerable<string> groupNames)
        {
            var groupNamesSet = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            groups.Clear();
            foreach (var groupName in groupNames)
            {
                if (groupNamesSet.Contains(groupName))
                    continue;
                groupNamesSet.Add(groupName);
                groups.Add(groupName);
            }
            ResetModemGroups(null);
        }

        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Equals(System.String,System.StringComparison)")]
        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.Collections.Generic.HashSet`1<System.String>.#ctor(System.Collections.Generic.IEnumerable`1<System.String>,System.Collections.Generic.IEqualityComparer`1<System.String>)")]
        private void ResetModemGroups(string requiredGroupName)
        {
            var newItems = groups.ToArray();
            Array.Sort(newItems);
            comboBoxNetworkId.Items.Clear();
            comboBoxNetworkId.Items.AddRange(newItems);
            if (requiredGroupName != null && !new HashSet<string>(newItems, StringComparer.InvariantCultureIgnoreCase).Contains(requiredGroupName))
            {
                comboBoxNetworkId.Items.Add(requiredGroupName);
            }
        }

        private void Changed(object sender, EventArgs args)
        {
            if (OnChange != null) OnChange(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModemClientConnectionEditor));
            this.checkBoxModemCallback = new System.Windows.Forms.CheckBox();
            this.numericUpDownModemNumberOfCalls = new System.Windows.Forms.NumericUpDown();
            this.labelModemNumberOfCalls = new System.Windows.Forms.Label();
            this.numericUpDownModemRingingTime = new System.Windows.Forms.NumericUpDown();
            this.labelRingingTime = new System.Windows.Forms.Label();
            this.textBoxModemPhoneNumber = new System.Windows.Forms.TextBox();
            this.labelModemPhoneNumber = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.checkBoxAnswerMachineDefeat = new System.Windows.Forms.CheckBox();
            this.labelNetworkId = new System.Windows.Forms.Label();
            this.comboBoxNetworkId = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownModemNumberOfCalls)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownModemRingingTime)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxModemCallback
            // 
            resources.ApplyResources(this.checkBoxModemCallback, "checkBoxModemCallback");
            this.checkBoxModemCallback.Name = "checkBoxModemCallback";
            this.checkBoxModemCallback.UseVisualStyleBackColor = true;
            this.checkBoxModemCallback.CheckedChanged += new System.EventHandler(this.Changed);
            // 
            // numericUpDownModemNumberOfCalls
            // 
            resources.ApplyResources(this.numericUpDownModemNumberOfCalls, "numericUpDownModemNumberOfCalls");
            this.numericUpDownModemNumberOfCalls.Name = "numericUpDownModemNumberOfCalls";
            this.numericUpDownModemNumberOfCalls.ValueChanged += new System.EventHandler(this.Changed);
            // 
            // labelModemNumberOfCalls
            // 
            resources.ApplyResources(this.labelModemNumberOfCalls, "labelModemNumberOfCalls");
            this.labelModemNumberOfCalls.Name = "labelModemNumberOfCalls";
            // 
            // numericUpDownModemRingingTime
            // 
            resources.ApplyResources(this.numericUpDownModemRingingTime, "numericUpDownModemRingingTime");
            this.numericUpDownModemRingingTime.Name = "numericUpDownModemRingingTime";
            this.numericUpDownModemRingingTime.ValueChanged += new System.EventHandler(this.Changed);
            // 
            // labelRingingTime
            // 
            resources.ApplyResources(this.labelRingingTime, "labelRingingTime");
            this.labelRingingTime.Name = "labelRingingTime";
            // 
            // textBoxModemPhoneNumber
            // 
            resources.ApplyResources(this.textBoxModemPhoneNumber, "textBoxModemPhoneNumber");
            this.textBoxModemPhoneNumber.Name = "textBoxModemPhoneNumber";
            this.textBoxModemPhoneNumber.TextChanged += new System.EventHandler(this.Changed);
            // 
            // labelModemPhoneNumber
            // 
            resources.ApplyResources(this.labelModemPhoneNumber, "labelModemPhoneNumber");
            this.labelModemPhoneNumber.Name = "labelModemPhoneNumber";
            // 
            // checkBoxAnswerMachineDefeat
            // 
            resources.ApplyResources(this.checkBoxAnswerMachineDefeat, "checkBoxAnswerMachineDefeat");
            this.checkBoxAnswerMachineDefeat.Name = "checkBoxAnswerMachineDefeat";
            this.checkBoxAnswerMachineDefeat.UseVisualStyleBackColor = true;
            this.checkBoxAnswerMachineDefeat.CheckedChanged += new System.EventHandler(this.Changed);
            // 
            // labelNetworkId
            // 
            resources.ApplyResources(this.labelNetworkId, "labelNetworkId");
            this.labelNetworkId.Name = "labelNetworkId";
            // 
            // comboBoxNetworkId
            // 
            this.comboBoxNetworkId.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNetworkId.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxNetworkId, "comboBoxNetworkId");
            this.comboBoxNetworkId.Name = "comboBoxNetworkId";
            this.comboBoxNetworkId.SelectedIndexChanged += new System.EventHandler(this.Changed);
            // 
            // ModemClientConnectionEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBoxNetworkId);
            this.Controls.Add(this.labelNetworkId);
            this.Controls.Add(this.checkBoxAnswerMachineDefeat);
            this.Controls.Add(this.checkBoxModemCallback);
            this.Controls.Add(this.numericUpDownModemNumberOfCalls);
            this.Controls.Add(this.labelModemNumberOfCalls);
            this.Controls.Add(this.numericUpDownModemRingingTime);
            this.Controls.Add(this.labelRingingTime);
            this.Controls.Add(this.textBoxModemPhoneNumber);
            this.Controls.Add(this.labelModemPhoneNumber);
            this.Name = "ModemClientConnectionEditor";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownModemNumberOfCalls)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownModemRingingTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private CheckBox checkBoxModemCallback;
        private NumericUpDown numericUpDownModemNumberOfCalls;
        private Label labelModemNumberOfCalls;
        private NumericUpDown numericUpDownModemRingingTime;
        private Label labelRingingTime;
        private TextBox textBoxModemPhoneNumber;
        private Label labelModemPhoneNumber;
        private ToolTip toolTip;
        private CheckBox checkBoxAnswerMachineDefeat;
        private Label labelNetworkId;
        private ComboBox comboBoxNetworkId;
    }
}

/*
 * Dialog that lets the user pick the compatibility report type with two radio buttons and choose,
 * with a checkbox, whether to include areas with zones. Callers show it and, after OK, read
 * SelectedReportItems and AreasWithZones, which are recomputed from the controls on every read.
 * The OK and Cancel buttons set the dialog result. SetLanguage replaces the radio button and group
 * texts with localized strings after the designer resources have been applied.
 */
using System.ComponentModel;
using System.Windows.Forms;
using EvteTix.Config;
using BraleNixAVDSPlugin.CheckCompatibility;

namespace BraleNixAVDSPlugin
{
    public class CompatibilityReportView : Form
    {
        /// <summary>
        /// Holds the last computed selection; every read of SelectedReportItems recomputes it.
        /// </summary>
        private CompatibilityCheckReportElement reportElements;
        private bool includeZones;

        #region Constructor

        /// <summary>
        /// default constructor
        /// </summary>
        public CompatibilityReportView()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because the controls it labels are created there.
            SetLanguage();
        }

        #endregion

        #region Methods

        #region Private

        private CompatibilityCheckReportElement GetReportElements()
        {
            // Falls back to None only when neither radio button is checked. Since rbVdSTypeA
            // starts checked, the default result is VdSTypeA.
            reportElements = CompatibilityCheckReportElement.None;
            if (rbVdSTypeA.Checked)
                reportElements = CompatibilityCheckReportElement.VdSTypeA;
            else if (rbVdSTypeBC.Checked)
                reportElements = CompatibilityCheckReportElement.VdSTypeBc;
            return reportElements;
        }

        private bool GetIncludeZonesInReport()
        {
            return chbIncludeZones.Checked;
        }

        private void SetLanguage()
        {
            rbVdSTypeA.Text = CultureResources.GetString("CHK_COMPATIBILITY_VDS_TYPE_A");
            rbVdSTypeBC.Text = CultureResources.GetString("CHK_COMPATIBILITY_VDS_TYPE_BC");
            groupBox1.Text = CultureResources.GetString("CHK_COMPATIBILITY_REPORT_OPTION_LABEL_ADD_AREAS_WITH_ZONES");
        }
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Get selected user options of the checkboxes
        /// </summary>
        public CompatibilityCheckReportElement SelectedReportItems
        {
            get { return GetReportElements(); }
        }

        /// <summary>
        /// True when the include-zones checkbox is checked at the moment of reading.
        /// </summary>
        public bool AreasWithZones
        {
            get { return GetIncludeZonesInReport(); }
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CompatibilityReportView));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.rbVdSTypeA = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbVdSTypeBC = new System.Windows.Forms.RadioButton();
            this.chbIncludeZones = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.buttonCancel);
            this.flowLayoutPanel1.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // rbVdSTypeA
            // 
            resources.ApplyResources(this.rbVdSTypeA, "rbVdSTypeA");
            this.rbVdSTypeA.Checked = true;
            this.rbVdSTypeA.Name = "rbVdSTypeA";
            this.rbVdSTypeA.TabStop = true;
            this.rbVdSTypeA.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.rbVdSTypeBC);
            this.groupBox1.Controls.Add(this.rbVdSTypeA);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // rbVdSTypeBC
            // 
            resources.ApplyResources(this.rbVdSTypeBC, "rbVdSTypeBC");
            this.rbVdSTypeBC.Name = "rbVdSTypeBC";
            this.rbVdSTypeBC.UseVisualStyleBackColor = true;
            // 
            // chbIncludeZones
            // 
            resources.ApplyResources(this.chbIncludeZones, "chbIncludeZones");
            this.chbIncludeZones.Name = "chbIncludeZones";
            this.chbIncludeZones.UseVisualStyleBackColor = true;
            // 
            // CompatibilityReportView
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.chbIncludeZones);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CompatibilityReportView";
            this.ShowIcon = false;
            this.flowLayoutPanel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.RadioButton rbVdSTypeA;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbVdSTypeBC;
        private System.Windows.Forms.CheckBox chbIncludeZones;
    }
}

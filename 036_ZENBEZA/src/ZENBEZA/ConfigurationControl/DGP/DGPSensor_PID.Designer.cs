namespace ZENBEZA.ConfigurationControl.DGP
{
    partial class DGPSensor_PID
    {
        /// <summary>
        /// Designer 變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該处置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {            
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DGPSensor_PID));
            this.PointLabel = new System.Windows.Forms.Label();
            this.txbPoint = new System.Windows.Forms.TextBox();
            this.panelLabel = new System.Windows.Forms.Label();
            this.txbPanelID = new System.Windows.Forms.TextBox();
            this.typeLabel = new System.Windows.Forms.Label();
            this.cmbType = new System.Windows.Forms.ComboBox();
            this.cmbAdr = new System.Windows.Forms.ComboBox();
            this.AdrLabel = new System.Windows.Forms.Label();
            this.gAlarmLevel = new System.Windows.Forms.GroupBox();
            this.txbAlarmLevel9 = new System.Windows.Forms.TextBox();
            this.lblAlarmLevel9 = new System.Windows.Forms.Label();
            this.txbAlarmLevel8 = new System.Windows.Forms.TextBox();
            this.lblAlarmLevel8 = new System.Windows.Forms.Label();
            this.txbAlarmLevel7 = new System.Windows.Forms.TextBox();
            this.lblAlarmLevel7 = new System.Windows.Forms.Label();
            this.txbAlarmLevel6 = new System.Windows.Forms.TextBox();
            this.lblAlarmLevel6 = new System.Windows.Forms.Label();
            this.txbAlarmLevel5 = new System.Windows.Forms.TextBox();
            this.lblAlarmLevel5 = new System.Windows.Forms.Label();
            this.txbAlarmLevel4 = new System.Windows.Forms.TextBox();
            this.lblAlarmLevel4 = new System.Windows.Forms.Label();
            this.txbAlarmLevel3 = new System.Windows.Forms.TextBox();
            this.lblAlarmLevel3 = new System.Windows.Forms.Label();
            this.txbAlarmLevel2 = new System.Windows.Forms.TextBox();
            this.lblAlarmLevel2 = new System.Windows.Forms.Label();
            this.txbAlarmLevel1 = new System.Windows.Forms.TextBox();
            this.lblAlarmLevel1 = new System.Windows.Forms.Label();
            this.gPID = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnDone = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gAlarmLevel.SuspendLayout();
            this.gPID.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // PointLabel
            // 
            resources.ApplyResources(this.PointLabel, "PointLabel");
            this.PointLabel.Name = "PointLabel";
            // 
            // txbPoint
            // 
            resources.ApplyResources(this.txbPoint, "txbPoint");
            this.txbPoint.Name = "txbPoint";
            // 
            // panelLabel
            // 
            resources.ApplyResources(this.panelLabel, "panelLabel");
            this.panelLabel.Name = "panelLabel";
            // 
            // txbPanelID
            // 
            resources.ApplyResources(this.txbPanelID, "txbPanelID");
            this.txbPanelID.Name = "txbPanelID";
            this.txbPanelID.ReadOnly = true;
            // 
            // typeLabel
            // 
            resources.ApplyResources(this.typeLabel, "typeLabel");
            this.typeLabel.Name = "typeLabel";
            // 
            // cmbType
            // 
            this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbType.FormattingEnabled = true;
            resources.ApplyResources(this.cmbType, "cmbType");
            this.cmbType.Name = "cmbType";
            this.cmbType.SelectedIndexChanged += new System.EventHandler(this.cmbType_SelectedIndexChanged);
            // 
            // cmbAdr
            // 
            this.cmbAdr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAdr.FormattingEnabled = true;
            resources.ApplyResources(this.cmbAdr, "cmbAdr");
            this.cmbAdr.Name = "cmbAdr";
            this.cmbAdr.SelectedIndexChanged += new System.EventHandler(this.cmbAdr_SelectedIndexChanged);
            // 
            // AdrLabel
            // 
            resources.ApplyResources(this.AdrLabel, "AdrLabel");
            this.AdrLabel.Name = "AdrLabel";
            // 
            // gAlarmLevel
            // 
            this.gAlarmLevel.Controls.Add(this.txbAlarmLevel9);
            this.gAlarmLevel.Controls.Add(this.lblAlarmLevel9);
            this.gAlarmLevel.Controls.Add(this.txbAlarmLevel8);
            this.gAlarmLevel.Controls.Add(this.lblAlarmLevel8);
            this.gAlarmLevel.Controls.Add(this.txbAlarmLevel7);
            this.gAlarmLevel.Controls.Add(this.lblAlarmLevel7);
            this.gAlarmLevel.Controls.Add(this.txbAlarmLevel6);
            this.gAlarmLevel.Controls.Add(this.lblAlarmLevel6);
            this.gAlarmLevel.Controls.Add(this.txbAlarmLevel5);
            this.gAlarmLevel.Controls.Add(this.lblAlarmLevel5);
            this.gAlarmLevel.Controls.Add(this.txbAlarmLevel4);
            this.gAlarmLevel.Controls.Add(this.lblAlarmLevel4);
            this.gAlarmLevel.Controls.Add(this.txbAlarmLevel3);
            this.gAlarmLevel.Controls.Add(this.lblAlarmLevel3);
            this.gAlarmLevel.Controls.Add(this.txbAlarmLevel2);
            this.gAlarmLevel.Controls.Add(this.lblAlarmLevel2);
            this.gAlarmLevel.Controls.Add(this.txbAlarmLevel1);
            this.gAlarmLevel.Controls.Add(this.lblAlarmLevel1);
            resources.ApplyResources(this.gAlarmLevel, "gAlarmLevel");
            this.gAlarmLevel.Name = "gAlarmLevel";
            this.gAlarmLevel.TabStop = false;
            // 
            // txbAlarmLevel9
            // 
            resources.ApplyResources(this.txbAlarmLevel9, "txbAlarmLevel9");
            this.txbAlarmLevel9.Name = "txbAlarmLevel9";
            // 
            // lblAlarmLevel9
            // 
            resources.ApplyResources(this.lblAlarmLevel9, "lblAlarmLevel9");
            this.lblAlarmLevel9.Name = "lblAlarmLevel9";
            // 
            // txbAlarmLevel8
            // 
            resources.ApplyResources(this.txbAlarmLevel8, "txbAlarmLevel8");
            this.txbAlarmLevel8.Name = "txbAlarmLevel8";
            // 
            // lblAlarmLevel8
            // 
            resources.ApplyResources(this.lblAlarmLevel8, "lblAlarmLevel8");
            this.lblAlarmLevel8.Name = "lblAlarmLevel8";
            // 
            // txbAlarmLevel7
            // 
            resources.ApplyResources(this.txbAlarmLevel7, "txbAlarmLevel7");
            this.txbAlarmLevel7.Name = "txbAlarmLevel7";
            // 
            // lblAlarmLevel7
            // 
            resources.ApplyResources(this.lblAlarmLevel7, "lblAlarmLevel7");
            this.lblAlarmLevel7.Name = "lblAlarmLevel7";
            // 
            // txbAlarmLevel6
            // 
            resources.ApplyResources(this.txbAlarmLevel6, "txbAlarmLevel6");
            this.txbAlarmLevel6.Name = "txbAlarmLevel6";
            // 
            // lblAlarmLevel6
            // 
            resources.ApplyResources(this.lblAlarmLevel6, "lblAlarmLevel6");
            this.lblAlarmLevel6.Name = "lblAlarmLevel6";
            // 
            // txbAlarmLevel5
            // 
            resources.ApplyResources(this.txbAlarmLevel5, "txbAlarmLevel5");
            this.txbAlarmLevel5.Name = "txbAlarmLevel5";
            // 
            // lblAlarmLevel5
            // 
            resources.ApplyResources(this.lblAlarmLevel5, "lblAlarmLevel5");
            this.lblAlarmLevel5.Name = "lblAlarmLevel5";
            // 
            // txbAlarmLevel4
            // 
            resources.ApplyResources(this.txbAlarmLevel4, "txbAlarmLevel4");
            this.txbAlarmLevel4.Name = "txbAlarmLevel4";
            // 
            // lblAlarmLevel4
            // 
            resources.ApplyResources(this.lblAlarmLevel4, "lblAlarmLevel4");
            this.lblAlarmLevel4.Name = "lblAlarmLevel4";
            // 
            // txbAlarmLevel3
            // 
            resources.ApplyResources(this.txbAlarmLevel3, "txbAlarmLevel3");
            this.txbAlarmLevel3.Name = "txbAlarmLevel3";
            // 
            // lblAlarmLevel3
            // 
            resources.ApplyResources(this.lblAlarmLevel3, "lblAlarmLevel3");
            this.lblAlarmLevel3.Name = "lblAlarmLevel3";
            // 
            // txbAlarmLevel2
            // 
            resources.ApplyResources(this.txbAlarmLevel2, "txbAlarmLevel2");
            this.txbAlarmLevel2.Name = "txbAlarmLevel2";
            // 
            // lblAlarmLevel2
            // 
            resources.ApplyResources(this.lblAlarmLevel2, "lblAlarmLevel2");
            this.lblAlarmLevel2.Name = "lblAlarmLevel2";
            // 
            // txbAlarmLevel1
            // 
            resources.ApplyResources(this.txbAlarmLevel1, "txbAlarmLevel1");
            this.txbAlarmLevel1.Name = "txbAlarmLevel1";
            // 
            // lblAlarmLevel1
            // 
            resources.ApplyResources(this.lblAlarmLevel1, "lblAlarmLevel1");
            this.lblAlarmLevel1.Name = "lblAlarmLevel1";
            // 
            // gPID
            // 
            this.gPID.Controls.Add(this.panel1);
            resources.ApplyResources(this.gPID, "gPID");
            this.gPID.Name = "gPID";
            this.gPID.TabStop = false;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.tableLayoutPanel);
            this.panel1.Name = "panel1";
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // btnClear
            // 
            resources.ApplyResources(this.btnClear, "btnClear");
            this.btnClear.Name = "btnClear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnDone
            // 
            resources.ApplyResources(this.btnDone, "btnDone");
            this.btnDone.Name = "btnDone";
            this.btnDone.UseVisualStyleBackColor = true;
            this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // DGPSensor_PID
            // 
            this.AcceptButton = this.btnDone;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.gPID);
            this.Controls.Add(this.gAlarmLevel);
            this.Controls.Add(this.cmbAdr);
            this.Controls.Add(this.AdrLabel);
            this.Controls.Add(this.cmbType);
            this.Controls.Add(this.typeLabel);
            this.Controls.Add(this.txbPanelID);
            this.Controls.Add(this.panelLabel);
            this.Controls.Add(this.txbPoint);
            this.Controls.Add(this.PointLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DGPSensor_PID_AL";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.DevicePID_Load);
            this.gAlarmLevel.ResumeLayout(false);
            this.gAlarmLevel.PerformLayout();
            this.gPID.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label PointLabel;
        private System.Windows.Forms.TextBox txbPoint;
        private System.Windows.Forms.Label panelLabel;
        private System.Windows.Forms.TextBox txbPanelID;
        private System.Windows.Forms.Label typeLabel;
        private System.Windows.Forms.ComboBox cmbType;
        private System.Windows.Forms.ComboBox cmbAdr;
        private System.Windows.Forms.Label AdrLabel;
        private System.Windows.Forms.GroupBox gAlarmLevel;
        private System.Windows.Forms.TextBox txbAlarmLevel1;
        private System.Windows.Forms.Label lblAlarmLevel1;
        private System.Windows.Forms.TextBox txbAlarmLevel8;
        private System.Windows.Forms.Label lblAlarmLevel8;
        private System.Windows.Forms.TextBox txbAlarmLevel7;
        private System.Windows.Forms.Label lblAlarmLevel7;
        private System.Windows.Forms.TextBox txbAlarmLevel6;
        private System.Windows.Forms.Label lblAlarmLevel6;
        private System.Windows.Forms.TextBox txbAlarmLevel5;
        private System.Windows.Forms.Label lblAlarmLevel5;
        private System.Windows.Forms.TextBox txbAlarmLevel4;
        private System.Windows.Forms.Label lblAlarmLevel4;
        private System.Windows.Forms.TextBox txbAlarmLevel3;
        private System.Windows.Forms.Label lblAlarmLevel3;
        private System.Windows.Forms.TextBox txbAlarmLevel2;
        private System.Windows.Forms.Label lblAlarmLevel2;
        private System.Windows.Forms.GroupBox gPID;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnDone;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TextBox txbAlarmLevel9;
        private System.Windows.Forms.Label lblAlarmLevel9;
    }
}

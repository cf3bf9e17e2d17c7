using System;

namespace Classic.ConfigurationControl.DGP
{
    public partial class DoorGroupItemEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mOkBt = new System.Windows.Forms.Button();
            this.mSaveBt = new System.Windows.Forms.Button();
            this.mCancelBt = new System.Windows.Forms.Button();
            this.mTimezone = new System.Windows.Forms.ComboBox();
            this.labelTimezones = new System.Windows.Forms.Label();
            this.mActiveList = new System.Windows.Forms.ListBox();
            this.labelZoneName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mOkBt
            // 
            this.mOkBt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mOkBt.Location = new System.Drawing.Point(229, 70);
            this.mOkBt.Name = "mOkBt";
            this.mOkBt.Size = new System.Drawing.Size(75, 23);
            this.mOkBt.TabIndex = 16;
            this.mOkBt.Text = "Cancel";
            this.mOkBt.UseVisualStyleBackColor = true;
            // 
            // mSaveBt
            // 
            this.mSaveBt.Location = new System.Drawing.Point(229, 12);
            this.mSaveBt.Name = "mSaveBt";
            this.mSaveBt.Size = new System.Drawing.Size(75, 23);
            this.mSaveBt.TabIndex = 15;
            this.mSaveBt.Text = "Save";
            this.mSaveBt.UseVisualStyleBackColor = true;
            this.mSaveBt.Click += new System.EventHandler(this.SaveBt_Click);
            // 
            // mCancelBt
            // 
            this.mCancelBt.Location = new System.Drawing.Point(229, 41);
            this.mCancelBt.Name = "mCancelBt";
            this.mCancelBt.Size = new System.Drawing.Size(75, 23);
            this.mCancelBt.TabIndex = 14;
            this.mCancelBt.Text = "OK";
            this.mCancelBt.UseVisualStyleBackColor = true;
            this.mCancelBt.Click += new System.EventHandler(this.CancelBt_Click);
            // 
            // mTimezone
            // 
            this.mTimezone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mTimezone.FormattingEnabled = true;
            this.mTimezone.Location = new System.Drawing.Point(12, 28);
            this.mTimezone.Name = "mTimezone";
            this.mTimezone.Size = new System.Drawing.Size(211, 21);
            this.mTimezone.TabIndex = 17;
            this.mTimezone.SelectedIndexChanged += new System.EventHandler(this.SelectTimeZoneClass);
            // 
            // labelTimezones
            // 
            this.labelTimezones.AutoSize = true;
            this.labelTimezones.Location = new System.Drawing.Point(9, 12);
            this.labelTimezones.Name = "labelTimezones";
            this.labelTimezones.Size = new System.Drawing.Size(82, 13);
            this.labelTimezones.TabIndex = 18;
            this.labelTimezones.Text = "Select Timezone";
            // 
            // mActiveList
            // 
            this.mActiveList.FormattingEnabled = true;
            this.mActiveList.Location = new System.Drawing.Point(12, 68);
            this.mActiveList.Name = "mActiveType";
            this.mActiveList.Size = new System.Drawing.Size(211, 121);
            this.mActiveList.TabIndex = 19;
            // 
            // labelZoneName
            // 
            this.labelZoneName.AutoSize = true;
            this.labelZoneName.Location = new System.Drawing.Point(9, 52);
            this.labelZoneName.Name = "labelZoneName";
            this.labelZoneName.Size = new System.Drawing.Size(59, 13);
            this.labelZoneName.TabIndex = 20;
            this.labelZoneName.Text = "Zone Name";
            // 
            // DoorGroupItemEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(314, 203);
            this.Controls.Add(this.labelZoneName);
            this.Controls.Add(this.mActiveList);
            this.Controls.Add(this.labelTimezones);
            this.Controls.Add(this.mTimezone);
            this.Controls.Add(this.mOkBt);
            this.Controls.Add(this.mSaveBt);
            this.Controls.Add(this.mCancelBt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DoorGroupItemEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DoorGroupItemEditor";
            this.Load += new System.EventHandler(this.DoorGroupItemEditor_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button mOkBt;
        private System.Windows.Forms.Button mSaveBt;
        private System.Windows.Forms.Button mCancelBt;
        private System.Windows.Forms.ComboBox mTimezone;
        private System.Windows.Forms.Label labelTimezones;
        private System.Windows.Forms.ListBox mActiveList;
        private System.Windows.Forms.Label labelZoneName;
    }
}

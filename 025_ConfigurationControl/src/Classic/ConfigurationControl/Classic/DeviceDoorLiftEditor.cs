/*
 * A dialog of sixteen checkboxes that mirror sixteen numbered columns, fieldname1 to fieldname16,
 * of one table row picked by dgp_id. LoadData reads that row and ticks the boxes. SaveData writes
 * each box back as 1 or 0. GetValue turns the same boxes into a readable On/Off summary. All three
 * methods find the boxes at run time by the names chk_1 to chk_16, so those names tie the layout
 * to the column numbers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ZalvaRel.Configuration;
namespace Classic.ConfigurationControl.Classic
{
    public class DeviceDoorLiftEditor : Form
    {
        #region Public members
        /// <summary>
        /// The window is sized to fit the table panel, and both header labels take their text from
        /// the culture resources.
        /// </summary>
        public DeviceDoorLiftEditor() : base()
        {
            InitializeComponent();
            // Size is a struct, so it is copied, changed and assigned back, because
            // ClientSize.Height cannot be set in place.
            Size s = ClientSize;
            s.Height = tlpMain.Height;
            ClientSize = s;
            label1.Text = Config.CultureResources.GetString("Button functionning reporting");
            label2.Text = Config.CultureResources.GetString("Lift");
        }
        /// <summary>
        /// Builds, for example with fieldname "btn", tablename "door" and dgp_id 5, the query
        /// "SELECT btn1, btn2, ..., btn16 FROM door WHERE dgp_id=5". Only the first returned row is
        /// read, so the query must return at least one row, and column i-1 feeds chk_i.
        /// </summary>
        public void LoadData(IDbCommand dbCommand, string tablename, string fieldname, int dgp_id)
        {
            StringBuilder strSQL = new StringBuilder("SELECT ");
            for (int i = 1; i <= 16; i++)
            {
                strSQL.Append(fieldname + i.ToString());
                if (i < 16) strSQL.Append(", ");
            }
            strSQL.Append(" FROM ");
            strSQL.Append(tablename);
            strSQL.Append(" WHERE dgp_id=");
            strSQL.Append(dgp_id.ToString());

            List<object[]> row = DBMgr.GetArray(dbCommand, strSQL.ToString());
            for (int i = 1; i <= 16; i++)
            {
                // Searching all children is needed because the boxes sit inside tlpMain, not
                // directly on the form; a name found zero times or more than once is skipped.
                Control[] cs = Controls.Find("chk_"+i.ToString(), true);
                if (cs.Length == 1)
                {
                    CheckBox chk = (CheckBox)cs[0];
                    // A DBNull cell gives an empty string from ToString, so it falls into the
                    // unticked case.
                    object data = row[0][i - 1];
                    // An empty value, "-1" or "0" leaves the box unticked. Any other stored value
                    // ticks it.
                    if (string.IsNullOrEmpty(data.ToString()))
                    {
                        chk.Checked = false;
                    }
                    else if (data.ToString() == "-1" || data.ToString() == "0")
                    {
                        chk.Checked = false;
                    }
                    else
                    {
                        chk.Checked = true;
                    }
                }
            }
        }
        /// <summary>
        /// Builds, for example, "UPDATE door SET btn1=1, btn2=0, ..., btn16=0 WHERE dgp_id=5" and
        /// runs it on the caller's command, replacing its CommandText. A stored value such as 2
        /// loads as ticked and is saved back as 1.
        /// </summary>
        public void SaveData(IDbCommand dbCommand, string tablename, string fieldname, int dgp_id)
        {
            StringBuilder strSQL = new StringBuilder("UPDATE ");
            strSQL.Append(tablename);
            strSQL.Append(" SET ");

            for (int i = 1; i <= 16; i++)
            {
                Control[] cs = Controls.Find("chk_" + i.ToString(), true);
                if (cs.Length == 1)
                {
                    CheckBox chk = (CheckBox)cs[0];
                    strSQL.Append(fieldname);
                    strSQL.Append(i.ToString());
                    strSQL.Append("=");
                    if (chk.Checked)
                    {
                        strSQL.Append('1');
                    }
                    else
                    {
                        strSQL.Append('0');
                    }
                    if (i < 16) strSQL.Append(", ");
                }
            }
            strSQL.Append(" WHERE dgp_id=");
            strSQL.Append(dgp_id.ToString());

            dbCommand.CommandText = strSQL.ToString();
            dbCommand.ExecuteNonQuery();
        }
        /// <summary>
        /// Each box adds its number, a separator taken from StringTable, and the localized On or
        /// Off followed by "; ". A box not found exactly once adds "-1, " instead.
        /// </summary>
        public string GetValue()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i <= 16; i++)
            {
                Control[] cs = Controls.Find("chk_" + i.ToString(), true);
                if (cs.Length == 1)
                {
                    CheckBox chk = (CheckBox)cs[0];
                    sb.Append(i.ToString() + StringTable.ni(-593032668));
                    if (chk.Checked)
                    {
                        sb.Append(Config.CultureResources.GetString("On") + "; ");
                    }
                    else
                    {
                        sb.Append(Config.CultureResources.GetString("Off") + "; ");
                    }
                }
                else
                    sb.Append("-1, ");
            }
            return sb.ToString();
        }
        #endregion

        #region Protected members

        protected int fieldname;

        #endregion

        #region Private members

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceDoorLiftEditor));
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.chk_2 = new System.Windows.Forms.CheckBox();
            this.chk_1 = new System.Windows.Forms.CheckBox();
            this.chk_4 = new System.Windows.Forms.CheckBox();
            this.chk_3 = new System.Windows.Forms.CheckBox();
            this.chk_6 = new System.Windows.Forms.CheckBox();
            this.chk_5 = new System.Windows.Forms.CheckBox();
            this.chk_8 = new System.Windows.Forms.CheckBox();
            this.chk_7 = new System.Windows.Forms.CheckBox();
            this.chk_10 = new System.Windows.Forms.CheckBox();
            this.chk_9 = new System.Windows.Forms.CheckBox();
            this.chk_12 = new System.Windows.Forms.CheckBox();
            this.chk_11 = new System.Windows.Forms.CheckBox();
            this.chk_14 = new System.Windows.Forms.CheckBox();
            this.chk_15 = new System.Windows.Forms.CheckBox();
            this.chk_13 = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.chk_16 = new System.Windows.Forms.CheckBox();
            this.tlpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            resources.ApplyResources(this.tlpMain, "tlpMain");
            this.tlpMain.Controls.Add(this.chk_2, 1, 8);
            this.tlpMain.Controls.Add(this.chk_1, 0, 8);
            this.tlpMain.Controls.Add(this.chk_4, 1, 7);
            this.tlpMain.Controls.Add(this.chk_3, 0, 7);
            this.tlpMain.Controls.Add(this.chk_6, 1, 6);
            this.tlpMain.Controls.Add(this.chk_5, 0, 6);
            this.tlpMain.Controls.Add(this.chk_8, 1, 5);
            this.tlpMain.Controls.Add(this.chk_7, 0, 5);
            this.tlpMain.Controls.Add(this.chk_10, 1, 4);
            this.tlpMain.Controls.Add(this.chk_9, 0, 4);
            this.tlpMain.Controls.Add(this.chk_12, 1, 3);
            this.tlpMain.Controls.Add(this.chk_11, 0, 3);
            this.tlpMain.Controls.Add(this.chk_14, 1, 2);
            this.tlpMain.Controls.Add(this.chk_15, 1, 1);
            this.tlpMain.Controls.Add(this.chk_13, 0, 1);
            this.tlpMain.Controls.Add(this.label1, 0, 0);
            this.tlpMain.Controls.Add(this.label2, 1, 0);
            this.tlpMain.Controls.Add(this.chk_16, 0, 2);
            this.tlpMain.Name = "tlpMain";
            // 
            // chk_2
            // 
            resources.ApplyResources(this.chk_2, "chk_2");
            this.chk_2.Name = "chk_2";
            this.chk_2.UseVisualStyleBackColor = true;
            // 
            // chk_1
            // 
            resources.ApplyResources(this.chk_1, "chk_1");
            this.chk_1.Name = "chk_1";
            this.chk_1.UseVisualStyleBackColor = true;
            // 
            // chk_4
            // 
            resources.ApplyResources(this.chk_4, "chk_4");
            this.chk_4.Name = "chk_4";
            this.chk_4.UseVisualStyleBackColor = true;
            // 
            // chk_3
            // 
            resources.ApplyResources(this.chk_3, "chk_3");
            this.chk_3.Name = "chk_3";
            this.chk_3.UseVisualStyleBackColor = true;
            // 
            // chk_6
            // 
            resources.ApplyResources(this.chk_6, "chk_6");
            this.chk_6.Name = "chk_6";
            this.chk_6.UseVisualStyleBackColor = true;
            // 
            // chk_5
            // 
            resources.ApplyResources(this.chk_5, "chk_5");
            this.chk_5.Name = "chk_5";
            this.chk_5.UseVisualStyleBackColor = true;
            // 
            // chk_8
            // 
            resources.ApplyResources(this.chk_8, "chk_8");
            this.chk_8.Name = "chk_8";
            this.chk_8.UseVisualStyleBackColor = true;
            // 
            // chk_7
            // 
            resources.ApplyResources(this.chk_7, "chk_7");
            this.chk_7.Name = "chk_7";
            this.chk_7.UseVisualStyleBackColor = true;
            // 
            // chk_10
            // 
            resources.ApplyResources(this.chk_10, "chk_10");
            this.chk_10.Name = "chk_10";
            this.chk_10.UseVisualStyleBackColor = true;
            // 
            // chk_9
            // 
            resources.ApplyResources(this.chk_9, "chk_9");
            this.chk_9.Name = "chk_9";
            this.chk_9.UseVisualStyleBackColor = true;
            // 
            // chk_12
            // 
            resources.ApplyResources(this.chk_12, "chk_12");
            this.chk_12.Name = "chk_12";
            this.chk_12.UseVisualStyleBackColor = true;
            // 
            // chk_11
            // 
            resources.ApplyResources(this.chk_11, "chk_11");
            this.chk_11.Name = "chk_11";
            this.chk_11.UseVisualStyleBackColor = true;
            // 
            // chk_14
            // 
            resources.ApplyResources(this.chk_14, "chk_14");
            this.chk_14.Name = "chk_14";
            this.chk_14.UseVisualStyleBackColor = true;
            // 
            // chk_15
            // 
            resources.ApplyResources(this.chk_15, "chk_15");
            this.chk_15.Name = "chk_15";
            this.chk_15.UseVisualStyleBackColor = true;
            // 
            // chk_13
            // 
            resources.ApplyResources(this.chk_13, "chk_13");
            this.chk_13.Name = "chk_13";
            this.chk_13.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // chk_16
            // 
            resources.ApplyResources(this.chk_16, "chk_16");
            this.chk_16.Name = "chk_16";
            this.chk_16.UseVisualStyleBackColor = true;
            // 
            // DeviceDoorLiftEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlpMain);
            this.Name = "DeviceDoorLiftEditor";
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        /// <summary>
        /// Row 0 of the panel holds the two labels and rows 1 to 8 hold the boxes, odd numbers in
        /// column 0 and even in column 1. The exceptions are row 1, which holds 13 and 15, and row
        /// 2, which holds 16 and 14.
        /// </summary>
        private TableLayoutPanel tlpMain;
        private Label label1;
        private Label label2;
        private CheckBox chk_2;
        private CheckBox chk_1;
        private CheckBox chk_4;
        private CheckBox chk_3;
        private CheckBox chk_6;
        private CheckBox chk_5;
        private CheckBox chk_8;
        private CheckBox chk_7;
        private CheckBox chk_10;
        private CheckBox chk_9;
        private CheckBox chk_12;
        private CheckBox chk_11;
        private CheckBox chk_14;
        private CheckBox chk_15;
        private CheckBox chk_13;
        private CheckBox chk_16;
        
        #endregion
    }
}

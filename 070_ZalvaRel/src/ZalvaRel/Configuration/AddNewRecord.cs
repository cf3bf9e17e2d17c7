using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ZalvaRel.Configuration
{
    /// <summary>
    /// The AddNewRecord form.
    /// </summary>
    public class AddNewRecord : Form
    {
        private readonly GetTextDelegate getText;
        private ENewRec recordType;
        private TAddType addRecordData;
        private IContainer components;
        private Button btOK;
        private TextBox tbItemPos;
        private TextBox tbItemRangeTo;
        private Label lbRangeTo;
        private Button btCancel;
        private ToolStrip toolStrip1;
        private ToolStripSplitButton tsbInsertPos;
        private ToolStripMenuItem miInsertThisPos;
        private ToolStripMenuItem miInsertRange;
        private ToolStripMenuItem miInsertAll;
        private GroupBox grpInsertRange;
        /// <summary>
        /// Initializes a new instance of the <see cref="AddNewRecord"/> class.
        /// </summary>
        /// <param name="recType">The type of the record.</param>
        /// <param name="getTextFunParam">The get text fun parameter.</param>
        public AddNewRecord(ENewRec recType, GetTextDelegate getTextFunParam)
        {
            recordType = recType;
            getText = getTextFunParam;
            InitializeComponent();
        }

        /// <summary>
        /// Gets the add record data.
        /// </summary>
        /// <returns></returns>
        public TAddType GetAddRecData()
        {
            // The data may come from a rejected OK press, so callers should trust it only when
            // ShowDialog returned OK.
            return addRecordData;
        }

        /// <summary>
        /// Modifies the state of the controls.
        /// </summary>
        private void ModifyControlsState()
        {
            // Values other than these three leave the enabled state unchanged.
            switch (recordType)
            {
                case ENewRec.nrRange:
                    tbItemPos.Enabled = true;
                    tbItemRangeTo.Enabled = true;
                    lbRangeTo.Enabled = true;
                    break;
                case ENewRec.nrAtPos:
                    tbItemPos.Enabled = true;
                    tbItemRangeTo.Enabled = false;
                    lbRangeTo.Enabled = false;
                    break;
                case ENewRec.nrFirst:
                    tbItemPos.Enabled = false;
                    tbItemRangeTo.Enabled = false;
                    lbRangeTo.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Parses a position box, returning -1 when the text is not a valid int.
        /// </summary>
        private static int ParsePos(string text)
        {
            int value;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : -1;
        }

        /// <summary>
        /// Handles the Click event of the btOK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btOK_Click(object sender, EventArgs e)
        {
            // The fields are written before validation, so a rejected OK press still leaves its
            // values in addRecordData.
            addRecordData.addType = recordType;
            // An empty box becomes -1, which the checks below treat as a missing position.
            addRecordData.fromRange = (!string.IsNullOrEmpty(tbItemPos.Text)) ? ParsePos(tbItemPos.Text) : -1;
            addRecordData.toRange = (!string.IsNullOrEmpty(tbItemRangeTo.Text)) ? ParsePos(tbItemRangeTo.Text) : -1;

            // nrFirst needs no position, so it is accepted with whatever the boxes hold, usually
            // -1.
            if (recordType == ENewRec.nrAtPos)
            {
                if (addRecordData.fromRange < 0)
                {
                    MessageBox.Show(getText("BadItemPos"), getText("ConfigName"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                    // Setting DialogResult to None cancels the close that btOK's DialogResult.OK
                    // would otherwise trigger, so the dialog stays open for correction.
                    DialogResult = DialogResult.None;
                }
            }
            else if (recordType == ENewRec.nrRange)
            {
                // Both ends are required. Equal ends pass, since only from > to is rejected: 5 to
                // 5 is accepted, 7 to 3 is not.
                if (addRecordData.fromRange < 0 || addRecordData.toRange < 0)
                {
                    MessageBox.Show(this, getText("BadItemRange1"), getText("ConfigName"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                    DialogResult = DialogResult.None;
                }
                else if (addRecordData.fromRange > addRecordData.toRange)
                {
                    MessageBox.Show(this, getText("BadItemRange2"), getText("ConfigName"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                    DialogResult = DialogResult.None;
                }
            }
        }

        /// <summary>
        /// Handles the Load event of the AddNewRecord control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void AddNewRecord_Load(object sender, EventArgs e)
        {
            // These are reset before first display so a caller cancelling at once gets -1 for both
            // ends.
            addRecordData.fromRange = -1;
            addRecordData.toRange = -1;
            // This applies the mode passed to the constructor, since the controls do not exist
            // until InitializeComponent has run.
            this.ModifyControlsState();
        }

        /// <summary>
        /// Handles the KeyPress event of the tbItemPos control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyPressEventArgs"/> instance containing the event data.</param>
        private void tbItemPos_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 8 is Backspace, allowed so typed digits can still be erased.
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != 8)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the KeyPress event of the tbItemRangeTo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyPressEventArgs"/> instance containing the event data.</param>
        private void tbItemRangeTo_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != 8)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Sets the menu item.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private static void SetMenuItem(object sender)
        {
            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            // OwnerItem is the split button, so its caption shows the chosen mode.
            toolStripMenuItem.OwnerItem.Text = toolStripMenuItem.Text;
            toolStripMenuItem.OwnerItem.Tag = toolStripMenuItem.Tag;
        }

        /// <summary>
        /// Handles the Click event of the menuItems control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void menuItems_Click(object sender, EventArgs e)
        {
            SetMenuItem(sender);
            // This must follow SetMenuItem, which copies the chosen item's Tag onto tsbInsertPos.
            // The menu Tags must equal ENewRec numeric values.
            recordType = (ENewRec)Convert.ToInt32(tsbInsertPos.Tag, CultureInfo.InvariantCulture);
            ModifyControlsState();
        }

        /// <summary>
        /// Handles the ButtonClick event of the tsbInsertPos control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void tsbInsertPos_ButtonClick(object sender, EventArgs e)
        {
            // Clicking the button face opens the list instead of repeating the last choice, so the
            // mode is always picked explicitly.
            tsbInsertPos.ShowDropDown();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddNewRecord));
            this.btOK = new Button();
            this.tbItemPos = new TextBox();
            this.tbItemRangeTo = new TextBox();
            this.lbRangeTo = new Label();
            this.btCancel = new Button();
            this.toolStrip1 = new ToolStrip();
            this.tsbInsertPos = new ToolStripSplitButton();
            this.miInsertThisPos = new ToolStripMenuItem();
            this.miInsertRange = new ToolStripMenuItem();
            this.miInsertAll = new ToolStripMenuItem();
            this.grpInsertRange = new GroupBox();
            this.toolStrip1.SuspendLayout();
            this.grpInsertRange.SuspendLayout();
            this.SuspendLayout();
            //
            // btOK
            //
            this.btOK.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new EventHandler(btOK_Click);
            //
            // tbItemPos
            //
            resources.ApplyResources(this.tbItemPos, "tbItemPos");
            this.tbItemPos.Name = "tbItemPos";
            this.tbItemPos.KeyPress += new KeyPressEventHandler(tbItemPos_KeyPress);
            //
            // tbItemRangeTo
            //
            resources.ApplyResources(this.tbItemRangeTo, "tbItemRangeTo");
            this.tbItemRangeTo.Name = "tbItemRangeTo";
            this.tbItemRangeTo.KeyPress += new KeyPressEventHandler(tbItemRangeTo_KeyPress);
            //
            // lbRangeTo
            //
            resources.ApplyResources(this.lbRangeTo, "lbRangeTo");
            this.lbRangeTo.Name = "lbRangeTo";
            //
            // btCancel
            //
            this.btCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            //
            // toolStrip1
            //
            this.toolStrip1.Items.AddRange(new ToolStripItem[]
            {
                this.tsbInsertPos
            });
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.TabStop = true;
            //
            // tsbInsertPos
            //
            this.tsbInsertPos.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.miInsertThisPos,
                this.miInsertRange,
                this.miInsertAll
            });
            resources.ApplyResources(this.tsbInsertPos, "tsbInsertPos");
            this.tsbInsertPos.Name = "tsbInsertPos";
            this.tsbInsertPos.Tag = "0";
            this.tsbInsertPos.ButtonClick += new EventHandler(tsbInsertPos_ButtonClick);
            //
            // miInsertThisPos
            //
            this.miInsertThisPos.Name = "miInsertThisPos";
            resources.ApplyResources(this.miInsertThisPos, "miInsertThisPos");
            this.miInsertThisPos.Tag = "3";
            this.miInsertThisPos.Click += new EventHandler(menuItems_Click);
            //
            // miInsertRange
            //
            this.miInsertRange.Name = "miInsertRange";
            resources.ApplyResources(this.miInsertRange, "miInsertRange");
            this.miInsertRange.Tag = "0";
            this.miInsertRange.Click += new EventHandler(menuItems_Click);
            //
            // miInsertAll
            //
            this.miInsertAll.Name = "miInsertAll";
            resources.ApplyResources(this.miInsertAll, "miInsertAll");
            this.miInsertAll.Tag = "2";
            this.miInsertAll.Click += new EventHandler(menuItems_Click);
            //
            // grpInsertRange
            //
            this.grpInsertRange.Controls.Add(this.lbRangeTo);
            this.grpInsertRange.Controls.Add(this.tbItemRangeTo);
            this.grpInsertRange.Controls.Add(this.tbItemPos);
            this.grpInsertRange.FlatStyle = FlatStyle.Popup;
            resources.ApplyResources(this.grpInsertRange, "grpInsertRange");
            this.grpInsertRange.Name = "grpInsertRange";
            this.grpInsertRange.TabStop = false;
            //
            // AddNewRecord
            //
            this.AcceptButton = this.btOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.grpInsertRange);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddNewRecord";
            this.ShowIcon = false;
            this.Load += new EventHandler(AddNewRecord_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.grpInsertRange.ResumeLayout(false);
            this.grpInsertRange.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}

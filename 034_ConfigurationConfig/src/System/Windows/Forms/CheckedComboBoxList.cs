/*
 * Builds a drop-down combo box whose list holds checkboxes, with "check all" and "uncheck all"
 * links along its bottom edge. The inner CheckedListBox and a FlowLayoutPanel of links sit in
 * m_DropDownPanel, which OnCreateHost hands to ComboBoxEx so it can be shown as the pop-up. Items
 * and check state live only in the inner list. When ComboBoxEx raises DropDownClosed, the checked
 * items are written into the combo's Text, so Text stays stale while the pop-up is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace System.Windows.Forms
{
    public class CheckedComboBoxList : ComboBoxEx
    {
        /// <summary>
        /// Holds all items and their check state; Items, CheckedItems and SetItemChecked all go
        /// straight to it.
        /// </summary>
        private CheckedListBox m_CheckedListBox = new CheckedListBox();
        private Panel m_DropDownPanel = new Panel();

        #region Constructors

        public CheckedComboBoxList()
        {
            this.DropDownClosed += new EventHandler(CheckedComboBoxList_DropDownClosed);
            // Makes one click toggle an item instead of needing a select click and then a check
            // click.
            m_CheckedListBox.CheckOnClick = true;
            AddControlsToTheDropDownPanel();
        }

        #endregion

        #region Private Methods

        LinkLabel CreateLinkLabel(string text, string name)
        {
            LinkLabel lbl = new LinkLabel() { Text = text, Name = name, Dock = DockStyle.Bottom };
            lbl.Click += new EventHandler(ControlButtons_Click);
            lbl.AutoSize = true;
            return lbl;
        }

        /// <summary>
        /// The list is added before the link bar on purpose: WinForms docks controls in reverse
        /// order of the collection, so the bottom-docked bar is placed first and the Fill-docked
        /// list takes the space above it.
        /// </summary>
        void AddControlsToTheDropDownPanel()
        {
            m_CheckedListBox.Dock = DockStyle.Fill;
            m_CheckedListBox.Margin = new Padding(0);

            FlowLayoutPanel flPnl = new FlowLayoutPanel();
            flPnl.FlowDirection = FlowDirection.LeftToRight;

            LinkLabel lblChkAll = CreateLinkLabel(ConfigurationConfig.Properties.Resources.CheckAllText, "checkall");
            LinkLabel lblUnchkAll = CreateLinkLabel(ConfigurationConfig.Properties.Resources.UncheckAllText, "uncheckall");
            flPnl.Controls.Add(lblChkAll);
            flPnl.Controls.Add(lblUnchkAll);

            flPnl.Dock = DockStyle.Bottom;
            flPnl.Height = 20;
            flPnl.Margin = new Padding(0);
            flPnl.Padding = new Padding(0);

            m_DropDownPanel.Controls.Add(m_CheckedListBox);
            m_DropDownPanel.Controls.Add(flPnl);
            m_DropDownPanel.Invalidate();
        }

        void ControlButtons_Click(object sender, EventArgs e)
        {
            // Any sender whose Name is not exactly "checkall" unchecks every item, so the link
            // names set in AddControlsToTheDropDownPanel must match this string.
            this.SetAll((sender as Control).Name == "checkall");
        }

        /// <summary>
        /// Joins the checked items' ToString values with ";" and drops the trailing separator. For
        /// example, checked "A" and "C" give "A;C", and no checked items give an empty Text.
        /// </summary>
        void CheckedComboBoxList_DropDownClosed(object sender, EventArgs e)
        {
            System.Text.StringBuilder sb = new StringBuilder();

            foreach (var item in m_CheckedListBox.CheckedItems)
            {
                sb.Append(item.ToString() + ";");
            }

            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            this.Text = sb.ToString();
        }

        #endregion

        #region Protected Methods

        protected override Control OnCreateHost()
        {
            return m_DropDownPanel;
        }

        #endregion

        #region Public Methods

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        [Localizable(true)]
        public CheckedListBox.ObjectCollection Items
        {
            get { return m_CheckedListBox.Items; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CheckedListBox.CheckedItemCollection CheckedItems
        {
            get { return m_CheckedListBox.CheckedItems; }
        }

        public void SetItemChecked(int index, bool value)
        {
            m_CheckedListBox.SetItemChecked(index, value);
        }

        /// <summary>
        /// Does nothing when the list is empty, and leaves Text unchanged until the drop-down next
        /// closes.
        /// </summary>
        public void SetAll(bool value)
        {
            for (int i = 0; i < m_CheckedListBox.Items.Count; i++)
            {
                SetItemChecked(i, value);
            }
        }

        /// <summary>
        /// Hides Control.Enabled. It only turns the inner list and panel on or off, so the combo
        /// box itself can still open, and the getter reports the list's state.
        /// </summary>
        public new bool Enabled
        {
            get
            {
                return m_CheckedListBox.Enabled;
            }
            set
            {
                m_CheckedListBox.Enabled = value;
                m_DropDownPanel.Enabled = value;
            }
        }

        #endregion
    }
}

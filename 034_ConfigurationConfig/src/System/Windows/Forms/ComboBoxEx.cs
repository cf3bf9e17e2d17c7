/*
 * Base class for combo boxes that replace the native list with a custom pop-up. A subclass
 * supplies that control through OnCreateHost. When the handle is created, the control is wrapped
 * in a ToolStripControlHost inside a ToolStripDropDown. OnDropDown then shows the pop-up under the
 * box, and the pop-up's Closed event is passed on through this class's own DropDownClosed event.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace System.Windows.Forms
{
    public abstract class ComboBoxEx : ComboBox
    {
        #region Private Members

        private int m_DropDownHeight = 106;

        private ToolStripDropDown m_ToolStripDropDown = new ToolStripDropDown();
        private ToolStripControlHost m_ToolStripControlHost;

        #endregion

        #region Constructor

        public ComboBoxEx()
        {
            // Shrinks the native list to one pixel so that only the ToolStripDropDown is seen.
            base.DropDownHeight = 1;
        }

        #endregion

        #region Custom Events

        public event EventHandler ComboText;

        public event EventHandler DropDown;

        /// <summary>
        /// Hides ComboBox.DropDownClosed. Subscribers receive the close of the ToolStripDropDown
        /// instead of the native list's close.
        /// </summary>
        public event EventHandler DropDownClosed;

        #endregion

        #region Protected Methods

        protected abstract Control OnCreateHost();

        [DefaultValue(106)]
        public virtual new int DropDownHeight
        {
            get { return m_DropDownHeight; }
            set { m_DropDownHeight = value; }
        }

        protected Size GetDropSize()
        {
            // For example, a box 150 pixels wide with the default height gives a 150×106 pop-up.
            return new Size(this.Width, DropDownHeight);
        }

        /// <summary>
        /// The host is created in OnHandleCreated, so this needs a handle first. base.OnDropDown is
        /// not called, so ComboBox's own DropDown event is not raised from here.
        /// </summary>
        protected override void OnDropDown(EventArgs e)
        {
            if (!m_ToolStripDropDown.Visible)
            {
                m_ToolStripControlHost.Control.Size = GetDropSize();
                m_ToolStripControlHost.Control.Dock = DockStyle.Fill;

                // The y offset of this.Height places the pop-up's top edge on the box's bottom
                // edge.
                m_ToolStripDropDown.Show(this, 0, this.Height);
                m_ToolStripDropDown.Size = m_ToolStripControlHost.Size;

                m_ToolStripControlHost.Control.Location = new Point(0, 0);

                m_ToolStripControlHost.Focus();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            InitialiseDropDownControl();
        }

        #endregion

        #region Private Implementation

        void InitialiseDropDownControl()
        {
            m_ToolStripDropDown.BackColor = this.BackColor;
            m_ToolStripDropDown.AutoSize = false;

            // OnCreateHost is called here, and this runs each time a handle is created.
            m_ToolStripControlHost = new ToolStripControlHost(OnCreateHost());
            m_ToolStripControlHost.AutoSize = false;
            m_ToolStripControlHost.BackColor = m_ToolStripDropDown.BackColor;
            m_ToolStripControlHost.Control.Location = new Point(0, 0);

            m_ToolStripDropDown.Items.Add(m_ToolStripControlHost);

            m_ToolStripDropDown.Closed += new ToolStripDropDownClosedEventHandler(m_ToolStripDropDown_Closed);
        }

        void m_ToolStripDropDown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (this.IsHandleCreated && DropDownClosed != null && DropDownClosed != null)
            {
                DropDownClosed(this, e);
            }
        }
        #endregion
    }
}

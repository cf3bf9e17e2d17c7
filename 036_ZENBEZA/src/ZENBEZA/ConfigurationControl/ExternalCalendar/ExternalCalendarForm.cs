/*
 * Empty form whose layout comes from its resources and whose name comes from the string table; it
 * has no controls or logic of its own.
 */
using System.Windows.Forms;

namespace ZENBEZA.ConfigurationControl.ExternalCalendar
{
    public class ExternalCalendarForm : Form
    {
        private System.ComponentModel.IContainer components;

        public ExternalCalendarForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ExternalCalendarForm));
            this.SuspendLayout();
            resources.ApplyResources(this, StringTable.GetString2(908908028));
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = StringTable.GetString2(908879656);
            this.ResumeLayout(false);
        }
    }
}

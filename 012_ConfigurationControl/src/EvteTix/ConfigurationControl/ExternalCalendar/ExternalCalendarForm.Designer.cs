namespace EvteTix.ConfigurationControl.ExternalCalendar
{
    partial class ExternalCalendarForm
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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExternalCalendarForm));
            this.SuspendLayout();
            // 
            // ExternalCalendarForm
            // 
            resources.ApplyResources(this, StringLookup.Lookup(653568535));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = StringLookup.Lookup(653579001);
            this.ResumeLayout(false);
        }
    }
}

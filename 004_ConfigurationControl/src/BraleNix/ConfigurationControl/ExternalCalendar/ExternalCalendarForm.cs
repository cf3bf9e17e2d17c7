/*
 * Empty form whose properties come only from its resource entries. It adds no controls and no
 * behavior of its own.
 */
namespace BraleNix.ConfigurationControl.ExternalCalendar {

  using System.ComponentModel;
  using System.Windows.Forms;

  public class ExternalCalendarForm : Form {

    private IContainer components;

    public ExternalCalendarForm() {
      this.InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && this.components != null) {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(ExternalCalendarForm));
      this.SuspendLayout();
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Name = "ExternalCalendarForm";
      this.ResumeLayout(false);
    }

  }

}

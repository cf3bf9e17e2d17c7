using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Scheduler.Config;

namespace Scheduler.Control
{
    /// <summary>
    /// Chooses a task's panels among the panels in the database. Panels whose id is in the used
    /// list (taken by other tasks) are not offered; the task's current panels start checked.
    /// </summary>
    public class PanelSelectForm : Form
    {
        private readonly CheckedListBox panelsListBox = new CheckedListBox();
        private readonly Button okButton = new Button();
        private readonly Button cancelButton = new Button();

        public PanelSelectForm(PanelData[] availablePanels, PanelData[] currentPanels, List<int> usedPanelIds)
        {
            this.panelsListBox.Dock = DockStyle.Fill;
            this.panelsListBox.CheckOnClick = true;
            this.panelsListBox.DisplayMember = "PanelCode";
            foreach (PanelData panel in availablePanels.Where(p => !usedPanelIds.Contains(p.Id)))
            {
                bool isCurrent = currentPanels.Any(p => p.Id == panel.Id && p.PanelCode == panel.PanelCode);
                this.panelsListBox.Items.Add(panel, isCurrent);
            }

            this.okButton.Text = "OK";
            this.okButton.DialogResult = DialogResult.OK;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(this.cancelButton);
            buttons.Controls.Add(this.okButton);

            this.Controls.Add(this.panelsListBox);
            this.Controls.Add(buttons);
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.StartPosition = FormStartPosition.CenterParent;
        }

        public PanelData[] SelectedPanels
        {
            get { return this.panelsListBox.CheckedItems.Cast<PanelData>().ToArray(); }
        }
    }
}

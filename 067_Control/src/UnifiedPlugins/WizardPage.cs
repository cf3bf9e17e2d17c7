using System.Collections.Generic;
using System.Windows.Forms;
using Scheduler.Control;

namespace UnifiedPlugins
{
    /// <summary>
    /// The wizard container: shows its pages one at a time with Back, Next, Finish and Cancel,
    /// and asks each page through the WizardUserControl members whether it may move on, whether
    /// it is skipped, and to save its data. Every page gets the same client data (the tag).
    /// </summary>
    public class WizardPage : Form
    {
        private readonly List<WizardUserControl> pages = new List<WizardUserControl>();
        private readonly Panel pagePanel = new Panel();
        private readonly Label tabNameLabel = new Label();
        private readonly Button backButton = new Button();
        private readonly Button nextButton = new Button();
        private readonly Button finishButton = new Button();
        private readonly Button cancelButton = new Button();
        private readonly object clientData;
        private int current = -1;

        public WizardPage(object clientData)
        {
            this.clientData = clientData;

            this.pagePanel.Dock = DockStyle.Fill;
            this.tabNameLabel.Dock = DockStyle.Top;
            this.backButton.Text = "< Back";
            this.nextButton.Text = "Next >";
            this.finishButton.Text = "Finish";
            this.cancelButton.Text = "Cancel";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.backButton.Click += (s, e) => this.MoveBackward();
            this.nextButton.Click += (s, e) => this.MoveForward();
            this.finishButton.Click += (s, e) => this.Finish();

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(this.cancelButton);
            buttons.Controls.Add(this.finishButton);
            buttons.Controls.Add(this.nextButton);
            buttons.Controls.Add(this.backButton);

            this.Controls.Add(this.pagePanel);
            this.Controls.Add(this.tabNameLabel);
            this.Controls.Add(buttons);
            this.CancelButton = this.cancelButton;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Width = 800;
            this.Height = 600;
        }

        public void AddPage(WizardUserControl page)
        {
            page.SetPage(this);
            page.SetTag(this.clientData);
            page.Dock = DockStyle.Fill;
            page.OnAddPage();
            this.pages.Add(page);
        }

        public WizardUserControl CurrentPage
        {
            get { return this.current < 0 ? null : this.pages[this.current]; }
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            this.ShowPage(this.NextIndex(-1, 1));
        }

        /// <summary>
        /// The next page in the given direction that does not ask to be skipped, or -1.
        /// </summary>
        private int NextIndex(int from, int step)
        {
            for (int i = from + step; i >= 0 && i < this.pages.Count; i += step)
            {
                if (!this.pages[i].ShouldSkipPage())
                {
                    return i;
                }
            }
            return -1;
        }

        private void ShowPage(int index)
        {
            if (index < 0)
            {
                return;
            }
            this.current = index;
            WizardUserControl page = this.pages[index];
            this.pagePanel.Controls.Clear();
            this.pagePanel.Controls.Add(page);
            this.tabNameLabel.Text = page.TabName;
            page.OnShowPage();
            this.backButton.Enabled = this.NextIndex(index, -1) >= 0;
            this.nextButton.Enabled = this.NextIndex(index, 1) >= 0;
            this.finishButton.Enabled = !this.nextButton.Enabled;
        }

        public void MoveForward()
        {
            WizardUserControl page = this.CurrentPage;
            int next = this.NextIndex(this.current, 1);
            if (page == null || next < 0 || !page.CanMoveForward())
            {
                return;
            }
            page.OnMoveForward();
            this.ShowPage(next);
        }

        public void MoveBackward()
        {
            WizardUserControl page = this.CurrentPage;
            int previous = this.NextIndex(this.current, -1);
            if (page == null || previous < 0 || !page.CanMoveBackward())
            {
                return;
            }
            page.OnMoveBackward();
            this.ShowPage(previous);
        }

        /// <summary>
        /// Closes with OK once the last page lets the wizard move on and has saved its data.
        /// </summary>
        public bool Finish()
        {
            WizardUserControl page = this.CurrentPage;
            if (page == null || !page.CanMoveForward())
            {
                return false;
            }
            page.OnMoveForward();
            this.DialogResult = DialogResult.OK;
            return true;
        }
    }
}

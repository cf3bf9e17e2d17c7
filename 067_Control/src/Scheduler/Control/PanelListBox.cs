using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Scheduler.Config;

namespace Scheduler.Control
{
    /// <summary>
    /// The wizard's list of a task's panels, shown by panel code.
    /// </summary>
    public class PanelListBox : UserControl
    {
        private readonly ListBox listBox = new ListBox();
        private int? maximumNumberOfPanels;

        public PanelListBox()
        {
            this.listBox.Dock = DockStyle.Fill;
            this.listBox.DisplayMember = "PanelCode";
            this.listBox.IntegralHeight = false;
            this.Controls.Add(this.listBox);
        }

        /// <summary>
        /// Null means no limit.
        /// </summary>
        public void SetMaximumNumberOfPanels(int? maximum)
        {
            this.maximumNumberOfPanels = maximum;
        }

        public void SetMultiselect(bool multiselect)
        {
            this.listBox.SelectionMode = multiselect ? SelectionMode.MultiExtended : SelectionMode.One;
        }

        public void AddSelectionChangedHandler(EventHandler handler)
        {
            this.listBox.SelectedIndexChanged += handler;
        }

        public PanelData[] GetAllPanels()
        {
            return this.listBox.Items.Cast<PanelData>().ToArray();
        }

        public PanelData[] GetSelectedPanels()
        {
            return this.listBox.SelectedItems.Cast<PanelData>().ToArray();
        }

        public bool IsPanelCodeAdded(string code)
        {
            return this.GetAllPanels().Any(p => p.PanelCode == code);
        }

        /// <summary>
        /// A panel beyond the maximum is not added.
        /// </summary>
        public void AddItemToList(PanelData panel)
        {
            if (this.maximumNumberOfPanels == null || this.listBox.Items.Count < this.maximumNumberOfPanels.Value)
            {
                this.listBox.Items.Add(panel);
            }
        }

        public void AddItemsToList(PanelData[] panels)
        {
            foreach (PanelData panel in panels)
            {
                this.AddItemToList(panel);
            }
        }

        public void RemoveItemsFromList(IEnumerable<PanelData> panels)
        {
            foreach (PanelData panel in panels)
            {
                this.listBox.Items.Remove(panel);
            }
        }

        public void ClearPanels()
        {
            this.listBox.Items.Clear();
        }

        public void ClearSelected()
        {
            this.listBox.ClearSelected();
        }

        /// <summary>
        /// Orders the panels by code.
        /// </summary>
        public void Sort()
        {
            PanelData[] panels = this.GetAllPanels().OrderBy(p => p.PanelCode, StringComparer.CurrentCultureIgnoreCase).ToArray();
            this.listBox.BeginUpdate();
            this.listBox.Items.Clear();
            this.listBox.Items.AddRange(panels);
            this.listBox.EndUpdate();
        }
    }
}

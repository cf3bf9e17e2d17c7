/*
 * Dialog that shows the upgradeable device names as check boxes and, on OK, copies the checked
 * names into checkedCDCs before closing; Cancel or closing the window leaves that list empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BraleNixAPlugin.Rfu.CDC
{
    public partial class CDCRfuSelector : Form
    {
        public List<string> checkedCDCs = new List<string>();
        public CDCRfuSelector(List<string> upgradeableCDCs)
        {
            InitializeComponent();
            this.connectedCDCs.Items.AddRange(upgradeableCDCs.ToArray());
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            foreach (var item in this.connectedCDCs.CheckedItems)
            {
                // Items were added as strings, so each entry is the name exactly as given,
                // duplicates included.
                checkedCDCs.Add(item.ToString());
            }

            this.Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}

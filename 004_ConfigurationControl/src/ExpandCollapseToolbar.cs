// Joined from EvteTix 012 (ExpandCollapseToolbar.cs) into the BraleNix family.
using System;
using ZalvaRel;
using UdPluginApi;
using System.Drawing;
using BraleNix.Config;

/// <summary>
/// Used for provide toolstrips to the propertygrid data control
/// </summary>
internal sealed class ExpandCollapseToolbar
{

    /// <summary>
    /// Get the toolstrip items
    /// </summary>
    /// <returns>return toolstrip objects</returns>
    public System.Windows.Forms.ToolStripItem[] CreateToolbarItems()
    {
        // Each click handler finds the grid through the strip's parent, so these buttons only work
        // on a toolstrip that sits directly inside a PropertyGrid.
        System.Windows.Forms.ToolStripItem ts1 = new System.Windows.Forms.ToolStripButton();
        ts1.Name = "tsbtn_expand";
        ts1.Image = ImageResources.LoadImage("axpndrt");
        ts1.ToolTipText = CultureResources.GetString("tt_expand");
        ts1.Click += new EventHandler(ButtonShow_Click);

        System.Windows.Forms.ToolStripItem ts2 = new System.Windows.Forms.ToolStripButton();
        // The name ends in a space; code that finds this button by name has to match it.
        ts2.Name = "tsbtn_collapse ";
        ts2.Image = ImageResources.LoadImage("axpndlt");
        ts2.ToolTipText = CultureResources.GetString("tt_collapse");
        ts2.Click += new EventHandler(ButtonHide_Click);

        return new System.Windows.Forms.ToolStripItem[] { ts1, ts2 };
    }

    private void ButtonHide_Click(object sender, EventArgs e)
    {
        if (sender is System.Windows.Forms.ToolStripButton ts)
        {
            // GetCurrentParent is the ToolStrip; its Parent has to be the PropertyGrid or the
            // click does nothing.
            System.Windows.Forms.Control ctrl = ts.GetCurrentParent().Parent;
            if (ctrl is System.Windows.Forms.PropertyGrid grid)
            {
                grid.CollapseAllGridItems();
            };
        }
    }

    private void ButtonShow_Click(object sender, EventArgs e)
    {
        if (sender is System.Windows.Forms.ToolStripButton ts)
        {
            System.Windows.Forms.Control ctrl = ts.GetCurrentParent().Parent;
            if (ctrl is System.Windows.Forms.PropertyGrid grid)
            {
                grid.ExpandAllGridItems();
            };
        }
    }

}

/*
 * Builds Expand all and Collapse all buttons for a property grid's toolbar, with images and
 * tooltips loaded from resources. Each click handler finds the PropertyGrid as the parent of the
 * tool strip that holds the button. If that parent is not a PropertyGrid, the click does nothing.
 */
using System;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed class GridToolbar
{
    public GridToolbar()
    {
    }

    /// <summary>
    /// Each call creates fresh buttons wired to this instance's handlers. The instance holds no
    /// state.
    /// </summary>
    public ToolStripItem[] CreateButtons()
    {
        ToolStripItem btnExpandAll = new ToolStripButton();
        btnExpandAll.Name = "ExpandAll";
        btnExpandAll.Image = ImageResources.LoadBitmap("ZENBEZA.ConfigurationControl.bitmaps.expand.bmp");
        btnExpandAll.ToolTipText = ZENBEZA.Config.CultureResources.GetString(@"PROPERTYGRID_EX_EXPANDALL");
        btnExpandAll.Click += BtnExpandAll_Click;

        ToolStripItem btnCollapseAll = new ToolStripButton();
        btnCollapseAll.Name = "CollapseAll";
        btnCollapseAll.Image = ImageResources.LoadBitmap("ZENBEZA.ConfigurationControl.bitmaps.colla.bmp");
        btnCollapseAll.ToolTipText = ZENBEZA.Config.CultureResources.GetString(@"PROPERTYGRID_EX_COLLAPSEALL");
        btnCollapseAll.Click += BtnCollapseAll_Click;

        return new ToolStripItem[] { btnExpandAll, btnCollapseAll };
    }

    private void BtnCollapseAll_Click(object sender, EventArgs e)
    {
        ToolStripButton toolStripButton = sender as ToolStripButton;
        if (toolStripButton != null)
        {
            // The button's tool strip is the grid's own toolbar, so the grid is one level above
            // it.
            PropertyGrid propertyGrid = toolStripButton.GetCurrentParent().Parent as PropertyGrid;
            if (propertyGrid != null)
            {
                propertyGrid.CollapseAllGridItems();
            }
        }
    }

    private void BtnExpandAll_Click(object sender, EventArgs e)
    {
        ToolStripButton toolStripButton = sender as ToolStripButton;
        if (toolStripButton != null)
        {
            PropertyGrid propertyGrid = toolStripButton.GetCurrentParent().Parent as PropertyGrid;
            if (propertyGrid != null)
            {
                propertyGrid.ExpandAllGridItems();
            }
        }
    }
}

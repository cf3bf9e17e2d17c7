/*
 * Lets a CheckBox be placed on a ToolStrip or StatusStrip, including from the designer. The
 * checkbox is created before the base constructor runs, so the hosted Control is a CheckBox from
 * the start.
 */
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace System.Windows.Forms
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip
        | ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripCheckBox : CustomToolStripControlHost
    {
        public ToolStripCheckBox() : base(CreateControlInstance())
        {

        }

        public CheckBox CheckBox
        {
            get
            {
                // Gives typed access to the hosted control and returns null if Control is not a
                // CheckBox.
                return this.Control as CheckBox;
            }
        }

        //helper method to be called during base class' constructor
        private static Control CreateControlInstance()
        {
            return new CheckBox();
        }
    }
}

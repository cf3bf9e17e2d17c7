/*
 * Tool strip host that wraps either a blank Control or one supplied by a subclass.
 */
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace System.Windows.Forms
{
    public class CustomToolStripControlHost : ToolStripControlHost
    {
        public CustomToolStripControlHost()
            : base(new Control())
        {

        }

        public CustomToolStripControlHost(Control c)
            : base(c)
        {

        }
    }
}

// Small replacement for the docking library (Crownwood.Magic), which is not served.

using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.Magic.Docking
{
    /// <summary>
    /// A control shown in a docking window, with its title and sizes.
    /// </summary>
    public class Content
    {
        internal Content(Control control, string title)
        {
            this.Control = control;
            this.Title = title;
            this.FullTitle = title;
        }

        public Control Control { get; }

        public string Title { get; }

        public string FullTitle { get; set; }

        public Size AutoHideSize { get; set; }

        public Size DisplaySize { get; set; }

        public Size FloatingSize { get; set; }

        /// <summary>
        /// The side the content is docked at once it has been added with a state.
        /// </summary>
        public State State { get; internal set; }

        public bool Visible => this.Window != null && this.Window.Visible;

        internal DockingWindow Window { get; set; }
    }
}

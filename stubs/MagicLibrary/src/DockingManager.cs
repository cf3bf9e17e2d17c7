// Small replacement for the docking library (Crownwood.Magic), which is not served.

using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Crownwood.Magic.Common;

namespace Crownwood.Magic.Docking
{
    /// <summary>
    /// Docks contents at the sides of a host window. Each docked content gets a plain panel with a
    /// caption and a splitter; the panels sit inside the outer control (for example a status strip)
    /// and around the inner control, which fills the rest of the window.
    /// </summary>
    public class DockingManager
    {
        private readonly ContainerControl host;

        /// <summary>
        /// The plain panels have one look: the visual style is not needed.
        /// </summary>
        public DockingManager(ContainerControl host, VisualStyle style)
        {
            this.host = host;
            this.Contents = new ContentCollection();
        }

        public ContentCollection Contents { get; }

        /// <summary>
        /// The control that fills the space the docked contents leave.
        /// </summary>
        public Control InnerControl { get; set; }

        /// <summary>
        /// The last of the host's controls that stays outside the docked contents. The docked windows
        /// are placed next to the inner control, inside every other control, so it is not needed.
        /// </summary>
        public Control OuterControl
        {
            set { }
        }

        /// <summary>
        /// Docks the content at the side the state names and shows it.
        /// </summary>
        public void AddContentWithState(Content content, State state)
        {
            if (content.Window == null)
            {
                content.Window = new DockingWindow(content);
                this.host.Controls.Add(content.Window);
                this.host.Controls.Add(content.Window.Splitter);
                this.PlaceInside(content.Window);
            }

            content.Window.DockAt(state);
            content.Window.ShowWindow();
        }

        /// <summary>
        /// Shows a content again after its window was closed. A content never added with a state is
        /// docked at the left.
        /// </summary>
        public void ShowContent(Content content)
        {
            if (content == null)
                return;

            if (content.Window == null)
                this.AddContentWithState(content, State.DockLeft);
            else
                content.Window.ShowWindow();
        }

        /// <summary>
        /// Writes each content's title, side, visibility and size to an XML file.
        /// </summary>
        public void SaveConfigToFile(string fileName)
        {
            var root = new XElement("DockingConfig",
                this.Contents.Where(content => content.Window != null).Select(content => new XElement("Content",
                    new XAttribute("Title", content.Title ?? string.Empty),
                    new XAttribute("State", content.State),
                    new XAttribute("Visible", content.Visible),
                    new XAttribute("Width", content.Window.DockedSize.Width),
                    new XAttribute("Height", content.Window.DockedSize.Height))));

            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                root.Save(stream);
            }
        }

        /// <summary>
        /// Restores the side, visibility and size of the contents named in a file written by
        /// SaveConfigToFile. Contents the file does not name stay as they are.
        /// </summary>
        public void LoadConfigFromFile(string fileName)
        {
            XElement root;
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                root = XElement.Load(stream);
            }

            foreach (var element in root.Elements("Content"))
            {
                var content = this.Contents[(string)element.Attribute("Title")];
                if (content == null)
                    continue;

                var state = (State)Enum.Parse(typeof(State), (string)element.Attribute("State"));
                content.DisplaySize = new Size(
                    int.Parse((string)element.Attribute("Width"), CultureInfo.InvariantCulture),
                    int.Parse((string)element.Attribute("Height"), CultureInfo.InvariantCulture));
                this.AddContentWithState(content, state);

                if (!(bool)element.Attribute("Visible"))
                    content.Window.HideWindow();
            }
        }

        /// <summary>
        /// Puts a newly added window and its splitter just outside the inner control in the dock
        /// order, so they dock after the outer controls and before the inner one fills the rest.
        /// </summary>
        private void PlaceInside(DockingWindow window)
        {
            var controls = this.host.Controls;
            int index = (this.InnerControl != null && controls.Contains(this.InnerControl))
                ? controls.GetChildIndex(this.InnerControl) + 1
                : 0;

            controls.SetChildIndex(window, index);
            controls.SetChildIndex(window.Splitter, index);
        }
    }
}

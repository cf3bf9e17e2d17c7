// Small replacement for the docking library (Crownwood.Magic), which is not served.

using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Crownwood.Magic.Docking
{
    /// <summary>
    /// The contents a docking manager knows, found by title.
    /// </summary>
    public class ContentCollection : IEnumerable<Content>
    {
        private readonly List<Content> contents = new List<Content>();

        internal ContentCollection()
        {
        }

        /// <summary>
        /// The content with this title, or null.
        /// </summary>
        public Content this[string title] => this.contents.Find(content => content.Title == title);

        public Content Add(Control control, string title, ImageList imageList, int imageIndex)
        {
            var content = new Content(control, title);
            this.contents.Add(content);
            return content;
        }

        public IEnumerator<Content> GetEnumerator() => this.contents.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}

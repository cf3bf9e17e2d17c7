using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZalvaRel.Configuration;

namespace ZalvaRelTests
{
    /// <summary>
    /// 070's SearchForUser window (on its base form SearchForItem) over a collection of items.
    /// </summary>
    public class SearchForUserTests
    {
        /// <summary>
        /// Typing part of a name lists the items whose name holds it, in any case; clearing the text lists them all.
        /// </summary>
        [Fact]
        public void TypedTextListsTheItemsWhoseNameHoldsIt()
        {
            using (var form = new SearchForUser(new[] { "Anna Berg", "Carl Dahl", "Jo Anderson" }))
            {
                TextBox search = form.Controls.OfType<TextBox>().Single();
                ListBox result = form.Controls.OfType<ListBox>().Single();

                search.Text = "an";
                Assert.Equal(new[] { "Anna Berg", "Jo Anderson" }, result.Items.Cast<string>());

                search.Text = string.Empty;
                Assert.Equal(3, result.Items.Count);
            }
        }
    }
}

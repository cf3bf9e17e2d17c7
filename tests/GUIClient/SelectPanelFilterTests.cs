using System.Windows.Forms;
using GUIClient;
using Tests.ConfigurationConfig;
using Xunit;

namespace Tests.GUIClient
{
    /// <summary>
    /// The main window's panel selection dialog, over two panels of <see cref="TestPanelPlugin"/>.
    /// </summary>
    public sealed class SelectPanelFilterTests : GuiClientTestBase
    {
        public SelectPanelFilterTests()
        {
            database.PassDatabaseStart(services);
            TestPanelPlugin.Register(services, database);
            TestPanelPlugin.AddPanel(database, "Panel 1");
            TestPanelPlugin.AddPanel(database, "Depot 2");
        }

        /// <summary>
        /// Text typed in the filter box narrows the dialog's list of panels, once its timer has
        /// waited out the typing.
        /// </summary>
        [Fact]
        public void FilterNarrowsTheList()
        {
            PanelExplorer explorer = LoadedMainWindow();
            int before = -1, after = -1;
            ApplicationDatabase.OnDialog("SelectPanelDlg", dialog =>
            {
                var list = (ListView)Field(dialog, "listView1");
                before = list.VirtualListSize;
                ((TextBox)Field(dialog, "tbFilterText")).Text = "depot";
                WaitFor(() => list.VirtualListSize < before);
                after = list.VirtualListSize;
                dialog.DialogResult = DialogResult.Cancel;
            });

            Invoke(explorer, "panelsBtn_Click");

            Assert.Equal(2, before);
            Assert.Equal(1, after);
        }
    }
}

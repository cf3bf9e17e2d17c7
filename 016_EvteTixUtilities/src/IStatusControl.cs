/*
 * Describes a status grid. Text and status columns are added by header and id, and rows are added
 * with images or texts. UpdateStatuses sets a row's flags from a string-keyed dictionary, drawn
 * with the positive, negative or neutral images. Column order can be read back and restored.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Controls;

namespace EvteTix.Utilities
{
    public interface IStatusControl
    {
        void InitControl(bool verticalNames);

        void AddTextColumn(string header, string id);
        void AddStatusColumn(string header, string id);

        void UpdateStatuses(int rowIndex, IDictionary<string, bool> statuses);

        void SetStatusImages(Image positive, Image negative, Image neutral);

        void AddImageRow(string name, int id);

        void SetRowsToDisable(int[] ids);
        void SetContextMenu(ContextMenuStrip menu);
        void AddTextRow(int rowId, object[] texts);
        void AssignDataSource(IList dataSrc);
        int[] GetSelectedRows();

        void SetColumnsOrderList(List<ColumnOrder> order);
        List<ColumnOrder> GetColumnsOrder();
        void CleanUp();

        void SetEnabled(bool enable);
    }
}

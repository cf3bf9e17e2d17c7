/*
 * A status grid contract. It has text and status columns, each with a header and an id, and image
 * and text rows. Per-row bool statuses are shown with positive, negative or neutral images. It
 * also covers a context menu, row selection, column order and enabling.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace IXRIREL.Utilities
{
    public interface IStatusControl
    {
        void InitControl(bool verticalNames);
        void AddTextColumn(string header, string id);
        void AddStatusColumn(string header, string id);
        /// <summary>
        /// Takes the same IDictionary&lt;string, bool&gt; shape that
        /// IActiveSystemControl.UpdateDeviceStatus returns.
        /// </summary>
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

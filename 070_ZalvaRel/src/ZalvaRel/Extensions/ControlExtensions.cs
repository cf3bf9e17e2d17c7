using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZalvaRel.Extensions
{
  public static class ControlExtensions
  {
    /// <summary>
    /// Runs the action on the control's thread: through Invoke when called from another thread,
    /// otherwise at once.
    /// </summary>
    public static void InvokeIfRequired(this Control control, Action action)
    {
      if (control.InvokeRequired)
      {
        control.Invoke(action);
      }
      else
      {
        action();
      }
    }

    /// <summary>
    /// Sets the hint the tool tip shows for the control; null shows none.
    /// </summary>
    public static void SetupGenericToolTip(this ToolTip toolTip, Control control, string hint)
    {
      toolTip.SetToolTip(control, hint);
    }

    /// <summary>
    /// Shows the sort arrow in the header of the column and clears it from the others. The header
    /// arrows are a Windows common-control feature; elsewhere the list is left as it is.
    /// </summary>
    public static void SetSortIcon(this ListView listView, int column, SortOrder order)
    {
      if (Environment.OSVersion.Platform != PlatformID.Win32NT || !listView.IsHandleCreated)
      {
        return;
      }
      IntPtr header = SendMessage(listView.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
      for (int index = 0; index < listView.Columns.Count; index++)
      {
        var item = new HDITEM { mask = HDI_FORMAT };
        SendMessage(header, HDM_GETITEM, new IntPtr(index), ref item);
        item.fmt &= ~(HDF_SORTDOWN | HDF_SORTUP);
        if (index == column && order == SortOrder.Ascending)
        {
          item.fmt |= HDF_SORTUP;
        }
        else if (index == column && order == SortOrder.Descending)
        {
          item.fmt |= HDF_SORTDOWN;
        }
        SendMessage(header, HDM_SETITEM, new IntPtr(index), ref item);
      }
    }

    private const int LVM_GETHEADER = 0x101F;
    private const int HDM_GETITEM = 0x120B;
    private const int HDM_SETITEM = 0x120C;
    private const int HDI_FORMAT = 0x0004;
    private const int HDF_SORTUP = 0x0400;
    private const int HDF_SORTDOWN = 0x0200;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct HDITEM
    {
      public int mask;
      public int cxy;
      public IntPtr pszText;
      public IntPtr hbm;
      public int cchTextMax;
      public int fmt;
      public IntPtr lParam;
      public int iImage;
      public int iOrder;
      public uint type;
      public IntPtr pvFilter;
      public uint state;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref HDITEM lParam);
  }
}

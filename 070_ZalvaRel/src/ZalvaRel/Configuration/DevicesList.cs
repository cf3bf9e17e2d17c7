/*
 * Shows the devices of one device type on one panel in an owner-drawn WinForms ListBox, loaded
 * from a database query. Init stores the device type, command, panel id and property builder in
 * fields. Fill then builds a SELECT through MakeSelectCommand, turns each row into a
 * DeviceItemData and adds it. Init also builds context-menu items and toolbar buttons from the
 * type's menu descriptors. Clicking one runs its descriptor on the selected indexes, reloads
 * through the private Init overload using the stored fields, then restores a selection; selection
 * changes reach the caller as device ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;
using ZalvaRel.CustomReports;
using UdPluginApi.Utilities;

namespace ZalvaRel.Configuration
{
	public class DevicesList
	{
		private readonly ListBox m_listControl;
		private readonly Action<ICollection<long>> m_selectedItemsChanged;
		private readonly TypeMaker m_typeMaker;
		private readonly ImageList m_imageList;
		private readonly GetTextDelegate m_getTextFun;
		/// <summary>
		/// Optional; when null, no row is checked and no lock icon is drawn.
		/// </summary>
		private readonly IsItmeSynchronizedDelegate m_itemSyncCheckFun;
		private readonly bool m_readOnlyAccess;
		/// <summary>
		/// Set by Init and read by DrawItem, MakeSelectCommand and Fill, so Init must run before
		/// the list is filled or painted.
		/// </summary>
		private TTreeDeviceData selectedDevType;
		private IDbCommand dbCommand;
		private PropertyBuilder m_propBuilder;
		private int m_panelId;
		private readonly IUdFailureLog m_failureLog;
		private readonly StringFormat m_stringFormat = StringFormat.GenericDefault;

		/// <summary>
		/// Owner-draw mode makes every row go through m_listControl_DrawItem; the string format
		/// keeps long captions on one line with an ellipsis.
		/// </summary>
		public DevicesList(IUdFailureLog failureLog, ListBox listControl, Action<ICollection<long>> selectedItemsChanged, TypeMaker typeMaker, ImageList imageList, GetTextDelegate getTextFunParam, IsItmeSynchronizedDelegate itemSyncCheckFun, bool readOnlyAccess)
		{
			m_failureLog = failureLog;
			m_stringFormat.Trimming = StringTrimming.EllipsisCharacter;
			m_stringFormat.FormatFlags = StringFormatFlags.NoWrap;
			m_listControl = listControl;
			m_selectedItemsChanged = selectedItemsChanged;
			m_listControl.SelectedIndexChanged += new EventHandler(CInitListControl_SelectedIndexChanged);
			m_typeMaker = typeMaker;
			m_listControl.DrawMode = DrawMode.OwnerDrawFixed;
			m_listControl.DrawItem += new DrawItemEventHandler(m_listControl_DrawItem);
			this.m_imageList = imageList;
			m_getTextFun = getTextFunParam;
			m_itemSyncCheckFun = itemSyncCheckFun;
			m_readOnlyAccess = readOnlyAccess;
		}

		/// <summary>
		/// When a handler returns a value, the query keeps only rows whose index is below it; with
		/// several handlers, a multicast Func yields only the last handler's result.
		/// </summary>
		public event Func<TTreeDeviceData, int?> OnUpperIndexLimit;

		private IUdFailureLog DebugPrinter()
		{
			return m_failureLog;
		}

		private void m_listControl_DrawItem(object sender, DrawItemEventArgs e)
		{
			try
			{
				// An index of -1 means there is no item to paint.
				if (e.Index == -1)
				{
					return;
				}
				// Exceptions while painting are swallowed (and logged if enabled) so a bad row
				// cannot break the paint cycle.
				DrawItem(e, (DeviceItemData)((ListBox)sender).Items[e.Index]);
			}
			catch (Exception)
			{
				if (DebugPrinter().LogOn)
				{
					DebugPrinter().Write(string.Format("m_listControl_DrawItem, e: {0}", e));
				}
			}
		}

		private void DrawItem(DrawItemEventArgs e, DeviceItemData dev)
		{
			e.DrawBackground();
			Rectangle rectangle = e.Bounds;
			Rectangle empty = Rectangle.Empty;
			// Rows the sync check rejects give up a square at the right for the lock icon: bounds
			// 200x20 shrink the text to width 182 and place an 18x18 icon at left+182, top+1.
			if (m_itemSyncCheckFun != null && !m_itemSyncCheckFun(selectedDevType.PanelId, selectedDevType.DevType, dev.Index, dbCommand))
			{
				rectangle.Width -= rectangle.Height - 2;
				empty = new Rectangle(rectangle.Left + rectangle.Width, rectangle.Top + 1, rectangle.Height - 2, rectangle.Height - 2);
			}
			e.Graphics.DrawString(dev.ToString(), e.Font, SystemBrushes.FromSystemColor(e.ForeColor), rectangle, m_stringFormat);
			if (!empty.IsEmpty)
			{
				e.Graphics.DrawImage(m_imageList.Images[m_imageList.Images.IndexOfKey("Lock_19_N_50x50.ico")], empty);
			}
			// The focus rectangle is drawn only when the row has focus and NoFocusRect is not set.
			if ((e.State & (DrawItemState.Focus | DrawItemState.NoFocusRect)) == DrawItemState.Focus)
			{
				e.DrawFocusRectangle();
			}
		}

		private ToolStripItem CreateToolStripMenuItem(string captionId, EventHandler eventHandler, Keys keys)
		{
			return new ToolStripMenuItem(m_getTextFun(captionId), null, eventHandler)
			{
				ShortcutKeys = keys
			};
		}

		private ToolStripItem CreateToolStripButton(string captionId, EventHandler eventHandler, string iconKey)
		{
			return new ToolStripButton(null, m_imageList.Images[iconKey], eventHandler)
			{
				ToolTipText = m_getTextFun(captionId)
			};
		}

		/// <summary>
		/// Reload with the stored state, no custom reports and discarded toolbar items; the context
		/// menu is still rebuilt.
		/// </summary>
		private int Init(bool sortByName)
		{
			ToolStripItem[] array;
			return Init(selectedDevType, dbCommand, m_panelId, m_propBuilder, null, out array, sortByName);
		}

		public ToolStripItem[] GetContextMenuItems()
		{
			List<ToolStripItem> res = new List<ToolStripItem>();
			ContextMenuStrip ctx = m_listControl.ContextMenuStrip;
			if (ctx != null)
			{
				foreach (ToolStripItem item in ctx.Items)
				{
					res.Add(item);
				}
			}
			return res.ToArray();
		}

		/// <summary>
		/// Returns the number of rows loaded. On any exception it shows a message box, returns 0
		/// and gives an empty item array, while success with no buttons gives null.
		/// </summary>
		public int Init(TTreeDeviceData deviceData, IDbCommand dbCommand, int panelId, PropertyBuilder propBuilder, UdCustomReportsManager customReports, out ToolStripItem[] toolStripItems, bool sortByName = false)
		{
			try
			{
				selectedDevType = deviceData;
				this.dbCommand = dbCommand;
				m_panelId = panelId;
				m_propBuilder = propBuilder;

				int itemCount = Fill(sortByName);
				ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
				List<ToolStripItem> list = new List<ToolStripItem>();
				if (deviceData.ContextMenuList != null)
				{
					ToolStripItem toolStripItem = null;
					ContextMenuDescriptor[] contextMenuList = deviceData.ContextMenuList;
					foreach (ContextMenuDescriptor contextMenuDescriptor in contextMenuList)
					{
						// In read-only mode, descriptors that need write access are left out.
						if (!contextMenuDescriptor.NeedWriteAccess || !m_readOnlyAccess)
						{
							if (contextMenuDescriptor.GetReturnAction() != null)
							{
								// A descriptor with a return action only adds the item its
								// Execute(null) returns to the toolbar list, not to the context
								// menu.
								list.Add(contextMenuDescriptor.Execute(null));
							}
							else
							{
								toolStripItem = CreateToolStripMenuItem(contextMenuDescriptor.GetLabel(), m_menuItem_Click, contextMenuDescriptor.GetShortcut());
								toolStripItem.Tag = contextMenuDescriptor;
								contextMenuStrip.Items.Add(toolStripItem);
								// The description is used as the image key for the button icon;
								// menu item and button share the descriptor in Tag for
								// m_menuItem_Click.
								toolStripItem = CreateToolStripButton(contextMenuDescriptor.GetLabel(), m_menuItem_Click, contextMenuDescriptor.GetDescription());
								list.Add(toolStripItem);
								toolStripItem.Tag = contextMenuDescriptor;
							}
						}
					}
				}

				// A strip with no items is not attached, so no empty menu pops up.
				m_listControl.ContextMenuStrip = ((contextMenuStrip.Items.Count > 0) ? contextMenuStrip : null);
				toolStripItems = ((list.Count > 0) ? list.ToArray() : null);
				return itemCount;
			}
			catch (Exception ex)
			{
				if (DebugPrinter().LogOn)
				{
					DebugPrinter().Write($"Init, deviceData: {deviceData}, dbCommand: {dbCommand}, panelId: {panelId}, propBuilder: {propBuilder}, customReports: {customReports}, ex: {ex}");
				}
				MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
				toolStripItems = new ToolStripItem[0];
				return 0;
			}
		}

		/// <summary>
		/// Runs the descriptor on the selected item indexes, then reloads using its OrderByName.
		/// The old position is kept if still in range, else the first row is chosen (old index 5
		/// after reloading 3 rows selects 0); NewSelectedItem overrides both.
		/// </summary>
		private void m_menuItem_Click(object sender, EventArgs e)
		{
			((sender as ToolStripItem).Tag as ContextMenuDescriptor).Execute(GetSelectedItemsIndexes());
			int selectedIndex = m_listControl.SelectedIndex;
			ContextMenuDescriptor obj = (sender as ToolStripItem).Tag as ContextMenuDescriptor;
			Init(obj.OrderByName);
			if (selectedIndex <= m_listControl.Items.Count - 1)
			{
				m_listControl.SelectedIndex = selectedIndex;
			}
			else if (m_listControl.Items.Count > 0)
			{
				m_listControl.SelectedIndex = 0;
			}
			if (obj.NewSelectedItem.HasValue)
			{
				m_listControl.ClearSelected();
				m_listControl.SelectedIndex = obj.NewSelectedItem.Value;
			}
		}

		/// <summary>
		/// Matches DeviceItemData.Index, not the list position; if no row matches, position 0 is
		/// selected.
		/// </summary>
		public void SelectItem(int index)
		{
			int selectedIndex = 0;
			for (int i = 0; i < m_listControl.Items.Count; i++)
			{
				if (((DeviceItemData)m_listControl.Items[i]).Index == index)
				{
					selectedIndex = i;
					break;
				}
			}
			m_listControl.BeginUpdate();
			m_listControl.ClearSelected();
			if (m_listControl.Items.Count > 0)
			{
				m_listControl.SelectedIndex = selectedIndex;
			}
			m_listControl.Invalidate();
			m_listControl.Refresh();
			m_listControl.EndUpdate();
		}

		/// <summary>
		/// Duplicate indexes collapse in the set; if none match, the first row is selected so
		/// something stays selected.
		/// </summary>
		public void SelectItems(IEnumerable<int> indexes)
		{
			HashSet<int> entriesIndexes = new HashSet<int>(indexes);
			int selectedCount = 0;
			m_listControl.BeginUpdate();
			m_listControl.ClearSelected();
			for (int i = 0; i < m_listControl.Items.Count; i++)
			{
				DeviceItemData deviceItemData = (DeviceItemData)m_listControl.Items[i];
				if (entriesIndexes.Contains(deviceItemData.Index))
				{
					m_listControl.SelectedItems.Add(m_listControl.Items[i]);
					selectedCount++;
				}
			}
			if (selectedCount == 0 && m_listControl.Items.Count > 0)
			{
				m_listControl.SelectedIndex = 0;
			}
			m_listControl.Invalidate();
			m_listControl.Refresh();
			m_listControl.EndUpdate();
		}

		/// <summary>
		/// Matches rows by Id; writing each item back into Items makes the ListBox show the new
		/// caption, and the finally block restores the previous selection even if a write fails.
		/// </summary>
		public void UpdateDeviceName(IEnumerable<long> deviceIds, string name)
		{
			HashSet<long> deviceEntriesIDs = new HashSet<long>(deviceIds);
			List<int> list = new List<int>();
			for (int i = 0; i < m_listControl.Items.Count; i++)
			{
				DeviceItemData deviceItemData = (DeviceItemData)m_listControl.Items[i];
				if (deviceEntriesIDs.Contains(deviceItemData.Id))
				{
					list.Add(i);
				}
			}
			if (!list.Any())
			{
				return;
			}
			int selectedIndex = m_listControl.SelectedIndex;
			m_listControl.BeginUpdate();
			m_listControl.ClearSelected();
			try
			{
				foreach (int item in list)
				{
					DeviceItemData deviceItemData2 = (DeviceItemData)m_listControl.Items[item];
					deviceItemData2.Caption = name;
					m_listControl.Items[item] = deviceItemData2;
				}
			}
			finally
			{
				m_listControl.SelectedIndex = selectedIndex;
				m_listControl.EndUpdate();
			}
		}

		/// <summary>
		/// Notifies only while something is selected, so clearing the selection sends nothing.
		/// </summary>
		private void CInitListControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_listControl.SelectedItems.Count > 0)
			{
				m_selectedItemsChanged?.Invoke(GetSelectedItemsIds());
			}
		}

		/// <summary>
		/// Returns the Id values of the selected rows, while GetSelectedItemsIndexes returns their
		/// Index values.
		/// </summary>
		private ICollection<long> GetSelectedItemsIds()
		{
			List<long> list = new List<long>();
			foreach (DeviceItemData selectedItem in m_listControl.SelectedItems)
			{
				list.Add(selectedItem.Id);
			}
			return list;
		}

		public ICollection<int> GetSelectedItemsIndexes()
		{
			List<int> list = new List<int>();
			foreach (DeviceItemData selectedItem in m_listControl.SelectedItems)
			{
				list.Add(selectedItem.Index);
			}
			return list;
		}

		public ICollection<int> GetIndexesList()
		{
			List<int> list = new List<int>();
			foreach (DeviceItemData item in m_listControl.Items)
			{
				list.Add(item.Index);
			}
			return list;
		}

		public ICollection<DeviceItemData> GetSelectedItemsFullData()
		{
			List<DeviceItemData> list = new List<DeviceItemData>();
			foreach (DeviceItemData selectedItem in m_listControl.SelectedItems)
			{
				list.Add(selectedItem);
			}
			return list;
		}

		/// <summary>
		/// Column order key, index, then optional description matches how Fill reads row[0], row[1]
		/// and row[2].
		/// </summary>
		private string MakeSelectCommand(bool sortByName)
		{
			StringBuilder stringBuilder = new StringBuilder("SELECT ").AppendLine().Append(selectedDevType.KeyField).Append(',')
				.Append(selectedDevType.IndexField);
			string orderField = selectedDevType.IndexField;
			if (selectedDevType.DescrField == null)
			{
				stringBuilder.Append(" FROM ").Append(selectedDevType.TableName);
			}
			else
			{
				// A leading identifier before ".[" in the description field is appended after the
				// table name: "T.[Name]" turns "FROM Devices" into "FROM Devices T".
				Match match = Regex.Match(selectedDevType.DescrField, "(?<tableName>^[a-zA-Z][a-zA-Z0-9_]*)(?=\\.\\[)");
				string arg = (match.Success ? match.Groups["tableName"].Value : string.Empty);
				// Sorting by name is possible only when a description field exists; otherwise rows
				// are ordered by the index field.
				if (sortByName)
				{
					orderField = selectedDevType.DescrField;
				}
				stringBuilder.Append(',').Append(selectedDevType.DescrField).Append(" FROM ")
					.Append(selectedDevType.TableName)
					.Append(' ')
					.Append(arg);
			}
			stringBuilder.Append(" WHERE ").Append(selectedDevType.PanelField).Append('=')
				.Append(m_panelId);
			int? upperIndexLimit = OnUpperIndexLimit?.Invoke(selectedDevType);
			if (upperIndexLimit.HasValue)
			{
				stringBuilder.Append(" AND ").Append(selectedDevType.IndexField).Append('<')
					.Append(upperIndexLimit.Value);
			}
			stringBuilder.Append(" ORDER BY ").Append(orderField);
			return stringBuilder.ToString();
		}

		private int Fill(bool sortByName)
		{
			try
			{
				m_listControl.Items.Clear();
				// The list is cleared first, so a type without table, panel field or index field
				// leaves it empty and returns 0.
				if (selectedDevType.TableName == null || selectedDevType.PanelField == null || (selectedDevType.PanelField != null && selectedDevType.IndexField == null))
				{
					return 0;
				}
				string selectCommand = MakeSelectCommand(sortByName);
				List<object[]> list = DBMgr.GetArray(dbCommand, selectCommand);
				Type type = null;
				if (selectedDevType.EnumTypeName != null)
				{
					type = m_typeMaker.GetDefType(selectedDevType.EnumTypeName);
				}
				foreach (object[] item in list)
				{
					DeviceItemData value;
					// A three-column row uses its description text as the caption.
					if (item.Length == 3)
					{
						value = new DeviceItemData(item[2].ToString(), (int)item[1], (int)item[0]);
					}
					else if (type != null)
					{
						// With an enum type, the index is mapped to its enum name, and rows whose
						// index has no name are skipped.
						string name = Enum.GetName(type, (int)item[1]);
						if (name == null)
						{
							continue;
						}
						value = new DeviceItemData(name, (int)item[1], (int)item[0]);
					}
					else
					{
						// Otherwise a newline-separated lookup key goes to m_getTextFun: table
						// Devices, panel 2 and row [7, 3] give "AdaptiveName\nDevices\n2\n7\n3".
						// Nulls become empty and newlines in values become spaces, so the
						// separators stay unambiguous.
						StringBuilder stringBuilder = new StringBuilder("AdaptiveName").Append('\n').Append(selectedDevType.TableName)
							.Append('\n')
							.Append(m_panelId);
						for (int partIndex = 0; partIndex < item.Length; partIndex++)
						{
							object obj = item[partIndex];
							stringBuilder.Append('\n').Append((obj == null || obj == DBNull.Value) ? string.Empty : obj.ToString().Replace('\n', ' '));
						}
						value = new DeviceItemData(m_getTextFun(stringBuilder.ToString()), (int)item[1], (int)item[0]);
					}
					m_listControl.Items.Add(value);
				}
				return m_listControl.Items.Count;
			}
			catch (Exception ex)
			{
				if (DebugPrinter().LogOn)
				{
					DebugPrinter().Write($"Fill, ex: {ex}");
				}
				// Rethrown after logging so the public Init reports it in its message box.
				throw;
			}
		}
	}
}

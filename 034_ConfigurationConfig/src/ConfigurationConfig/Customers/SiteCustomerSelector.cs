/*
 * A dialog that lists sites next to their customers and lets the user check at most one row.
 * Customer names come from a single database lookup over the given site ids. The customer column
 * is drawn by the form itself, with an icon that depends on whether the customer is among the ids
 * from GetCommonUsersCustomers. Adding a site goes through the presenter; the list is then
 * reloaded through the GetSites callback. After the dialog closes, callers read GetSelected,
 * GetCustomer and Modified.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using UdPluginApi.Data;

namespace ConfigurationConfig.Customers
{
	/// <summary>
	/// Pick one site/customer
	/// </summary>
	public class SiteCustomerSelector : Form
	{
		readonly ICustomerSitePresenter _customerSitePresenter;
		readonly IUdDbConnectionFactory _dbFactory;
		readonly IAuthorizationManager _authorization;

		/// <summary>
		/// Customer ids from GetCommonUsersCustomers, refilled on every SetSites call; only the
		/// customer-column drawing reads them.
		/// </summary>
		readonly HashSet<int> _allowedCustomers;

		List<NameIdPair> _items;
		ListViewItemComparer _listViewComparer;
		bool _modified;
		/// <summary>
		/// The constructor sets this only after SetSites has run; only the add-site handler reads
		/// it.
		/// </summary>
		bool _canAddPanel = true;
		int? _currentSite;
		/// <summary>
		/// If this stays null, adding a site neither reloads the list nor sets Modified.
		/// </summary>
		GetSitesFun _getNames;

		System.ComponentModel.IContainer components;
		Panel _panelButtons;
		Panel _panelList;
		Panel _panelTop;
		Button _btnOk;
		Button _btnCancel;
		ListView _siteList;
		ColumnHeader _columnSite;
		ColumnHeader _columnCustomer;
		Button _btnAddSite;
		ImageList _imageList;

		public SiteCustomerSelector(ICustomerSitePresenter customerSitePresenter, IUdDbConnectionFactory appDbFactory,
			IUdFailureLog failureLog, List<NameIdPair> items, int? selectedId, bool canAddPanel, IAuthorizationManager manager)
		{
			_customerSitePresenter = customerSitePresenter;
			_dbFactory = appDbFactory;
			_allowedCustomers = new HashSet<int>();
			_listViewComparer = new ListViewItemComparer(failureLog);

			InitializeComponent();
			_authorization = manager;
			SetSites(items, selectedId);

			_canAddPanel = canAddPanel;

			_btnAddSite.Enabled = manager.IsAuthorized(UdPermissionType.Config_Sites, false);
		}

		public bool Modified { get { return _modified; } set { _modified = value; } }

		/// <summary>
		/// Rebuilds the rows and then resets sorting to the first column, so a column the user
		/// chose earlier is dropped after each reload.
		/// </summary>
		void SetSites(List<NameIdPair> names, int? selected)
		{
			_allowedCustomers.Clear();
			_allowedCustomers.UnionWith(CustomerData.GetCommonUsersCustomers(_dbFactory));

			_items = names;
			_currentSite = selected;
			Setup();

			_siteList.ListViewItemSorter = _listViewComparer;
			_listViewComparer.SetColumn(0);
			_siteList.SetSortIcon(0, _listViewComparer.SortOrder);
			_siteList.Sort();
		}

		public GetSitesFun GetSites { get { return _getNames; } set { _getNames = value; } }

		void Setup()
		{
			// Keyed by site id, so each row below can find its customer without a query of its
			// own.
			var customers = CustomerData.ReadSiteCustomerNames(_dbFactory, _items.Select(x => x.Id)).ToDictionary(x => x.Key, x => x.Value);
		
			_siteList.Items.Clear();
			foreach (var pair in _items)
			{
				ListViewItem item = _siteList.Items.Add(pair.Name);
				item.Tag = pair;
				CustomerData customerData;
				customers.TryGetValue(pair.Id, out customerData);
				// A site with no customer shows the missing-customer resource text and gets a null
				// sub-item tag; a customer whose FullName is null shows empty text.
				string customerName = customerData == null ? Properties.Resources.MissingCustomerForLostSites : customerData.FullName ?? string.Empty;
				// A customer Id of null is stored as 0.
				item.SubItems.Add(customerName).Tag = customerData == null ? null : new NameIdPair(customerName, customerData.Id.GetValueOrDefault());
				// With no selected id, no row is checked.
				if(_currentSite.HasValue)
				{
					item.Checked = _currentSite.Value == pair.Id;
				}
			}
		}

		/// <summary>
		/// Selected id, or <c>null</c> if none is selected
		/// </summary>
		public NameIdPair GetSelected { get { return _siteList.CheckedItems.Count > 0 ? ((_siteList.CheckedItems[0].Tag as NameIdPair)) : null; } }

		/// <summary>
		/// Selected item's value or <c>null</c> if none is selected
		/// </summary>
		public string GetCustomer { get { return _siteList.CheckedItems.Count > 0 ? _siteList.CheckedItems[0].SubItems[1].Text : null; } }

		#region UI handlers

		/// <summary>
		/// ItemCheck fires before the change takes effect; clearing the other checked rows keeps at
		/// most one row checked. Those unchecks raise ItemCheck with Unchecked, which this handler
		/// ignores.
		/// </summary>
		void _siteList_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if(e.NewValue == CheckState.Checked)
			{
				for(int i = 0; i < _siteList.CheckedItems.Count; ++i)
				{
					ListViewItem item = _siteList.CheckedItems[i];
					if(e.Index != item.Index)
						item.Checked = false;
				}
			}
		}

		void _siteList_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			_listViewComparer.SetColumn(e.Column);
			_siteList.SetSortIcon(e.Column, _listViewComparer.SortOrder);
			_siteList.Sort();
		}

		void _btnAddSite_Click(object sender, EventArgs e)
		{
			bool added;

			if(!_authorization.IsAuthorized(UdPermissionType.Config_Sites, true))
				return;

			// The site view is disposed once ShowCustomerSiteView returns.
			using(_customerSitePresenter.CreateSiteView(_canAddPanel, null, out ICustomerSiteView siteView))
			{
				_customerSitePresenter.ShowCustomerSiteView(siteView, _authorization, null, out added);
			}
			
			if(GetSites == null)
				return;

			if(added)
				Modified = true;
			// The list is reloaded even when nothing was added, whenever a callback is set.
			GetSites(out List<NameIdPair> items, out int? selected);
			SetSites(items, selected);
		}

		void _siteList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			System.Drawing.Brush backBrush = (e.Item.Selected && e.Item.ListView.Focused) ? SystemBrushes.Highlight :
				(e.Item.Selected && !e.Item.ListView.HideSelection) ? SystemBrushes.Control : SystemBrushes.Window;
			System.Drawing.Color foreColor = (e.Item.Selected && e.Item.ListView.Focused) ? SystemColors.HighlightText : SystemColors.WindowText;

			int imageIndex;
			string text;
			switch(e.ColumnIndex)
			{
				case 1:
					var customer = (NameIdPair)e.SubItem.Tag;
					// Image 1 marks a site without a customer and image 0 marks a customer in
					// _allowedCustomers; -1 draws no image, but the text still leaves room for
					// one.
					imageIndex = customer == null ? 1 : _allowedCustomers.Contains(customer.Id) ? 0 : -1;
					text = e.SubItem.Text;
					break;
				// The site column, with its checkbox, keeps the default drawing.
				default: e.DrawDefault = true; return;
			}

			e.DrawBackground();
			Rectangle rc = e.Bounds;
			e.Graphics.FillRectangle(backBrush, rc);

			// The icon is scaled to the row height minus 2 and keeps its aspect ratio. For
			// example, an 18-pixel row with 16x16 images gives a 16x16 icon, and the text then
			// starts 20 pixels in.
			int lastSize = rc.Height - 2;
			int width = lastSize * _imageList.ImageSize.Width / _imageList.ImageSize.Height;
			if(imageIndex >= 0)
				_imageList.Draw(e.Graphics, rc.Left+2, rc.Top+1, width, lastSize, imageIndex);
			var font = e.SubItem.Font;
			TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font, new Rectangle(rc.Left + width+4, rc.Top, rc.Width - width-4, rc.Height), foreColor, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
		}

		void _siteList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			// Needed because OwnerDraw is on; without it the headers would not be painted.
			e.DrawDefault = true;
		}

		#endregion

		#region Disposable implementation

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SiteCustomerSelector));
			this._panelButtons = new Panel();
			this._btnAddSite = new Button();
			this._btnOk = new Button();
			this._btnCancel = new Button();
			this._panelList = new Panel();
			this._siteList = new ListView();
			this._columnSite = new ColumnHeader();
			this._columnCustomer = new ColumnHeader();
			this._panelTop = new Panel();
			this._imageList = new ImageList(this.components);
			this._panelButtons.SuspendLayout();
			this._panelList.SuspendLayout();
			this.SuspendLayout();
			// 
			// _panelButtons
			// 
			this._panelButtons.Controls.Add(this._btnAddSite);
			this._panelButtons.Controls.Add(this._btnOk);
			this._panelButtons.Controls.Add(this._btnCancel);
			resources.ApplyResources(this._panelButtons, SqlStrings.alq(-320248296));
			this._panelButtons.Name = SqlStrings.alq(-320248296);
			// 
			// _btnAddSite
			// 
			resources.ApplyResources(this._btnAddSite, SqlStrings.alq(-320246924));
			this._btnAddSite.Name = SqlStrings.alq(-320246924);
			this._btnAddSite.UseVisualStyleBackColor = true;
			this._btnAddSite.Click += new EventHandler(this._btnAddSite_Click);
			// 
			// _btnOk
			// 
			resources.ApplyResources(this._btnOk, SqlStrings.alq(-320246940));
			this._btnOk.DialogResult = DialogResult.OK;
			this._btnOk.Name = SqlStrings.alq(-320246940);
			this._btnOk.UseVisualStyleBackColor = true;
			// 
			// _btnCancel
			// 
			resources.ApplyResources(this._btnCancel, SqlStrings.alq(-320246952));
			this._btnCancel.DialogResult = DialogResult.Cancel;
			this._btnCancel.Name = SqlStrings.alq(-320246952);
			this._btnCancel.UseVisualStyleBackColor = true;
			// 
			// _panelList
			// 
			this._panelList.Controls.Add(this._siteList);
			resources.ApplyResources(this._panelList, SqlStrings.alq(-320248358));
			this._panelList.Name = SqlStrings.alq(-320248358);
			// 
			// _siteList
			// 
			this._siteList.CheckBoxes = true;
			this._siteList.Columns.AddRange(new ColumnHeader[] { this._columnSite, this._columnCustomer });
			resources.ApplyResources(this._siteList, SqlStrings.alq(-320246968));
			this._siteList.FullRowSelect = true;
			this._siteList.Name = SqlStrings.alq(-320246968);
			this._siteList.OwnerDraw = true;
			this._siteList.UseCompatibleStateImageBehavior = false;
			this._siteList.View = View.Details;
			this._siteList.ColumnClick += new ColumnClickEventHandler(this._siteList_ColumnClick);
			this._siteList.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this._siteList_DrawColumnHeader);
			this._siteList.DrawSubItem += new DrawListViewSubItemEventHandler(this._siteList_DrawSubItem);
			this._siteList.ItemCheck += new ItemCheckEventHandler(this._siteList_ItemCheck);
			// 
			// _columnSite
			// 
			resources.ApplyResources(this._columnSite, SqlStrings.alq(-320246984));
			// 
			// _columnCustomer
			// 
			resources.ApplyResources(this._columnCustomer, SqlStrings.alq(-320246994));
			// 
			// _panelTop
			// 
			resources.ApplyResources(this._panelTop, SqlStrings.alq(-320248781));
			this._panelTop.Name = SqlStrings.alq(-320248781);
			// 
			// _imageList
			// 
			this._imageList.ImageStream = (ImageListStreamer)resources.GetObject(SqlStrings.alq(-320256652));
			this._imageList.TransparentColor = Color.Transparent;
			this._imageList.Images.SetKeyName(0, SqlStrings.alq(-320248393));
			this._imageList.Images.SetKeyName(1, SqlStrings.alq(-320248410));
			// 
			// SiteCustomerSelector
			// 
			this.AcceptButton = this._btnOk;
			resources.ApplyResources(this, SqlStrings.alq(-320256711));
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._btnCancel;
			this.Controls.Add(this._panelList);
			this.Controls.Add(this._panelTop);
			this.Controls.Add(this._panelButtons);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = SqlStrings.alq(-320247016);
			this._panelButtons.ResumeLayout(false);
			this._panelList.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	};
}

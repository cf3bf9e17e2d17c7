/*
 * Runs a modal dialog with customers in one list, the sites of the selected customer in a second
 * list, and an optional third list naming the panels in the selected sites. Callers push data in
 * through the ICustomerSiteView setters, each filtered by AuthManager first, and get user actions
 * back through the events. Selecting a customer refills the sites list, and selecting sites
 * refreshes the panel list. After each such change the *_SetAccess helpers combine the selection
 * state with permission checks to enable buttons. Sites dragged onto another customer are checked
 * by HandleDragOver and, after a Yes confirmation, reported through OnMoveSitesToCustomer.
 */
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

internal sealed class SiteAssignmentForm : Form, ICustomerSiteView
{
	/// <summary>
	/// These indexes follow the key order set on _stateImages in InitializeComponent: 0 green
	/// customer, 1 red customer, 2 site; -1 shows no image.
	/// </summary>
	private const int GreenCustomerImageIndex = 0;
	private const int RedCustomerImageIndex = 1;
	private const int SiteImageIndex = 2;
	private const int NoImageIndex = -1;

	private readonly INameProvider _nameProvider;
	/// <summary>
	/// Ids of customers drawn with the green image; the drag rules also refuse panel-bearing sites
	/// moving to or from these customers.
	/// </summary>
	private readonly HashSet<int> _commonUsersCustomers;
	private readonly HashSet<int> _sitesWithPanel;
	private List<SiteParenCustomer> _allSitesList;
	private List<NameIdPair> _allCustomersList;
	/// <summary>
	/// Null until LostSites is set by a user with all-sites access; HasLoosSites is false while it
	/// is null or empty.
	/// </summary>
	private List<SiteParenCustomer> _lostSitesList;
	/// <summary>
	/// Holds the synthetic lost-sites entry so other code can find it by reference, since its Tag
	/// looks like an ordinary customer with id 0.
	/// </summary>
	private ListViewItem _lostSitesItem;

	private readonly IDictionary<int, string> _devicesList = new Dictionary<int, string>();
	private readonly IDictionary<int, int> _sitesToPanels = new Dictionary<int, int>();

	private readonly bool _customerEditFormIsRedOnly;

	/// <summary>
	/// AuthManager is not set here, so it must be assigned before any data setter or ShowForm runs,
	/// because they all dereference it.
	/// </summary>
	internal SiteAssignmentForm(INameProvider nameProvider, bool customerEditFormIsRedOnly, string okCommand)
	{
		_nameProvider = nameProvider;
		_commonUsersCustomers = new HashSet<int>();
		_sitesWithPanel = new HashSet<int>();
		InitializeComponent();
		_customerEditFormIsRedOnly = customerEditFormIsRedOnly;

		// With a command text the OK button returns Yes and Esc no longer maps to it; otherwise
		// the designer setup stays, where that button is the CancelButton and returns Cancel.
		if (!string.IsNullOrWhiteSpace(okCommand))
		{
			this.CancelButton = null;
			_okButton.Text = okCommand;
			_okButton.DialogResult = DialogResult.Yes;
		}
	}

	#region ICustomerSiteView
	public event EventHandler OnCustomerEditClick;
	public event EventHandler OnCustomerNewClick;
	public event EventHandler OnCustomerDeleteClick;

	public event EventHandler OnSiteEditClick;
	public event EventHandler OnSiteNewClick;
	public event EventHandler OnSiteDeleteClick;

	public event Action<int[], int> OnMoveSitesToCustomer;

	public List<NameIdPair> CustomerList
	{
		get { return _allCustomersList; }
		set
		{
			// Setting the list rebuilds the customer entries at once, so CommonUsersCustomers and
			// LostSites should already be set if their images and entry are wanted.
			_allCustomersList = AuthManager.FilterCustomerList(value).ToList();
			FillInCustomerList();
		}
	}

	public ICollection<int> CommonUsersCustomers
	{
		get { return _commonUsersCustomers.ToList(); }
		set
		{
			_commonUsersCustomers.Clear();
			_commonUsersCustomers.UnionWith(value);
		}
	}

	public ICollection<int> SitesWithPanel
	{
		get { return _sitesWithPanel.ToList(); }
		set
		{
			_sitesWithPanel.Clear();
			_sitesWithPanel.UnionWith(value);
		}
	}

	public ICollection<NameIdPair> DevicesList
	{
		set
		{
			_devicesList.Clear();

			if (value != null && value.Any())
			{
				// A device is kept only if AuthManager passes its id and its name is not blank; a
				// repeated id that passes both checks makes Dictionary.Add throw.
				var allDevicesIds = new HashSet<int>(AuthManager.FilterDeviceList(value.Select(v => v.Id)));
				foreach (var p in value)
				{
					if (allDevicesIds.Contains(p.Id) && !string.IsNullOrWhiteSpace(p.Name))
					{
						_devicesList.Add(p.Id, p.Name);
					}
				}
			}
			// Shows the panel area only when both device names and site-to-panel links are
			// present.
			SetSitesWithPanelVisibility();
		}
	}

	public IDictionary<int, int> PanelInSite
	{
		set
		{
			_sitesToPanels.Clear();

			if (value != null && value.Any())
			{
				foreach (var pair in value)
				{
					_sitesToPanels.Add(pair.Key, pair.Value);
				}
			}
			SetSitesWithPanelVisibility();
		}
	}

	public Action<NameIdPair> AddNewPanelAction { get; set; }

	public List<SiteParenCustomer> SiteList
	{
		set
		{
			_allSitesList = AuthManager.FilterSitesList(value).ToList();
			// Refreshes the sites list for the current customer selection; until this setter runs,
			// selection changes do nothing.
			OnCustomerSelectionChange(null, null);
		}
	}

	public IEnumerable<NameIdPair> LostSites
	{
		set
		{
			// Only available for users with all sites access
			if (AuthManager.AllSitesAccess)
			{
				// Users without all-sites access never get lost sites, so no lost-sites entry is
				// shown to them.
				_lostSitesList = new List<SiteParenCustomer>(value.Select(p => new SiteParenCustomer { Name = p.Name, Id = p.Id }));
				OnCustomerSelectionChange(null, null);
				FillInCustomerList();
			}
		}
	}

	public DialogResult ShowForm()
	{
		NewCustomerPanel_SetAccess(true);
		CustomerSite_SetAccess(true);
		DeleteSite_SetAccess(true);

		return ShowDialog();
	}

	public NameIdPair SelectedCustomer
	{
		get
		{
			if (_customersListView.SelectedIndices.Count != 1)
			{
				return null;
			}
			// While lost sites exist, the list holds the synthetic lost-sites entry. It is reported as
			// id 0 with a null name, not as the entry's display text.
			if (HasLoosSites && _customersListView.SelectedItems[0] == _lostSitesItem)
			{
				return new NameIdPair(null, 0);
			}
			return _customersListView.SelectedItems[0].Tag as NameIdPair;
		}
		set
		{
			_customersListView.SelectedIndices.Clear();
			if (value != null)
			{
				foreach (ListViewItem item in _customersListView.Items)
				{
					var p = (NameIdPair)item.Tag;
					// Matches on both id and ordinal name; selecting the item raises
					// SelectedIndexChanged, which reloads the sites list.
					if (p.Id.Equals(value.Id) && StringComparer.Ordinal.Equals(p.Name, value.Name))
					{
						item.Selected = true;
						break;
					}
				}
			}
		}
	}

	public List<SiteParenCustomer> SelectedSite
	{
		get
		{
			// Returns every selected site in index order, or an empty list when none is selected.
			var list = new List<SiteParenCustomer>();
			foreach (int i in _sitesListView.SelectedIndices)
			{
				list.Add(_sitesListView.Items[i].Tag as SiteParenCustomer);
			}
			return list;
		}
	}
	#endregion

	#region Form events
	//fill customers list
	private void FillInCustomerList()
	{
		// BeginUpdate/EndUpdate in try/finally keep the list from repainting per item and restore
		// drawing even if filling throws.
		_customersListView.BeginUpdate();
		try
		{
			_customersListView.Items.Clear();
			_lostSitesItem = null;
			// If there are sites that don't belong to any customer, a special entry with id 0 is added for them.
			var hasLoosSites = HasLoosSites;
			if (hasLoosSites)
			{
				// The entry text comes from resources and its Tag is a NameIdPair with id 0, which
				// is why the SelectedCustomer getter checks for it by reference.
				var items = WrapToListView(new List<NameIdPair> { new NameIdPair(Resources.MissingCustomerForLostSites, 0) }).ToArray();
				items[0].ImageIndex = RedCustomerImageIndex;
				_lostSitesItem = items[0];
				_customersListView.Items.AddRange(items);
			}

			var actual = WrapToListView(_allCustomersList).ToArray();
			foreach (var item in actual)
			{
				item.ImageIndex = _commonUsersCustomers.Contains(((NameIdPair)item.Tag).Id)
						? GreenCustomerImageIndex
						: NoImageIndex;
			}
			_customersListView.Items.AddRange(actual);
			// A width of -1 sizes the column to its longest item; the resulting ColumnWidthChanged
			// then enforces the minimum width in AdjustColumnWidth.
			_customerColumnHeader.Width = -1;

			DeleteSite_SetAccess(_customersListView.Items.Count > 0);
			if (_customersListView.Items.Count > 0)
			{
				// The list sorts ascending, so Items[0] is the first entry by text and may or may
				// not be the lost-sites entry; the next line checks which it is.
				_customersListView.Items[0].Selected = true;
				NewSiteButton_SetAccess(!hasLoosSites || _customersListView.Items[0] != _lostSitesItem);
			}
			else
			{
				_customersListView.SelectedItems.Clear();
				_sitesListView.Items.Clear();
				PortCustomerButton_SetAccess(false);
				CustomerSite_SetAccess(false);
				NewSiteButton_SetAccess(false);
				Customer_SetAccess(false);
				Site_SetAccess(false);
			}
		}
		finally
		{
			_customersListView.EndUpdate();
		}
	}

	private bool HasLoosSites
	{
		get
		{
			return _lostSitesList != null && CollectionChecks.HasItems(_lostSitesList);
		}
	}

	private void PortCustomerButton_SetAccess(bool visible)
	{
		// The port button also needs the _customerEditFormIsRedOnly constructor flag, so it stays
		// disabled when that flag is false.
		_portButton.Enabled = visible && _customerEditFormIsRedOnly && AuthManager.IsAuthorized(UdPluginApi.Data.UdPermissionType.ConfigurationConfigCustomerOpenedForEdit);
	}

	private void NewCustomerPanel_SetAccess(bool visible)
	{
		_newCustomerButton.Enabled = visible && AuthManager.IsAuthorized(UdPluginApi.Data.UdPermissionType.ConfigurationConfigEditSyncGroup) && AuthManager.AllPanelAccess;
	}

	/// <summary>
	/// Governs the customer edit button.
	/// </summary>
	private void CustomerSite_SetAccess(bool visible)
	{
		_editCustomerButton.Enabled = visible && AuthManager.IsAuthorized(UdPluginApi.Data.UdPermissionType.ConfigurationConfigEditSyncGroup);
	}

	/// <summary>
	/// Governs the customer delete button.
	/// </summary>
	private void DeleteSite_SetAccess(bool visible)
	{
		_deleteCustomerButton.Enabled = visible && AuthManager.IsAuthorized(UdPluginApi.Data.UdPermissionType.ConfigurationConfigEditSyncGroup) && AuthManager.AllPanelAccess;
	}

	private void NewSiteButton_SetAccess(bool visible)
	{
		_newSiteButton.Enabled = visible && AuthManager.IsAuthorized(UdPluginApi.Data.UdPermissionType.ConfigurationConfigEditSyncGroup) && AuthManager.AllSitesAccess;
	}

	/// <summary>
	/// Governs the site edit button.
	/// </summary>
	private void Customer_SetAccess(bool visible)
	{
		_editSiteButton.Enabled = visible && AuthManager.IsAuthorized(UdPluginApi.Data.UdPermissionType.ConfigurationConfigEditSyncGroup);
	}

	/// <summary>
	/// Governs the site delete button.
	/// </summary>
	private void Site_SetAccess(bool visible)
	{
		_deleteSiteButton.Enabled = visible && AuthManager.IsAuthorized(UdPluginApi.Data.UdPermissionType.ConfigurationConfigEditSyncGroup) && AuthManager.AllSitesAccess;
	}

	/// <summary>
	/// Lazy iterator: item text comes from ToString and Tag keeps the object, so callers call
	/// ToArray before AddRange.
	/// </summary>
	private static IEnumerable<ListViewItem> WrapToListView<T>(IEnumerable<T> enumerable)
	{
		foreach (var pair in enumerable)
		{
			var item = new ListViewItem(pair.ToString()) { Tag = pair };
			yield return item;
		}
	}

	//Update site list after customer selection change
	private void OnCustomerSelectionChange(object sender, EventArgs e)
	{
		if (_allSitesList == null)
		{
			return;
		}

		_sitesListView.Items.Clear();

		// Lost sites are shown read-only: all customer and site buttons are turned off, and only
		// the lost sites list fills the sites view.
		if (HasLoosSites && _customersListView.SelectedIndices.Count == 1 && _customersListView.SelectedItems[0] == _lostSitesItem)
		{
			DeleteSite_SetAccess(false);
			CustomerSite_SetAccess(false);
			NewSiteButton_SetAccess(false);

			var lostSitesListCopy = _lostSitesList.ToArray();
			_sitesListView.Items.AddRange(WrapToListView(lostSitesListCopy).ToArray());
			_siteColumnHeader.Width = -1;
			
			Customer_SetAccess(false);
			Site_SetAccess(false);
			PortCustomerButton_SetAccess(false);
		}
		else if (_customersListView.SelectedIndices.Count == 1)
		{
			DeleteSite_SetAccess(true);
			NewSiteButton_SetAccess(true);
			Customer_SetAccess(true);
			Site_SetAccess(true);
			CustomerSite_SetAccess(true);

			// Keeps every site whose CustomerId equals the id of the single selected customer.
			var sitesOfSelectedCustomerList = _allSitesList.FindAll(CompareToSelectedCustomerId);

			_sitesListView.Items.AddRange(WrapToListView(sitesOfSelectedCustomerList).ToArray());
			_siteColumnHeader.Width = -1;

			PortCustomerButton_SetAccess(false);
			Customer_SetAccess(false);
			Site_SetAccess(false);
		}
		else if (_customersListView.SelectedIndices.Count == 0)
		{
			DeleteSite_SetAccess(false);
			PortCustomerButton_SetAccess(false);
			CustomerSite_SetAccess(false);
			NewSiteButton_SetAccess(false);
			Customer_SetAccess(false);
			Site_SetAccess(false);
		}
		else if (_customersListView.SelectedIndices.Count > 1)
		{
			DeleteSite_SetAccess(false);
			PortCustomerButton_SetAccess(false);
			CustomerSite_SetAccess(false);
			NewSiteButton_SetAccess(false);
			Customer_SetAccess(false);
			Site_SetAccess(false);
		}

		// Mark the corresponding images
		foreach (ListViewItem item in _sitesListView.Items)
		{
			var siteId = ((SiteParenCustomer)item.Tag).Id;
			item.ImageIndex = _sitesWithPanel.Contains(siteId)
					? SiteImageIndex
					: NoImageIndex;
		}

		this.SetSitesWithPanelVisibility(SelectedSite);

	}

	private bool CompareToSelectedCustomerId(SiteParenCustomer site)
	{
		// Reads SelectedItems[0], so it is only called in the branch where exactly one customer is
		// selected.
		return site.CustomerId == (_customersListView.SelectedItems[0].Tag as NameIdPair).Id;
	}

	private bool HasSitePanel(SiteParenCustomer site)
	{
		// Goes through the SitesWithPanel getter, which builds a new list from the set on each
		// call.
		return SitesWithPanel.Contains(site.Id);
	}

	//customer Edit button click
	private void OnEditButtonClick(object sender, EventArgs e)
	{
		if (OnCustomerEditClick != null)
		{
			OnCustomerEditClick(sender, e);
		}
	}
	//customer New button click
	private void OnNewButtonClick(object sender, EventArgs e)
	{
		if (OnCustomerNewClick != null)
		{
			OnCustomerNewClick(sender, e);
		}
	}
	///<summary>
	///Customer Delete button click
	///</summary>
	private void OnDeleteSiteButtonClick(object sender, EventArgs e)
	{
		if (OnCustomerDeleteClick != null)
		{
			OnCustomerDeleteClick(sender, e);
		}
	}
	///<summary>
	///Site Edit button click
	///</summary>
	private void OnAddEditSiteButtonClick(object sender, EventArgs e)
	{
		if (OnSiteEditClick != null)
		{
			OnSiteEditClick(sender, e);
		}
	}
	///<summary>
	///Site New button click
	///</summary>
	private void OnNewSiteButtonClick(object sender, EventArgs e)
	{
		if (OnSiteNewClick != null)
		{
			OnSiteNewClick(sender, e);
		}
	}
	///<summary>
	///Site Delete button click
	///</summary>
	private void OnDeleteSiteClick(object sender, EventArgs e)
	{
		if (OnSiteDeleteClick != null)
		{
			OnSiteDeleteClick(sender, e);
		}
	}

	private void SiteAssignmentForm_Load(object sender, EventArgs e)
	{
		_helpProvider.HelpNamespace = _nameProvider.GetName();
	}

	private void OnAddNewPanelButtonClick(object sender, EventArgs e)
	{
		// The dialog is closed with Cancel before the action runs; the action gets the first
		// selected site as a NameIdPair, or null when no site is selected.
		DialogResult = DialogResult.Cancel;
		Close();
		if (AddNewPanelAction != null)
		{
			if (SelectedSite.Count != 0)
			{
				var site = new NameIdPair(SelectedSite[0].Name, SelectedSite[0].Id);
				AddNewPanelAction(site);
				return;
			}
			AddNewPanelAction(null);
		}
	}

	private void OnSiteSelectionChange(object sender, EventArgs e)
	{
		var selectedSites = SelectedSite;
		// One site enables port, edit and delete; several enable only delete; none disables all
		// three.
		if (selectedSites.Count == 1)
		{
			PortCustomerButton_SetAccess(true);
			Customer_SetAccess(true);
			Site_SetAccess(true);
		}
		else if (selectedSites.Count > 1)
		{
			PortCustomerButton_SetAccess(false);
			Customer_SetAccess(false);
			Site_SetAccess(true);
		}
		else if (selectedSites.Count == 0)
		{
			PortCustomerButton_SetAccess(false);
			Customer_SetAccess(false);
			Site_SetAccess(false);
		}
		SetSitesWithPanelVisibility(selectedSites);
	}

	private void SetSitesWithPanelVisibility(IEnumerable<SiteParenCustomer> selectedSites)
	{
		_sitesWithPanelListView.BeginUpdate();
		_sitesWithPanelListView.Clear();
		
		// With either dictionary empty the list is just cleared. Example: sites 5 and 7 selected,
		// both with panels, links {5→12, 7→3, 9→4} and devices {3:"A", 12:"B"} give the set {12,
		// 3}, which is ordered to 3, 12 and shown as "A", "B".
		var intersect = _sitesToPanels.Any() &&
					_devicesList.Any();

		if (intersect)
		{
			var setOfCommonPanels = new HashSet<int>();
			foreach (var panelsLists in selectedSites.Where(HasSitePanel))
			{
				setOfCommonPanels.UnionWith(_sitesToPanels.Where(p => p.Key == panelsLists.Id).Select(p => p.Value));
			}
			// intersect with name id list
			setOfCommonPanels.IntersectWith(_devicesList.Keys);

			foreach (var id in setOfCommonPanels.OrderBy(v => v))
			{
				_sitesWithPanelListView.Items.Add(_devicesList[id]);
			}
		}
		_sitesWithPanelListView.EndUpdate();
	}
			
	#region Second list drag and drop implementation

	public IAuthorizationManager AuthManager { get; set; }

	private void SetSitesWithPanelVisibility()
	{
		// Collapses the right pane of childContainer unless both device names and site-to-panel
		// links are present.
		bool visible = _devicesList.Any() && _sitesToPanels.Any();
		childContainer.Panel2Collapsed = !visible;
		_sitesWithPanelListView.Visible = visible;
	}

	private void OnSiteDrag(object sender, ItemDragEventArgs e)
	{
		var itemsToDrag = new List<SiteParenCustomer>();
		foreach (ListViewItem item in _sitesListView.SelectedItems)
		{
			itemsToDrag.Add((SiteParenCustomer)item.Tag);
		}
		// The data object is a List<SiteParenCustomer>, the exact type HandleDragOver looks for.
		_sitesListView.DoDragDrop(itemsToDrag, DragDropEffects.Move);
	}

	/// <summary>
	/// Used by DragEnter, DragOver and DragDrop. It returns the customer under the cursor when the
	/// move is allowed, and null when the drop would be refused.
	/// </summary>
	private NameIdPair HandleDragOver(DragEventArgs e)
	{
		if (!e.Data.GetDataPresent(typeof(List<SiteParenCustomer>)))
		{
			return null;
		}

		if (e.AllowedEffect != DragDropEffects.Move)
		{
			return null;
		}

		if (_customersListView.Items.Count == 0)
		{
			return null;
		}

		// The screen coordinates in the event are converted to list coordinates before looking up
		// the item under the cursor.
		var relPnt = _customersListView.PointToClient(new Point(e.X, e.Y));
		var target = _customersListView.GetItemAt(relPnt.X, relPnt.Y);
		if (target == null)
		{
			return null;
		}

		// Don't allow moving sites to the entry of lost sites
		if (HasLoosSites && target == _lostSitesItem)
		{
			return null;
		}

		var draggedItems = (List<SiteParenCustomer>)e.Data.GetData(typeof(List<SiteParenCustomer>));
		if (draggedItems.Count <= 0)
		{
			return null;
		}
		var customer = (NameIdPair)target.Tag;
		// Only the first dragged site is compared, so dropping on the customer that owns it is
		// treated as no move.
		if (customer.Id == draggedItems[0].CustomerId)
		{
			return null;
		}

		// If any dragged site has a panel, the move is refused when the source or target customer
		// is in _commonUsersCustomers.
		if (_sitesWithPanel.Overlaps(draggedItems.Select(s => s.Id)))
		{
			if (_commonUsersCustomers.Contains(draggedItems[0].CustomerId))
			{
				return null;
			}

			if (_commonUsersCustomers.Contains(customer.Id))
			{
				return null;
			}
		}
		return customer;
	}

	private void OnDragDrop(object sender, DragEventArgs e)
	{
		// The drop is checked again with the same rules as during the drag, so a refused target
		// does nothing.
		var selectedCustomer = HandleDragOver(e);
		if (selectedCustomer != null)
		{
			var draggedItems = (List<SiteParenCustomer>)e.Data.GetData(typeof(List<SiteParenCustomer>));
			if (draggedItems.Count > 0)
			{
				string msg;
				if (draggedItems.Count == 1)
				{
					msg = string.Format(Resources.MoveSiteConfirmation, draggedItems[0].Name, selectedCustomer.Name);
				}
				else
				{
					msg = string.Format(Resources.MoveMultipleSitesToCustomer, selectedCustomer.Name);
				}

				// The second button (No) is the default, so pressing Enter does not move anything.
				if (MessageBox.Show(msg,
									Resources.ConfirmTitle,
									MessageBoxButtons.YesNo,
									MessageBoxIcon.Question,
									MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					var array = draggedItems.Select(p => p.Id).ToArray();
					
					if (OnMoveSitesToCustomer != null)
					{
						OnMoveSitesToCustomer(array, selectedCustomer.Id);
					}

					// Reloads the sites view from whatever _allSitesList holds once the event
					// handlers have returned.
					OnCustomerSelectionChange(this, EventArgs.Empty);
				}
			}
		}
	}

	private void OnDragEnter(object sender, DragEventArgs e)
	{
		var selectedItem = HandleDragOver(e);
		e.Effect = (selectedItem != null) ? DragDropEffects.Move : DragDropEffects.None;
	}
	#endregion

	private static void AdjustColumnWidth(ColumnHeader column)
	{
		// The minimum width is ten times the font size, with the size taken as at least 8: size 9
		// gives 90, size 6 gives 80.
		var stdHeight = (int)Math.Ceiling(10f * Math.Max(column.ListView.Font.Size, 8f));
		if (column.Width < stdHeight)
		{
			// Setting Width raises ColumnWidthChanged again, but the width then meets the minimum,
			// so this branch is not entered a second time.
			column.Width = stdHeight;
		}
	}

	private void OnSiteColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
	{
		AdjustColumnWidth(_siteColumnHeader);
	}

	private void OnCustomerColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
	{
		AdjustColumnWidth(_customerColumnHeader);
	}

	private void OnSitesWithPanelListView_Enter(object sender, EventArgs e)
	{
		// Focusing the panel list turns the port button off until a site selection change enables
		// it again.
		PortCustomerButton_SetAccess(false);
	}
	
	/// <summary>
	/// Disposes the designer container holding the image list and tooltip; the controls are
	/// disposed through the base Form.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	#endregion

	#region Windows Form Designer generated code

	///<summary>
	///Required method for Designer support - do not modify
	///the contents of this method with the code editor.
	///</summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SiteAssignmentForm));
		this._buttonsPanel = new System.Windows.Forms.Panel();
		this._portButton = new System.Windows.Forms.Button();
		this._okButton = new System.Windows.Forms.Button();
		this.mainContainer = new System.Windows.Forms.Panel();
		this.container = new System.Windows.Forms.SplitContainer();
		this._customersListView = new System.Windows.Forms.ListView();
		this._customerColumnHeader = new System.Windows.Forms.ColumnHeader();
		this._stateImages = new System.Windows.Forms.ImageList(this.components);
		this._customersPanel = new System.Windows.Forms.Panel();
		this._deleteCustomerButton = new System.Windows.Forms.Button();
		this._editCustomerButton = new System.Windows.Forms.Button();
		this._newCustomerButton = new System.Windows.Forms.Button();
		this._customersPanelLabel = new System.Windows.Forms.Label();
		this.childContainer = new System.Windows.Forms.SplitContainer();
		this._sitesListView = new System.Windows.Forms.ListView();
		this._siteColumnHeader = new System.Windows.Forms.ColumnHeader();
		this._sitesWithPanelListView = new System.Windows.Forms.ListView();
		this._sitesWithPanelLabel = new System.Windows.Forms.Label();
		this._sitesPanel = new System.Windows.Forms.Panel();
		this._deleteSiteButton = new System.Windows.Forms.Button();
		this._editSiteButton = new System.Windows.Forms.Button();
		this._newSiteButton = new System.Windows.Forms.Button();
		this._sitesPanelLabel = new System.Windows.Forms.Label();
		this._toolTip = new System.Windows.Forms.ToolTip(this.components);
		this._helpProvider = new System.Windows.Forms.HelpProvider();
		this._buttonsPanel.SuspendLayout();
		this.mainContainer.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.container)).BeginInit();
		this.container.Panel1.SuspendLayout();
		this.container.Panel2.SuspendLayout();
		this.container.SuspendLayout();
		this._customersPanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.childContainer)).BeginInit();
		this.childContainer.Panel1.SuspendLayout();
		this.childContainer.Panel2.SuspendLayout();
		this.childContainer.SuspendLayout();
		this._sitesPanel.SuspendLayout();
		this.SuspendLayout();
		// 
		// _buttonsPanel
		// 
		this._buttonsPanel.Controls.Add(this._portButton);
		this._buttonsPanel.Controls.Add(this._okButton);
		resources.ApplyResources(this._buttonsPanel, "_buttonsPanel");
		this._buttonsPanel.Name = "_buttonsPanel";
		// 
		// _portButton
		// 
		resources.ApplyResources(this._portButton, "_portButton");
		this._portButton.Name = "_portButton";
		this._portButton.UseVisualStyleBackColor = true;
		this._portButton.Click += new System.EventHandler(this.OnAddNewPanelButtonClick);
		// 
		// _okButton
		// 
		resources.ApplyResources(this._okButton, "_okButton");
		this._okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this._okButton.Name = "_okButton";
		this._okButton.UseVisualStyleBackColor = true;
		// 
		// mainContainer
		// 
		this.mainContainer.Controls.Add(this.container);
		resources.ApplyResources(this.mainContainer, "mainContainer");
		this.mainContainer.Name = "mainContainer";
		// 
		// container
		// 
		resources.ApplyResources(this.container, "container");
		this.container.Name = "container";
		// 
		// container.Panel1
		// 
		this.container.Panel1.Controls.Add(this._customersListView);
		this.container.Panel1.Controls.Add(this._customersPanel);
		// 
		// container.Panel2
		// 
		this.container.Panel2.Controls.Add(this.childContainer);
		this.container.Panel2.Controls.Add(this._sitesPanel);
		// 
		// _customersListView
		// 
		this._customersListView.AllowDrop = true;
		this._customersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this._customerColumnHeader});
		resources.ApplyResources(this._customersListView, "_customersListView");
		this._customersListView.FullRowSelect = true;
		this._customersListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
		this._customersListView.HideSelection = false;
		this._customersListView.Name = "_customersListView";
		this._customersListView.SmallImageList = this._stateImages;
		this._customersListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
		this._customersListView.UseCompatibleStateImageBehavior = false;
		this._customersListView.View = System.Windows.Forms.View.Details;
		this._customersListView.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.OnCustomerColumnWidthChanged);
		this._customersListView.SelectedIndexChanged += new System.EventHandler(this.OnCustomerSelectionChange);
		this._customersListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
		this._customersListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
		this._customersListView.DragOver += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
		// 
		// _stateImages
		// 
		this._stateImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_stateImages.ImageStream")));
		this._stateImages.TransparentColor = System.Drawing.Color.Transparent;
		this._stateImages.Images.SetKeyName(0, "greenCustomer.png");
		this._stateImages.Images.SetKeyName(1, "redCustomer.png");
		this._stateImages.Images.SetKeyName(2, "site-16x16.png");
		// 
		// _customersPanel
		// 
		this._customersPanel.Controls.Add(this._deleteCustomerButton);
		this._customersPanel.Controls.Add(this._editCustomerButton);
		this._customersPanel.Controls.Add(this._newCustomerButton);
		this._customersPanel.Controls.Add(this._customersPanelLabel);
		resources.ApplyResources(this._customersPanel, "_customersPanel");
		this._customersPanel.Name = "_customersPanel";
		// 
		// _deleteCustomerButton
		// 
		resources.ApplyResources(this._deleteCustomerButton, "_deleteCustomerButton");
		this._deleteCustomerButton.Name = "_deleteCustomerButton";
		this._toolTip.SetToolTip(this._deleteCustomerButton, resources.GetString("_deleteCustomerButton.ToolTip"));
		this._deleteCustomerButton.UseVisualStyleBackColor = true;
		this._deleteCustomerButton.Click += new System.EventHandler(this.OnDeleteSiteButtonClick);
		// 
		// _editCustomerButton
		// 
		resources.ApplyResources(this._editCustomerButton, "_editCustomerButton");
		this._editCustomerButton.Name = "_editCustomerButton";
		this._toolTip.SetToolTip(this._editCustomerButton, resources.GetString("_editCustomerButton.ToolTip"));
		this._editCustomerButton.UseVisualStyleBackColor = true;
		this._editCustomerButton.Click += new System.EventHandler(this.OnEditButtonClick);
		// 
		// _newCustomerButton
		// 
		resources.ApplyResources(this._newCustomerButton, "_newCustomerButton");
		this._newCustomerButton.Name = "_newCustomerButton";
		this._toolTip.SetToolTip(this._newCustomerButton, resources.GetString("_newCustomerButton.ToolTip"));
		this._newCustomerButton.UseVisualStyleBackColor = true;
		this._newCustomerButton.Click += new System.EventHandler(this.OnNewButtonClick);
		// 
		// _customersPanelLabel
		// 
		resources.ApplyResources(this._customersPanelLabel, "_customersPanelLabel");
		this._customersPanelLabel.Name = "_customersPanelLabel";
		// 
		// childContainer
		// 
		resources.ApplyResources(this.childContainer, "childContainer");
		this.childContainer.Name = "childContainer";
		// 
		// childContainer.Panel1
		// 
		this.childContainer.Panel1.Controls.Add(this._sitesListView);
		// 
		// childContainer.Panel2
		// 
		this.childContainer.Panel2.Controls.Add(this._sitesWithPanelListView);
		this.childContainer.Panel2.Controls.Add(this._sitesWithPanelLabel);
		// 
		// _sitesListView
		// 
		this._sitesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this._siteColumnHeader});
		resources.ApplyResources(this._sitesListView, "_sitesListView");
		this._sitesListView.FullRowSelect = true;
		this._sitesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
		this._sitesListView.HideSelection = false;
		this._sitesListView.Name = "_sitesListView";
		this._helpProvider.SetShowHelp(this._sitesListView, ((bool)(resources.GetObject("_sitesListView.ShowHelp"))));
		this._sitesListView.SmallImageList = this._stateImages;
		this._sitesListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
		this._sitesListView.UseCompatibleStateImageBehavior = false;
		this._sitesListView.View = System.Windows.Forms.View.Details;
		this._sitesListView.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.OnSiteColumnWidthChanged);
		this._sitesListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.OnSiteDrag);
		this._sitesListView.SelectedIndexChanged += new System.EventHandler(this.OnSiteSelectionChange);
		// 
		// _siteColumnHeader
		// 
		resources.ApplyResources(this._siteColumnHeader, "_siteColumnHeader");
		// 
		// _sitesWithPanelListView
		// 
		resources.ApplyResources(this._sitesWithPanelListView, "_sitesWithPanelListView");
		this._sitesWithPanelListView.HideSelection = false;
		this._sitesWithPanelListView.MultiSelect = false;
		this._sitesWithPanelListView.Name = "_sitesWithPanelListView";
		this._sitesWithPanelListView.UseCompatibleStateImageBehavior = false;
		this._sitesWithPanelListView.View = System.Windows.Forms.View.SmallIcon;
		this._sitesWithPanelListView.Enter += new System.EventHandler(this.OnSitesWithPanelListView_Enter);
		// 
		// _sitesWithPanelLabel
		// 
		resources.ApplyResources(this._sitesWithPanelLabel, "_sitesWithPanelLabel");
		this._sitesWithPanelLabel.Name = "_sitesWithPanelLabel";
		// 
		// _sitesPanel
		// 
		this._sitesPanel.Controls.Add(this._deleteSiteButton);
		this._sitesPanel.Controls.Add(this._editSiteButton);
		this._sitesPanel.Controls.Add(this._newSiteButton);
		this._sitesPanel.Controls.Add(this._sitesPanelLabel);
		resources.ApplyResources(this._sitesPanel, "_sitesPanel");
		this._sitesPanel.Name = "_sitesPanel";
		// 
		// _deleteSiteButton
		// 
		resources.ApplyResources(this._deleteSiteButton, "_deleteSiteButton");
		this._deleteSiteButton.Name = "_deleteSiteButton";
		this._toolTip.SetToolTip(this._deleteSiteButton, resources.GetString("_deleteSiteButton.ToolTip"));
		this._deleteSiteButton.UseVisualStyleBackColor = true;
		this._deleteSiteButton.Click += new System.EventHandler(this.OnDeleteSiteClick);
		// 
		// _editSiteButton
		// 
		resources.ApplyResources(this._editSiteButton, "_editSiteButton");
		this._editSiteButton.Name = "_editSiteButton";
		this._toolTip.SetToolTip(this._editSiteButton, resources.GetString("_editSiteButton.ToolTip"));
		this._editSiteButton.UseVisualStyleBackColor = true;
		this._editSiteButton.Click += new System.EventHandler(this.OnAddEditSiteButtonClick);
		// 
		// _newSiteButton
		// 
		resources.ApplyResources(this._newSiteButton, "_newSiteButton");
		this._newSiteButton.Name = "_newSiteButton";
		this._toolTip.SetToolTip(this._newSiteButton, resources.GetString("_newSiteButton.ToolTip"));
		this._newSiteButton.UseVisualStyleBackColor = true;
		this._newSiteButton.Click += new System.EventHandler(this.OnNewSiteButtonClick);
		// 
		// _sitesPanelLabel
		// 
		resources.ApplyResources(this._sitesPanelLabel, "_sitesPanelLabel");
		this._sitesPanelLabel.Name = "_sitesPanelLabel";
		// 
		// SiteAssignmentForm
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this._okButton;
		this.Controls.Add(this.mainContainer);
		this.Controls.Add(this._buttonsPanel);
		this._helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
		this._helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "CustomerView";
		this._helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
		this.ShowIcon = false;
		this.Load += new System.EventHandler(this.SiteAssignmentForm_Load);
		this._buttonsPanel.ResumeLayout(false);
		this.mainContainer.ResumeLayout(false);
		this.container.Panel1.ResumeLayout(false);
		this.container.Panel2.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.container)).EndInit();
		this.container.ResumeLayout(false);
		this._customersPanel.ResumeLayout(false);
		this._customersPanel.PerformLayout();
		this.childContainer.Panel1.ResumeLayout(false);
		this.childContainer.Panel2.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.childContainer)).EndInit();
		this.childContainer.ResumeLayout(false);
		this._sitesPanel.ResumeLayout(false);
		this._sitesPanel.PerformLayout();
		this.ResumeLayout(false);

	}


	#endregion

	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Panel _buttonsPanel;
	private System.Windows.Forms.Button _okButton;
	private System.Windows.Forms.Panel mainContainer;
	private System.Windows.Forms.SplitContainer container;
	private System.Windows.Forms.Panel _customersPanel;
	private System.Windows.Forms.Button _deleteCustomerButton;
	private System.Windows.Forms.Button _editCustomerButton;
	private System.Windows.Forms.Button _newCustomerButton;
	private System.Windows.Forms.Label _customersPanelLabel;
	private System.Windows.Forms.Panel _sitesPanel;
	private System.Windows.Forms.Button _deleteSiteButton;
	private System.Windows.Forms.Button _editSiteButton;
	private System.Windows.Forms.Button _newSiteButton;
	private System.Windows.Forms.Label _sitesPanelLabel;
	private System.Windows.Forms.Button _portButton;
	private System.Windows.Forms.ToolTip _toolTip;
	private HelpProvider _helpProvider;
	private System.Windows.Forms.ListView _customersListView;
	private System.Windows.Forms.ColumnHeader _customerColumnHeader;
	/// <summary>
	/// Its image order must stay in step with the index constants at the top of the class.
	/// </summary>
	private System.Windows.Forms.ImageList _stateImages;
	private System.Windows.Forms.SplitContainer childContainer;
	private System.Windows.Forms.ListView _sitesListView;
	private System.Windows.Forms.ColumnHeader _siteColumnHeader;
	/// <summary>
	/// Shows names of panels for the selected sites; it is hidden together with childContainer's
	/// right pane when no panel data exists.
	/// </summary>
	private System.Windows.Forms.ListView _sitesWithPanelListView;
	private System.Windows.Forms.Label _sitesWithPanelLabel;
}

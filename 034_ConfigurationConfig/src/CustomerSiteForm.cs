/*
 * Edits one customer site in a modal Windows Forms dialog, keeping a SiteData object that every
 * handler reads and writes. A constructor either takes a customer id and creates a new SiteData,
 * or takes an existing SiteData and copies it into the controls through UpdateForm. Each
 * TextChanged handler writes its box straight back into the SiteData. The tag and contact handlers
 * change its collections and then call UpdateForm to rebuild both lists from it. OK stores the
 * object through the connection factory and closes, and callers read the result with GetSite.
 */
#pragma warning disable 1591

internal sealed class CustomerSiteForm : System.Windows.Forms.Form
{
	internal CustomerSiteForm(ConfigurationConfig.Api.ICustomerSitePresenter presenter, UdPluginApi.Framework.IUdDbConnectionFactory connectionProvider, INameProvider helpNamespaceProvider, int customerId) :
		base()
	{
		m_presenter = presenter;
		m_connectionProvider = connectionProvider;
		m_helpNamespaceProvider = helpNamespaceProvider;
		m_customerId = customerId;

		// Creates the controls and wires their handlers, so no control may be touched before this
		// call.
		InitializeComponent();
		// UpdateForm is not called here, so the controls keep their designer values. m_customerId
		// is set only by this constructor and is later passed to Store on OK.
		m_siteData = new ConfigurationConfig.Customers.SiteData();
	}

	internal CustomerSiteForm(ConfigurationConfig.Api.ICustomerSitePresenter presenter, UdPluginApi.Framework.IUdDbConnectionFactory connectionProvider, INameProvider helpNamespaceProvider, ConfigurationConfig.Customers.SiteData siteData) :
		base()
	{
		m_presenter = presenter;
		m_connectionProvider = connectionProvider;
		m_helpNamespaceProvider = helpNamespaceProvider;
		m_siteData = siteData;
		
		InitializeComponent();
		// The site's values can be copied into the controls only now that they exist. m_customerId
		// keeps its default null on this path.
		UpdateForm();
	}

	/// <summary>Hämta det uppdaterade sit-objektet som editerats i formulären.</summary>
	public ConfigurationConfig.Customers.SiteData GetSite()
	{
		// This is the same instance the form edited. Text boxes write into it on every change, so
		// edits made before Cancel remain in it.
		return m_siteData;
	}

	private void UpdateForm()
	{
		// Assigning Text can raise TextChanged, which writes the same value back into m_siteData.
		txtName.Text = m_siteData.Name;
		txtAddress.Text = m_siteData.Address;
		txtZipCode.Text = m_siteData.ZipCode;
		txtCity.Text = m_siteData.City;
		txtCountry.Text = m_siteData.Country;
		txtPhone.Text = m_siteData.Phone;
		txtFax.Text = m_siteData.Fax;
		txtEmail.Text = m_siteData.Email;
		txtNotes.Text = m_siteData.Notes;

		// Each list is cleared and refilled in full. Each ListViewItem's Tag holds its data
		// object, so the remove and edit handlers act on the very instance inside m_siteData.
		lvwTags.Items.Clear();
		System.Windows.Forms.ListViewItem lvi = null;
		foreach (ConfigurationConfig.Customers.TagData tagData in m_siteData.Tags)
		{
			lvi = new System.Windows.Forms.ListViewItem(tagData.Tag);
			lvi.Tag = tagData;
			lvwTags.Items.Add(lvi);
		}

		lvwContactPerson.Items.Clear();
		foreach (ConfigurationConfig.Customers.ContactPersonData cpData in m_siteData.ContactPersons)
		{
			// ToStringArray supplies the item text and subitems shown in the detail columns.
			lvi = new System.Windows.Forms.ListViewItem(cpData.ToStringArray());
			lvi.Tag = cpData;
			lvwContactPerson.Items.Add(lvi);
		}
	}

	private void OnTxtNameTextChanged(object sender, System.EventArgs args)
	{
		// m_siteData follows every keystroke, so OK has nothing to copy from the controls.
		m_siteData.Name = txtName.Text;
	}
	private void OnTxtAddressTextChanged(object sender, System.EventArgs args)
	{
		m_siteData.Address = txtAddress.Text;
	}
	private void OnTxtZipCodeTextChanged(object sender, System.EventArgs args)
	{
		m_siteData.ZipCode = txtZipCode.Text;
	}
	private void OnTxtCityTextChanged(object sender, System.EventArgs args)
	{
		m_siteData.City = txtCity.Text;
	}
	private void OnTxtCountryTextChanged(object sender, System.EventArgs args)
	{
		m_siteData.Country = txtCountry.Text;
	}
	private void OnTxtPhoneTextChanged(object sender, System.EventArgs args)
	{
		m_siteData.Phone = txtPhone.Text;
	}
	private void OnTxtFaxTextChanged(object sender, System.EventArgs args)
	{
		m_siteData.Fax = txtFax.Text;
	}
	private void OnTxtEmailTextChanged(object sender, System.EventArgs args)
	{
		m_siteData.Email = txtEmail.Text;
	}
	private void OnTxtNotesTextChanged(object sender, System.EventArgs args)
	{
		m_siteData.Notes = txtNotes.Text;
	}

	/// <summary>Val av taggar.</summary>
	private void OnClickBtnAddTag(object sender, System.EventArgs args)
	{
		System.Collections.Generic.IEnumerable<ConfigurationConfig.Customers.TagData> selectedTags = null;
		// If SelectTags returns false, nothing is added, but the lists are still redrawn below.
		if (m_presenter.SelectTags(out selectedTags))
		{
			bool tagAlreadyAdded = false;

			//För varje vald tag, om det inte redan finns i listan, lägg till den.
			foreach (ConfigurationConfig.Customers.TagData selectedTagData in selectedTags)
			{
				tagAlreadyAdded = false;
				// Duplicates are judged by Id. Each added tag joins m_siteData.Tags at once, so
				// repeats inside the selection are also dropped. For example, existing ids {1, 2}
				// and selected {2, 3, 3} add tag 3 only once.
				foreach (ConfigurationConfig.Customers.TagData existingTagData in m_siteData.Tags)
				{
					if (existingTagData.Id == selectedTagData.Id)
					{
						tagAlreadyAdded = true;
						break;
					}
				}

				if (!tagAlreadyAdded)
					m_siteData.Tags.Add(selectedTagData);
			}
		}

		UpdateForm();
	}
	private void OnClickBtnRemoveTag(object sender, System.EventArgs args)
	{
		// The loop walks the list view's selection but removes from m_siteData.Tags, so the
		// collection being iterated does not change. Removal matches the instance stored in Tag.
		foreach (System.Windows.Forms.ListViewItem lvi in lvwTags.SelectedItems)
		{
			m_siteData.Tags.Remove((ConfigurationConfig.Customers.TagData)lvi.Tag);
		}

		UpdateForm();
	}

	private void OnClickBtnAddContactPerson(object sender, System.EventArgs args)
	{
		//Först hämta alla kontaktpersoner och låt användaren välja ifrån dem, sedan uppdatera listan med kontaktpersoner för detta sit.
		System.Collections.Generic.List<ConfigurationConfig.Api.NameIdPair> allContacts = ConfigurationConfig.Customers.ContactPersonData.GetAllContacts(m_connectionProvider);
		ContactPersonPickerDialog dlg = new ContactPersonPickerDialog(m_presenter, m_connectionProvider, allContacts, null, ConfigurationConfig.Customers.DisplayMode.ListBox, true);
		dlg.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
		{
			if (dlg.GetSelectedItems() != null)
			{
				bool alreadyAdded = false;
				foreach (ConfigurationConfig.Api.NameIdPair selectedContact in dlg.GetSelectedItems())
				{
					// Details are fetched for every selected contact, before the duplicate check
					// by Id.
					ConfigurationConfig.Customers.ContactPersonData cpData = ConfigurationConfig.Customers.ContactPersonData.GetContactPerson(m_connectionProvider, selectedContact.Id);

					alreadyAdded = false;
					foreach (ConfigurationConfig.Customers.ContactPersonData data in m_siteData.ContactPersons)
					{
						if (data.Id == selectedContact.Id)
						{
							alreadyAdded = true;
							break;
						}

					}
					if (!alreadyAdded)
						m_siteData.ContactPersons.Add(cpData);
				}
			}

			//Ta bort de kontaktpersoner i listan som INTE finns med i den nyligen hämtade listan av alla kontaktpersoner, undvik att ta namnet
			//(kontaktpersonnamn är inte unika och måste jämföras i relation till sit även) som identitet.
			System.Collections.Generic.List<ConfigurationConfig.Api.NameIdPair> contactsAfterEdit = ConfigurationConfig.Customers.ContactPersonData.GetAllContacts(m_connectionProvider);
			// The loop runs backwards so that RemoveAt does not shift entries not yet visited.
			// With three contacts where index 1 is missing from contactsAfterEdit, index 2 is
			// kept, index 1 is removed, and the old index 0 is checked next, unchanged.
			for (int i = m_siteData.ContactPersons.Count - 1; i >= 0; i--)
			{
				if (contactsAfterEdit.Find(data => data.Id == m_siteData.ContactPersons[i].Id) == null)
				{
					m_siteData.ContactPersons.RemoveAt(i);
				}
			}
			// Reloads the details of the remaining contacts so that UpdateForm shows their current
			// values.
			ConfigurationConfig.Customers.ContactPersonData.LoadAllContactDetails(m_connectionProvider, m_siteData.ContactPersons);

			UpdateForm();
		}
		else
		{
			// When the picker is not closed with OK, the site's contacts are reloaded only if
			// dlg.GetModified() returns true. Otherwise the list is left untouched.
			if (dlg.GetModified())
			{
				ConfigurationConfig.Customers.ContactPersonData.LoadAllContactDetails(m_connectionProvider, m_siteData.ContactPersons);
				UpdateForm();
			}
		}
	}
	private void OnClickBtnEditContactPerson(object sender, System.EventArgs args)
	{
		// The edit runs only when exactly one row is selected; zero or several selected rows do
		// nothing.
		if (lvwContactPerson.SelectedItems.Count == 1)
		{
			// The dialog receives the instance held in m_siteData.ContactPersons, and after OK the
			// list is redrawn from that collection.
			ContactPersonForm dlg = new ContactPersonForm(m_presenter, m_connectionProvider, (ConfigurationConfig.Customers.ContactPersonData)lvwContactPerson.SelectedItems[0].Tag);
			dlg.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				UpdateForm();
			}
		}
	}
	private void OnClickBtnRemoveContactPerson(object sender, System.EventArgs args)
	{
		// Nothing is removed or redrawn without a selection. Each removal matches the instance
		// stored in the item's Tag.
		if (lvwContactPerson.SelectedItems.Count > 0)
		{
			foreach (System.Windows.Forms.ListViewItem lvi in lvwContactPerson.SelectedItems)
			{
				ConfigurationConfig.Customers.ContactPersonData cpData = (ConfigurationConfig.Customers.ContactPersonData)lvi.Tag;
				m_siteData.ContactPersons.Remove(cpData);
			}
			UpdateForm();
		}
	}

	private void OnClickBtnOK(object sender, System.EventArgs args)
	{
		// Only OnTxtNameValidating sets this error text. While the text is non-empty, OK keeps the
		// form open and stores nothing. Before the name box is first validated, the text is empty,
		// so OK proceeds.
		if (m_errorProvider.GetError(txtName) != string.Empty)
			return; //Ok klickat med obefintligt namn, ignorera detta.
		// Store receives m_customerId, which is null when the form was built from an existing
		// SiteData.
		m_siteData.Store(m_connectionProvider, m_customerId);
		this.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.Close();
	}

	private void OnClickCancel(object sender, System.EventArgs args)
	{
		this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.Close();
	}

	private void OnTxtNameValidating(object sender, System.ComponentModel.CancelEventArgs e)
	{
		// Only exactly empty text counts as missing, so a name made of spaces passes. The event is
		// never cancelled, so focus can still leave the box.
		if (string.Empty.Equals(txtName.Text))
		{
			m_errorProvider.SetError(txtName, ConfigurationConfig.Properties.Resources.EmptyName);
			return;
		}
		// Clearing with string.Empty is what OnClickBtnOK checks for.
		m_errorProvider.SetError(txtName, string.Empty);
	}

	private void OnFormLoad(object sender, System.EventArgs args)
	{
		// The help namespace is resolved when the form loads, not when it is constructed.
		m_helpProvider.HelpNamespace = m_helpNamespaceProvider.GetName();
	}

	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		// Only the components container is disposed here; the base class handles the controls.
		if (disposing)
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code
	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomerSiteForm));
        this.panelName = new System.Windows.Forms.FlowLayoutPanel();
        this.labelName = new System.Windows.Forms.Label();
        this.txtName = new System.Windows.Forms.TextBox();
        this.panelAddress = new System.Windows.Forms.FlowLayoutPanel();
        this.labelAddress = new System.Windows.Forms.Label();
        this.txtAddress = new System.Windows.Forms.TextBox();
        this.labelZipCode = new System.Windows.Forms.Label();
        this.txtZipCode = new System.Windows.Forms.TextBox();
        this.panelPostAddress = new System.Windows.Forms.FlowLayoutPanel();
        this.labelCity = new System.Windows.Forms.Label();
        this.txtCity = new System.Windows.Forms.TextBox();
        this.labelCountry = new System.Windows.Forms.Label();
        this.txtCountry = new System.Windows.Forms.TextBox();
        this.panelPhone = new System.Windows.Forms.FlowLayoutPanel();
        this.labelPhone = new System.Windows.Forms.Label();
        this.txtPhone = new System.Windows.Forms.TextBox();
        this.labelFax = new System.Windows.Forms.Label();
        this.txtFax = new System.Windows.Forms.TextBox();
        this.panelEmail = new System.Windows.Forms.FlowLayoutPanel();
        this.labelEmail = new System.Windows.Forms.Label();
        this.txtEmail = new System.Windows.Forms.TextBox();
        this.cmnuLeftListBox = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.cmiAdd = new System.Windows.Forms.ToolStripMenuItem();
        this.cmiRemove = new System.Windows.Forms.ToolStripMenuItem();
        this.gbxContactPerson = new System.Windows.Forms.GroupBox();
        this.lvwContactPerson = new System.Windows.Forms.ListView();
        this.colContactName = new System.Windows.Forms.ColumnHeader();
        this.colContactAddress = new System.Windows.Forms.ColumnHeader();
        this.colContactZipCode = new System.Windows.Forms.ColumnHeader();
        this.colContactCity = new System.Windows.Forms.ColumnHeader();
        this.colContactCountry = new System.Windows.Forms.ColumnHeader();
        this.cmnuContactPerson = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.cmiAddContactPerson = new System.Windows.Forms.ToolStripMenuItem();
        this.cmiRemoveContactPerson = new System.Windows.Forms.ToolStripMenuItem();
        this.panelButton = new System.Windows.Forms.FlowLayoutPanel();
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnOK = new System.Windows.Forms.Button();
        this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
        this.m_helpProvider = new System.Windows.Forms.HelpProvider();
        this.gbxTags = new System.Windows.Forms.GroupBox();
        this.lvwTags = new System.Windows.Forms.ListView();
        this.gbxNotes = new System.Windows.Forms.GroupBox();
        this.txtNotes = new System.Windows.Forms.TextBox();
        this.scs = new System.Windows.Forms.SplitContainer();
        this.panelName.SuspendLayout();
        this.panelAddress.SuspendLayout();
        this.panelPostAddress.SuspendLayout();
        this.panelPhone.SuspendLayout();
        this.panelEmail.SuspendLayout();
        this.cmnuLeftListBox.SuspendLayout();
        this.gbxContactPerson.SuspendLayout();
        this.cmnuContactPerson.SuspendLayout();
        this.panelButton.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
        this.gbxTags.SuspendLayout();
        this.gbxNotes.SuspendLayout();
        this.scs.Panel1.SuspendLayout();
        this.scs.Panel2.SuspendLayout();
        this.scs.SuspendLayout();
        this.SuspendLayout();
        // 
        // panelName
        // 
        this.panelName.Controls.Add(this.labelName);
        this.panelName.Controls.Add(this.txtName);
        resources.ApplyResources(this.panelName, "panelName");
        this.panelName.Name = "panelName";
        // 
        // labelName
        // 
        resources.ApplyResources(this.labelName, "labelName");
        this.labelName.Name = "labelName";
        // 
        // txtName
        // 
        resources.ApplyResources(this.txtName, "txtName");
        this.txtName.Name = "txtName";
        this.txtName.TextChanged += new System.EventHandler(this.OnTxtNameTextChanged);
        this.txtName.Validating += new System.ComponentModel.CancelEventHandler(this.OnTxtNameValidating);
        // 
        // panelAddress
        // 
        this.panelAddress.Controls.Add(this.labelAddress);
        this.panelAddress.Controls.Add(this.txtAddress);
        this.panelAddress.Controls.Add(this.labelZipCode);
        this.panelAddress.Controls.Add(this.txtZipCode);
        resources.ApplyResources(this.panelAddress, "panelAddress");
        this.panelAddress.Name = "panelAddress";
        // 
        // labelAddress
        // 
        resources.ApplyResources(this.labelAddress, "labelAddress");
        this.labelAddress.Name = "labelAddress";
        // 
        // txtAddress
        // 
        resources.ApplyResources(this.txtAddress, "txtAddress");
        this.txtAddress.Name = "txtAddress";
        this.txtAddress.TextChanged += new System.EventHandler(this.OnTxtAddressTextChanged);
        // 
        // labelZipCode
        // 
        resources.ApplyResources(this.labelZipCode, "labelZipCode");
        this.labelZipCode.Name = "labelZipCode";
        // 
        // txtZipCode
        // 
        resources.ApplyResources(this.txtZipCode, "txtZipCode");
        this.txtZipCode.Name = "txtZipCode";
        this.txtZipCode.TextChanged += new System.EventHandler(this.OnTxtZipCodeTextChanged);
        // 
        // panelPostAddress
        // 
        this.panelPostAddress.Controls.Add(this.labelCity);
        this.panelPostAddress.Controls.Add(this.txtCity);
        this.panelPostAddress.Controls.Add(this.labelCountry);
        this.panelPostAddress.Controls.Add(this.txtCountry);
        resources.ApplyResources(this.panelPostAddress, "panelPostAddress");
        this.panelPostAddress.Name = "panelPostAddress";
        // 
        // labelCity
        // 
        resources.ApplyResources(this.labelCity, "labelCity");
        this.labelCity.Name = "labelCity";
        // 
        // txtCity
        // 
        resources.ApplyResources(this.txtCity, "txtCity");
        this.txtCity.Name = "txtCity";
        this.txtCity.TextChanged += new System.EventHandler(this.OnTxtCityTextChanged);
        // 
        // labelCountry
        // 
        resources.ApplyResources(this.labelCountry, "labelCountry");
        this.labelCountry.Name = "labelCountry";
        // 
        // txtCountry
        // 
        resources.ApplyResources(this.txtCountry, "txtCountry");
        this.txtCountry.Name = "txtCountry";
        this.txtCountry.TextChanged += new System.EventHandler(this.OnTxtCountryTextChanged);
        // 
        // panelPhone
        // 
        this.panelPhone.Controls.Add(this.labelPhone);
        this.panelPhone.Controls.Add(this.txtPhone);
        this.panelPhone.Controls.Add(this.labelFax);
        this.panelPhone.Controls.Add(this.txtFax);
        resources.ApplyResources(this.panelPhone, "panelPhone");
        this.panelPhone.Name = "panelPhone";
        // 
        // labelPhone
        // 
        resources.ApplyResources(this.labelPhone, "labelPhone");
        this.labelPhone.Name = "labelPhone";
        // 
        // txtPhone
        // 
        resources.ApplyResources(this.txtPhone, "txtPhone");
        this.txtPhone.Name = "txtPhone";
        this.txtPhone.TextChanged += new System.EventHandler(this.OnTxtPhoneTextChanged);
        // 
        // labelFax
        // 
        resources.ApplyResources(this.labelFax, "labelFax");
        this.labelFax.Name = "labelFax";
        // 
        // txtFax
        // 
        resources.ApplyResources(this.txtFax, "txtFax");
        this.txtFax.Name = "txtFax";
        this.txtFax.TextChanged += new System.EventHandler(this.OnTxtFaxTextChanged);
        // 
        // panelEmail
        // 
        this.panelEmail.Controls.Add(this.labelEmail);
        this.panelEmail.Controls.Add(this.txtEmail);
        resources.ApplyResources(this.panelEmail, "panelEmail");
        this.panelEmail.Name = "panelEmail";
        // 
        // labelEmail
        // 
        resources.ApplyResources(this.labelEmail, "labelEmail");
        this.labelEmail.Name = "labelEmail";
        // 
        // txtEmail
        // 
        resources.ApplyResources(this.txtEmail, "txtEmail");
        this.txtEmail.Name = "txtEmail";
        this.txtEmail.TextChanged += new System.EventHandler(this.OnTxtEmailTextChanged);
        // 
        // cmnuLeftListBox
        // 
        this.cmnuLeftListBox.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.cmiAdd,
        this.cmiRemove});
        this.cmnuLeftListBox.Name = "cmnuLeftListBox";
        resources.ApplyResources(this.cmnuLeftListBox, "cmnuLeftListBox");
        // 
        // cmiAdd
        // 
        this.cmiAdd.Name = "cmiAdd";
        resources.ApplyResources(this.cmiAdd, "cmiAdd");
        this.cmiAdd.Click += new System.EventHandler(this.OnClickBtnAddTag);
        // 
        // cmiRemove
        // 
        this.cmiRemove.Name = "cmiRemove";
        resources.ApplyResources(this.cmiRemove, "cmiRemove");
        this.cmiRemove.Click += new System.EventHandler(this.OnClickBtnRemoveTag);
        // 
        // gbxContactPerson
        // 
        this.gbxContactPerson.Controls.Add(this.lvwContactPerson);
        resources.ApplyResources(this.gbxContactPerson, "gbxContactPerson");
        this.gbxContactPerson.Name = "gbxContactPerson";
        this.gbxContactPerson.TabStop = false;
        // 
        // lvwContactPerson
        // 
        this.lvwContactPerson.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.colContactName,
        this.colContactAddress,
        this.colContactZipCode,
        this.colContactCity,
        this.colContactCountry});
        this.lvwContactPerson.ContextMenuStrip = this.cmnuContactPerson;
        resources.ApplyResources(this.lvwContactPerson, "lvwContactPerson");
        this.lvwContactPerson.FullRowSelect = true;
        this.lvwContactPerson.GridLines = true;
        this.lvwContactPerson.Name = "lvwContactPerson";
        this.lvwContactPerson.UseCompatibleStateImageBehavior = false;
        this.lvwContactPerson.View = System.Windows.Forms.View.Details;
        // 
        // colContactName
        // 
        resources.ApplyResources(this.colContactName, "colContactName");
        // 
        // colContactAddress
        // 
        resources.ApplyResources(this.colContactAddress, "colContactAddress");
        // 
        // colContactZipCode
        // 
        resources.ApplyResources(this.colContactZipCode, "colContactZipCode");
        // 
        // colContactCity
        // 
        resources.ApplyResources(this.colContactCity, "colContactCity");
        // 
        // colContactCountry
        // 
        resources.ApplyResources(this.colContactCountry, "colContactCountry");
        // 
        // cmnuContactPerson
        // 
        this.cmnuContactPerson.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.cmiAddContactPerson,
        this.cmiRemoveContactPerson});
        this.cmnuContactPerson.Name = "cmnuContactPerson";
        resources.ApplyResources(this.cmnuContactPerson, "cmnuContactPerson");
        // 
        // cmiAddContactPerson
        // 
        this.cmiAddContactPerson.Name = "cmiAddContactPerson";
        resources.ApplyResources(this.cmiAddContactPerson, "cmiAddContactPerson");
        this.cmiAddContactPerson.Click += new System.EventHandler(this.OnClickBtnAddContactPerson);
        // 
        // cmiRemoveContactPerson
        // 
        this.cmiRemoveContactPerson.Name = "cmiRemoveContactPerson";
        resources.ApplyResources(this.cmiRemoveContactPerson, "cmiRemoveContactPerson");
        this.cmiRemoveContactPerson.Click += new System.EventHandler(this.OnClickBtnRemoveContactPerson);
        // 
        // panelButton
        // 
        this.panelButton.Controls.Add(this.btnCancel);
        this.panelButton.Controls.Add(this.btnOK);
        resources.ApplyResources(this.panelButton, "panelButton");
        this.panelButton.Name = "panelButton";
        // 
        // btnCancel
        // 
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.btnCancel, "btnCancel");
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.OnClickCancel);
        // 
        // btnOK
        // 
        resources.ApplyResources(this.btnOK, "btnOK");
        this.btnOK.Name = "btnOK";
        this.btnOK.UseVisualStyleBackColor = true;
        this.btnOK.Click += new System.EventHandler(this.OnClickBtnOK);
        // 
        // m_errorProvider
        // 
        this.m_errorProvider.ContainerControl = this;
        // 
        // gbxTags
        // 
        this.gbxTags.Controls.Add(this.lvwTags);
        resources.ApplyResources(this.gbxTags, "gbxTags");
        this.gbxTags.Name = "gbxTags";
        this.m_helpProvider.SetShowHelp(this.gbxTags, ((bool)(resources.GetObject("gbxTags.ShowHelp"))));
        this.gbxTags.TabStop = false;
        // 
        // lvwTags
        // 
        this.lvwTags.ContextMenuStrip = this.cmnuLeftListBox;
        resources.ApplyResources(this.lvwTags, "lvwTags");
        this.lvwTags.Name = "lvwTags";
        this.m_helpProvider.SetShowHelp(this.lvwTags, ((bool)(resources.GetObject("lvwTags.ShowHelp"))));
        this.lvwTags.UseCompatibleStateImageBehavior = false;
        this.lvwTags.View = System.Windows.Forms.View.List;
        // 
        // gbxNotes
        // 
        this.gbxNotes.Controls.Add(this.txtNotes);
        resources.ApplyResources(this.gbxNotes, "gbxNotes");
        this.gbxNotes.Name = "gbxNotes";
        this.m_helpProvider.SetShowHelp(this.gbxNotes, ((bool)(resources.GetObject("gbxNotes.ShowHelp"))));
        this.gbxNotes.TabStop = false;
        // 
        // txtNotes
        // 
        resources.ApplyResources(this.txtNotes, "txtNotes");
        this.txtNotes.Name = "txtNotes";
        this.m_helpProvider.SetShowHelp(this.txtNotes, ((bool)(resources.GetObject("txtNotes.ShowHelp"))));
        this.txtNotes.TextChanged += new System.EventHandler(this.OnTxtNotesTextChanged);
        // 
        // scs
        // 
        resources.ApplyResources(this.scs, "scs");
        this.scs.Name = "scs";
        // 
        // scs.Panel1
        // 
        this.scs.Panel1.Controls.Add(this.gbxNotes);
        this.m_helpProvider.SetShowHelp(this.scs.Panel1, ((bool)(resources.GetObject("scs.Panel1.ShowHelp"))));
        // 
        // scs.Panel2
        // 
        this.scs.Panel2.Controls.Add(this.gbxTags);
        this.m_helpProvider.SetShowHelp(this.scs.Panel2, ((bool)(resources.GetObject("scs.Panel2.ShowHelp"))));
        this.m_helpProvider.SetShowHelp(this.scs, ((bool)(resources.GetObject("scs.ShowHelp"))));
        // 
        // CustomerSiteForm
        // 
        this.AcceptButton = this.btnOK;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.Controls.Add(this.scs);
        this.Controls.Add(this.gbxContactPerson);
        this.Controls.Add(this.panelButton);
        this.Controls.Add(this.panelEmail);
        this.Controls.Add(this.panelPhone);
        this.Controls.Add(this.panelPostAddress);
        this.Controls.Add(this.panelAddress);
        this.Controls.Add(this.panelName);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.m_helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
        this.m_helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
        this.Name = "CustomerSiteForm";
        this.m_helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Load += new System.EventHandler(this.OnFormLoad);
        this.panelName.ResumeLayout(false);
        this.panelName.PerformLayout();
        this.panelAddress.ResumeLayout(false);
        this.panelAddress.PerformLayout();
        this.panelPostAddress.ResumeLayout(false);
        this.panelPostAddress.PerformLayout();
        this.panelPhone.ResumeLayout(false);
        this.panelPhone.PerformLayout();
        this.panelEmail.ResumeLayout(false);
        this.panelEmail.PerformLayout();
        this.cmnuLeftListBox.ResumeLayout(false);
        this.gbxContactPerson.ResumeLayout(false);
        this.cmnuContactPerson.ResumeLayout(false);
        this.panelButton.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
        this.gbxTags.ResumeLayout(false);
        this.gbxNotes.ResumeLayout(false);
        this.gbxNotes.PerformLayout();
        this.scs.Panel1.ResumeLayout(false);
        this.scs.Panel2.ResumeLayout(false);
        this.scs.ResumeLayout(false);
        this.ResumeLayout(false);

	}
	#endregion

	/// <summary>
	/// Source of the tag selection used by OnClickBtnAddTag; it is also handed to the contact
	/// dialogs.
	/// </summary>
	private ConfigurationConfig.Api.ICustomerSitePresenter m_presenter;
	/// <summary>
	/// Passed to every load and store call on the contact and site data.
	/// </summary>
	private UdPluginApi.Framework.IUdDbConnectionFactory m_connectionProvider;
	private INameProvider m_helpNamespaceProvider;
	/// <summary>
	/// The edited site, shared by every handler and returned by GetSite.
	/// </summary>
	private ConfigurationConfig.Customers.SiteData m_siteData;
	/// <summary>
	/// Has a value only when the customer-id constructor was used.
	/// </summary>
	private int? m_customerId;

	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.FlowLayoutPanel panelName;
	private System.Windows.Forms.Label labelName;
	private System.Windows.Forms.TextBox txtName;
	private System.Windows.Forms.FlowLayoutPanel panelAddress;
	private System.Windows.Forms.Label labelAddress;
	private System.Windows.Forms.TextBox txtAddress;
	private System.Windows.Forms.Label labelZipCode;
	private System.Windows.Forms.TextBox txtZipCode;
	private System.Windows.Forms.FlowLayoutPanel panelPostAddress;
	private System.Windows.Forms.Label labelCity;
	private System.Windows.Forms.TextBox txtCity;
	private System.Windows.Forms.Label labelCountry;
	private System.Windows.Forms.TextBox txtCountry;
	private System.Windows.Forms.FlowLayoutPanel panelPhone;
	private System.Windows.Forms.Label labelPhone;
	private System.Windows.Forms.TextBox txtPhone;
	private System.Windows.Forms.Label labelFax;
	private System.Windows.Forms.TextBox txtFax;
	private System.Windows.Forms.FlowLayoutPanel panelEmail;
	private System.Windows.Forms.Label labelEmail;
	private System.Windows.Forms.TextBox txtEmail;
	private System.Windows.Forms.GroupBox gbxContactPerson;
	private System.Windows.Forms.ListView lvwContactPerson;
	private System.Windows.Forms.FlowLayoutPanel panelButton;
	private System.Windows.Forms.Button btnCancel;
	private System.Windows.Forms.Button btnOK;
	/// <summary>
	/// Context menu of lvwTags; its two items run the tag add and remove handlers.
	/// </summary>
	private System.Windows.Forms.ContextMenuStrip cmnuLeftListBox;
	private System.Windows.Forms.ToolStripMenuItem cmiAdd;
	private System.Windows.Forms.ToolStripMenuItem cmiRemove;
	/// <summary>
	/// Context menu of lvwContactPerson; its items run the contact add and remove handlers.
	/// </summary>
	private System.Windows.Forms.ContextMenuStrip cmnuContactPerson;
	private System.Windows.Forms.ToolStripMenuItem cmiAddContactPerson;
	private System.Windows.Forms.ToolStripMenuItem cmiRemoveContactPerson;
	private System.Windows.Forms.ColumnHeader colContactName;
	private System.Windows.Forms.ColumnHeader colContactAddress;
	private System.Windows.Forms.ColumnHeader colContactZipCode;
	private System.Windows.Forms.ColumnHeader colContactCity;
	private System.Windows.Forms.ColumnHeader colContactCountry;
	/// <summary>
	/// Holds the empty-name error that OnClickBtnOK checks before storing.
	/// </summary>
	private System.Windows.Forms.ErrorProvider m_errorProvider;
	private System.Windows.Forms.HelpProvider m_helpProvider;
	private System.Windows.Forms.SplitContainer scs;
	private System.Windows.Forms.GroupBox gbxTags;
	private System.Windows.Forms.TextBox txtNotes;
	private System.Windows.Forms.GroupBox gbxNotes;
	private System.Windows.Forms.ListView lvwTags;
}

#pragma warning restore 1591

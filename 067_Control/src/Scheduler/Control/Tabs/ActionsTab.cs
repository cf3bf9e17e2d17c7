/*
 * Runs one wizard page where a task's plugin type, its ordered actions and its target panels are
 * chosen, all held in the TaskData found in the control's tag. OnShowPage fills the plugin combo
 * box, the available and chosen action lists and the panel list from the running plugins, the
 * panel reader and the task's DeviceList. OnMoveForward and OnMoveBackward write the panel list
 * back as devices, along with the selected plugin type. The running plugins, failure log,
 * connection factory and context identifier come in through the setters and must be set before the
 * page is shown, because the lazily built command dictionary reads the running plugins on first
 * use. Edits to actions go to TaskData.ActionList and to the chosen list view together, and moving
 * an action swaps it in both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Scheduler.Config;
using RalroLin.Api;
using ZalvaRel.IoC;

namespace Scheduler.Control.Tabs
{
	/// <summary>
	/// Wizard tab for actions.
	/// </summary>
	public class ActionsTab : WizardUserControl
	{
		/// <summary>
		/// Largest panel count the page accepts before the wizard may move on; it is also formatted
		/// into the warning text.
		/// </summary>
		private const int MaxPanelQty = 100;

		/// <summary>
		/// Entry for the plugin type currently shown. It is set while the combo box is filled and
		/// when its selection changes, and the action and panel methods read it to pick commands
		/// and the plugin.
		/// </summary>
		private PluginEntry selectedPluginType;
		/// <summary>
		/// Shared by both action list views; its keys are the commands' ImageKey values, which the
		/// list rows refer to.
		/// </summary>
		private ImageList actionsImageList = new ImageList();

		/// <summary>
		/// Built on the first Value access from whatever running plugins are set at that moment,
		/// then kept, so later calls to SetRunningPlugins don't change it.
		/// </summary>
		private Lazy<CommandDictionary> commandDictionary;

		private IRunningPlugins runningPlugins;
		/// <summary>
		/// Passed to every PanelReader call, and checked for LogOn before OnShowPage writes to it.
		/// </summary>
		private UdPluginApi.Utilities.IUdFailureLog failureLog;
		private UdPluginApi.Framework.IUdDbConnectionFactory dbConnectionFactory;
		/// <summary>
		/// Passed to PanelReader.GetFullPanelList in LoadPanels and RefreshPanels.
		/// </summary>
		private int contextIdentifier;

		/// <summary>
		/// Gets the active running plugins in the office.
		/// </summary>
		/// <returns>
		/// The active running plugins in the office.
		/// </returns>
		internal IRunningPlugins GetRunningPlugins()
		{
			return this.runningPlugins;
		}

		/// <summary>
		/// Sets the active running plugins in the office.
		/// </summary>
		/// <param name="plugins">The active running plugins in the office.</param>
		internal void SetRunningPlugins(IRunningPlugins plugins)
		{
			// Must be set before the page is shown, since the combo box and the lazy command
			// dictionary both read it.
			this.runningPlugins = plugins;
		}

		/// <summary>
		/// Gets the failure log.
		/// </summary>
		/// <returns>
		/// The failure log.
		/// </returns>
		internal UdPluginApi.Utilities.IUdFailureLog GetFailureLog()
		{
			return this.failureLog;
		}

		/// <summary>
		/// Sets the failure log.
		/// </summary>
		/// <param name="log">The failure log.</param>
		internal void SetFailureLog(UdPluginApi.Utilities.IUdFailureLog log)
		{
			this.failureLog = log;
		}

		/// <summary>
		/// Gets the database connection factory.
		/// </summary>
		/// <returns>
		/// The database connection factory.
		/// </returns>
		internal UdPluginApi.Framework.IUdDbConnectionFactory GetDbConnectionFactory()
		{
			return this.dbConnectionFactory;
		}

		/// <summary>
		/// Sets the database connection factory.
		/// </summary>
		/// <param name="factory">The database connection factory.</param>
		internal void SetDbConnectionFactory(UdPluginApi.Framework.IUdDbConnectionFactory factory)
		{
			this.dbConnectionFactory = factory;
		}

		/// <summary>
		/// Gets the context identifier used when reading the panel list.
		/// </summary>
		/// <returns>
		/// The context identifier.
		/// </returns>
		internal int GetContextIdentifier()
		{
			return this.contextIdentifier;
		}

		/// <summary>
		/// Sets the context identifier used when reading the panel list.
		/// </summary>
		/// <param name="identifier">The context identifier.</param>
		internal void SetContextIdentifier(int identifier)
		{
			this.contextIdentifier = identifier;
		}

		/// <summary>
		/// Gets the task data cast as a <see cref="TaskData"/>.
		/// </summary>
		/// <returns>
		/// The cached task data cast as a <see cref="TaskData"/>.
		/// </returns>
		internal TaskData GetTaskData()
		{
			// Returns null when the tag holds anything else, and nearly every method here
			// dereferences the result, so the tag must hold the TaskData before the page is used.
			return this.GetTag() as TaskData;
		}

		private CommandDictionary GetCommandDictionary()
		{
			// Used only as the factory of the lazy dictionary; the running plugins must already be
			// set when it runs.
			return new CommandDictionary(this.GetRunningPlugins());
		}

		/// <summary>
		/// Panel codes already in use, fetched again from the database each time a panel is added
		/// or edited, and consulted by IsPanelCodeAdded; null until the first such fetch.
		/// </summary>
		private List<string> usedPanelList;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionsTab"/> class.
		/// </summary>
		public ActionsTab()
		{
			this.InitializeComponent();
			// Creating the Lazy doesn't build the dictionary, so the running plugins need only be
			// set before its Value is first read.
			this.commandDictionary = new Lazy<CommandDictionary>(this.GetCommandDictionary);
			// Removes any error marks from the two list labels.
			this.Clear();
			this.ToolTip.SetToolTip(this.addActionButton, LocalizedResources.GetText33());
			this.ToolTip.SetToolTip(this.removeActionButton, LocalizedResources.GetText35());
			this.ToolTip.SetToolTip(this.actionDownButton, LocalizedResources.GetText34());
			this.ToolTip.SetToolTip(this.actionUpButton, LocalizedResources.GetText37());
		}

		/// <summary>
		/// Gets the unique identifier for this tab.
		/// </summary>
		/// <value>
		/// The unique identifier for this tab.
		/// </value>
		public override int Id
		{
			get
			{
				return 3;
			}
		}

		/// <summary>
		/// Gets the name of the tab.
		/// </summary>
		/// <value>
		/// The name of the tab.
		/// </value>
		public override string TabName
		{
			get
			{
				return LocalizedResources.GetText43();
			}
		}

		/// <summary>
		/// Determines whether this instance can move forward.
		/// </summary>
		/// <returns>
		/// True if this instance can move forward; otherwise, false.
		/// </returns>
		public override bool CanMoveForward()
		{
			// Each failing check sets an error mark on its label and stops. Clear removes the
			// marks when the page is shown again.
			if (this.GetTaskData().ActionList.Count == 0)
			{
				this.ErrorProvider.SetError(this.actionListLabel, LocalizedResources.GetText36());
				return false;
			}

			if (this.panelCodeControl.GetAllPanels().Length == 0)
			{
				this.ErrorProvider.SetError(this.panelListLabel, LocalizedResources.GetText38());
				return false;
			}

			// MaxPanelQty is 100 and the test is >, so at most 100 panels pass. The count comes
			// from the panel control, not from the task's DeviceList.
			if(this.panelCodeControl.GetAllPanels().Length > MaxPanelQty)
			{
				// False keeps the wizard on this page after the warning.
				MessageBox.Show(String.Format(LocalizedResources.GetText11(), MaxPanelQty),
					LocalizedResources.GetText42(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Called when to move backward in the wizard.
		/// </summary>
		public override void OnMoveBackward()
		{
			// Going back saves the panels and plugin type the same way as going forward, so edits
			// made here survive leaving the page in either direction.
			this.OnMoveForward();
		}

		/// <summary>
		/// Called when ready to move forward in the wizard.
		/// </summary>
		public override void OnMoveForward()
		{
			// Replaces the whole device list with one Device per panel in the list control; see
			// GetAllPanelsAsDevices.
			this.GetTaskData().DeviceList = this.GetAllPanelsAsDevices();
			// Uses the combo box's current entry, or the running plugins' None value when nothing
			// is selected.
			this.GetTaskData().PluginType = (this.SelectedPluginType).PluginType;
		}

		/// <summary>
		/// Called when to show the page.
		/// </summary>
		public override void OnShowPage()
		{
			// The copy button is only shown and enabled for incoming panel connection tasks.
			this.copyPanelButton.Visible = this.copyPanelButton.Enabled = this.GetTaskData().TaskType == TaskType.IncomingPanelConnection;
			this.Clear();
			try
			{
				// Order matters: filling the combo box sets selectedPluginType, which the two
				// action loaders read. A failure in any step skips the remaining steps and is
				// logged and shown.
				this.LoadPluginTypeComboBox();
				this.LoadActionsListView();
				this.LoadActionsTaken();
				this.LoadPanels();
			}
			catch(Exception e)
			{
				if(this.GetFailureLog().LogOn)
				{
					// Written only when LogOn is true; the message box shows either way.
					this.GetFailureLog().Write(String.Format("Failed to load the actions tab: {0}", e));
				}
				MessageBox.Show(e.Message);
			}
		}

		#region Gui
		#region set-up
		private void LoadPluginTypeComboBox()
		{
			this.pluginTypeComboBox.Items.Clear();
			foreach(PluginData pluginData in this.GetRunningPlugins())
			{
				PluginEntry sPluginData = new PluginEntry(pluginData.PluginType, pluginData.PluginIdentifier, pluginData.Resolve<UdPluginApi.Plugin.IUdPluginInfo>().GetDisplayName());
				int newIndex = this.pluginTypeComboBox.Items.Add(sPluginData);
				if(pluginData.PluginType == this.GetTaskData().PluginType)
				{
					// Stored before SelectedIndex is set, so the SelectedIndexChanged handler
					// finds the same entry and doesn't clear the task's actions and panels.
					this.selectedPluginType = sPluginData;
					this.pluginTypeComboBox.SelectedIndex = newIndex;
				}
			}
			// When no running plugin matches the task's plugin type, the first entry is chosen
			// instead. With no plugins at all nothing is selected and selectedPluginType keeps its
			// old value.
			if(this.pluginTypeComboBox.SelectedIndex < 0 && this.pluginTypeComboBox.Items.Count > 0)
			{
				this.selectedPluginType = (PluginEntry)this.pluginTypeComboBox.Items[0];
				this.pluginTypeComboBox.SelectedIndex = 0;
			}
			// This is where OnShowPage first reads the lazy command dictionary.
			this.RefreshActionsImageList();
		}

		/// <summary>
		/// Determines whether the specified panel code is added.
		/// </summary>
		/// <param name="code">The code.</param>
		/// <returns>True if added.</returns>
		public bool IsPanelCodeAdded(string code)
		{
			// When exactly one panel is selected and it already has this code, the code is
			// accepted, so an edited panel may keep its own code.
			if (this.panelCodeControl.GetSelectedPanels().Length == 1 && this.panelCodeControl.GetSelectedPanels()[0].PanelCode == code)
			{
				return false;
			}

			// Shows an error and returns true for a code already in the list control, or for one
			// in usedPanelList; otherwise returns false. Example: if code X is already in the list
			// and a different panel is selected, the first message appears and the result is true.
			bool result = this.panelCodeControl.IsPanelCodeAdded(code);
			if (result)
			{
				MessageBox.Show(this, String.Format(CultureInfo.CurrentCulture, LocalizedResources.GetText05(), code),
					LocalizedResources.GetText08(), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return true;
			}

			// usedPanelList is null until an add or edit has run; the check is then skipped.
			if (this.usedPanelList != null && this.usedPanelList.Contains(code))
			{
				MessageBox.Show(this, String.Format(CultureInfo.CurrentCulture, LocalizedResources.GetText06(), code),
					LocalizedResources.GetText08(), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return true;
			}

			return result;
		}


		private void AddPanelToPanelsCodeControl(object sender, EventArgs e)
		{
			// Passes 0 as the identifier, whereas AddNewPanelToPanelsCodeControl passes the task's
			// Identifier.
			this.usedPanelList = PanelReader.GetUsedPanelList(this.GetFailureLog(), this.GetDbConnectionFactory(), 0);
			
			// This blank panel is filled in by QueryForAuthorizationParameters, which gets
			// IsPanelCodeAdded as its code check.
			PanelData panelData = new PanelData();
			panelData.PanelCode = String.Empty;
			panelData.CustomerName = String.Empty;
			panelData.PanelName = String.Empty;
			panelData.SiteName = String.Empty;
			// With nothing selected, IsPanelCodeAdded's exemption for the single selected panel
			// can't apply to the new panel.
			this.panelCodeControl.ClearSelected();

			// Nothing is added when the query returns false.
			if (!panelData.QueryForAuthorizationParameters(this.GetRunningPlugins().GetPlugin(this.selectedPluginType.GetPluginType()), new PanelCodeValidator(this.IsPanelCodeAdded)))
			{
				return;
			}

			this.panelCodeControl.AddItemToList(panelData);
			// The list is sorted again after every add or remove.
			this.panelCodeControl.Sort();
		}

		private void AddActionSelectCommand(TaskCommand command)
		{
			ListViewItem item = new ListViewItem(command.Name);
			// The Tag holds the TaskCommand, so GetSelectedActionSelectCommandIndices can read the
			// identifiers back.
			item.Tag = command;
			item.ImageKey = command.ImageKey;
			item.ToolTipText = command.Description;
			this.actionSelectListView.Items.Add(item);
		}

		private void AddActionToActionChosenListView(TaskAction action)
		{
			// An action whose command the selected plugin type doesn't offer is not shown. Every
			// entry with that identifier is dropped from the task data, and a message names the
			// action.
			if (!this.commandDictionary.Value.ContainsCommand(this.selectedPluginType.GetPluginType(), action.Identifier))
			{
				this.GetTaskData().ActionList.RemoveAll(a => a.Identifier == action.Identifier);
				MessageBox.Show(String.Format(LocalizedResources.GetText32(), action.ToString()));
				return;
			}

			ListViewItem item = new ListViewItem(action.Command.Name);
			// The Tag holds the TaskAction; removal, moves and configuration all find actions
			// through it.
			item.Tag = action;
			item.ImageKey = action.Command.ImageKey;
			item.ToolTipText = action.Command.Description;
			this.actionChosenListView.Items.Add(item);
		}

		private void AddSelectedActions(object myObject, EventArgs myEventArgs)
		{
			int[] indexesActionsSelected = this.GetSelectedActionSelectCommandIndices();
			for (int index = 0; index < indexesActionsSelected.Length; index++)
			{
				int identifier = indexesActionsSelected[index];
				// Identifiers already in the action list are skipped, so adding the same command
				// twice has no effect.
				if (this.GetTaskData().ActionList.Count(d => d.Identifier == identifier) == 0)
				{
					// The new action is bound to the plugin of the selected entry and appended at
					// the end of the list.
					TaskAction action = new TaskAction(identifier, this.GetRunningPlugins().GetPlugin(this.selectedPluginType.GetPluginType()), null);
					this.GetTaskData().ActionList.Add(action);
					this.AddActionToActionChosenListView(action);
				}
			}
		}

		private void RemoveSelectedActions(object sender, EventArgs e)
		{
			// Holds action identifiers, read from the tag of each selected row.
			int[] selectedActionIndices = this.GetSelectedActionChosenListIndices();
			for (int index = 0; index < selectedActionIndices.Length; index++)
			{
				int identifier = selectedActionIndices[index];
				// Data and view are changed only while the identifier is still in the task's list.
				if (this.GetTaskData().ActionList.Count(a => a.Identifier == identifier) > 0)
				{
					this.GetTaskData().ActionList.RemoveAll(a => a.Identifier == identifier);
					this.RemoveActionFromActionChosenListView(identifier);
				}
			}
		}

		private void RemoveSelectedPanels(object sender, EventArgs e)
		{
			// Only the selected panels are removed; they are copied to a list first.
			List<PanelData> selectedPanels = this.panelCodeControl.GetSelectedPanels().ToList();
			this.panelCodeControl.RemoveItemsFromList(selectedPanels);
			this.panelCodeControl.Sort();
		}

		private void RefreshPanels(object sender, EventArgs e)
		{
			// Asks for all panels with false, the selected entry's event panel category and the
			// context identifier; LoadPanels asks with true and -1 instead.
			PanelData[] availablePanels = PanelReader.GetFullPanelList(this.GetFailureLog(), this.GetDbConnectionFactory(), false, this.selectedPluginType.GetEventPanelCategoryId(), this.GetContextIdentifier()).ToArray();
			PanelData[] currentPanels = this.panelCodeControl.GetAllPanels().ToArray();
			List<int> usedPanelIds = new List<int>();
			// Used panel ids are fetched only for incoming panel connection tasks; otherwise an
			// empty list goes to the selection form.
			if (this.GetTaskData().TaskType == TaskType.IncomingPanelConnection)
			{
				usedPanelIds = PanelReader.GetUsedPanelIdList(this.GetFailureLog(), this.GetDbConnectionFactory());
				foreach (PanelData panel in currentPanels)
				{
					// Ids of panels already in this list are taken out of the used ids, so this
					// task's own panels aren't counted as used. List.Remove drops only the first
					// match.
					if (usedPanelIds.Contains(panel.Id))
					{
						usedPanelIds.Remove(panel.Id);
					}
				}
			}

			using (PanelSelectForm panelSelectForm = new PanelSelectForm(availablePanels, currentPanels, usedPanelIds))
			{
				// On OK the list is replaced by the form's selection; any other result leaves it
				// unchanged.
				if (panelSelectForm.ShowDialog() == DialogResult.OK)
				{
					PanelData[] selectedPanels = panelSelectForm.SelectedPanels;
					this.panelCodeControl.ClearPanels();
					this.panelCodeControl.AddItemsToList(selectedPanels);
					this.panelCodeControl.Sort();
				}
			}
		}

		private void ActionUp(object sender, EventArgs e)
		{
			// The Up and Down buttons both go through ActionListViewKeyUp, which moves the data
			// first and then the row.
			this.ActionListViewKeyUp(MoveDirection.Up);
		}

		private void ActionDown(object sender, EventArgs e)
		{
			this.ActionListViewKeyUp(MoveDirection.Down);
		}

		private void LoadPanels()
		{
			// Panels whose code matches a device in the task's DeviceList are added carrying only
			// their code and id.
			List<PanelData> availablePanels = PanelReader.GetFullPanelList(this.GetFailureLog(), this.GetDbConnectionFactory(), true, -1, this.GetContextIdentifier());
			// Codes from LoadList decide which devices get a freshly built panel entry below.
			List<string> panelList = PanelReader.LoadList(this.GetFailureLog(), this.GetDbConnectionFactory());
			List<PanelData> usedPanels = (from panel in availablePanels
							  where this.IsPanelInTask(panel)
							  select new PanelData { PanelCode = panel.PanelCode, Id = panel.Id }).ToList();
			this.panelCodeControl.ClearPanels();
			this.panelCodeControl.AddItemsToList(usedPanels.ToArray());
			List<PanelData> newPanels = new List<PanelData>();
			string panelCode;
			// A device whose panel code isn't in panelList becomes a new entry. Its configuration
			// parameters are rebuilt from the stored connection string, which
			// GetAllPanelsAsDevices later writes back as ConnectionString.
			foreach (Device device in this.GetTaskData().DeviceList)
			{
				panelCode = device.PanelId;
				if (!panelList.Contains(panelCode))
				{
					PanelData panelData = new PanelData();
					panelData.PanelCode = panelCode;
					panelData.CustomerName = String.Empty;
					panelData.PanelName = String.Empty;
					panelData.SiteName = String.Empty;
					// Uses the task's stored PluginType, not the combo box selection.
					UdPluginApi.Data.IUdConfigurationParameters parameters = this.GetRunningPlugins().GetPlugin(this.GetTaskData().PluginType).Resolve<UdPluginApi.Plugin.IUdActivator>().Configure(device.ConnectionParameters);
					panelData.ConfigurationParameters = parameters;
					newPanels.Add(panelData);
				}
			}
			this.panelCodeControl.AddItemsToList(newPanels.ToArray());
			this.panelCodeControl.Sort();
		}

		private bool IsPanelInTask(PanelData panel)
		{
			// SingleOrDefault throws when two devices share this panel code; OnShowPage catches
			// that and shows the message.
			return this.GetTaskData().DeviceList.SingleOrDefault(d => d.PanelId == panel.PanelCode) != null;
		}

		private void LoadActionsListView()
		{
			this.actionSelectListView.Items.Clear();
			this.actionSelectListView.SmallImageList = this.actionsImageList;
			// Lists only the commands of the selected plugin type, so the combo box must be filled
			// first.
			foreach (TaskCommand command in this.commandDictionary.Value.GetCommands(this.selectedPluginType.GetPluginType()))
			{
				this.AddActionSelectCommand(command);
			}
		}

		private void LoadActionsTaken()
		{
			this.actionChosenListView.Items.Clear();
			// Iterates a copy because AddActionToActionChosenListView can remove entries from
			// ActionList, and enumerating the list itself while it changes would throw.
			foreach (TaskAction action in this.GetTaskData().ActionList.ToList())
			{
				this.AddActionToActionChosenListView(action);
			}
		}
		#endregion set-up
		#region handlers
		private void ActionSelectListViewKeyUp(object sender, KeyEventArgs e)
		{
			// Right arrow adds, matching the Left arrow that removes in the chosen list.
			if (e.KeyCode == Keys.Right)
			{
				this.AddSelectedActions(sender, EventArgs.Empty);
			}
		}

		private void ActionChosenListViewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Left)
			{
				this.RemoveSelectedActions(sender, EventArgs.Empty);
			}
		}

		private void ActionListViewKeyUp(MoveDirection sender)
		{
			// The data moves before the view. Both do nothing at the list's ends, which keeps them
			// in step.
			this.MoveActionListItem(sender);
			this.ActionListViewMove(sender);
		}

		private void MoveActionListItem(MoveDirection sender)
		{
			// The data is only moved when exactly one action is selected.
			int[] selectedActionIndices = this.GetSelectedActionChosenListIndices();
			if (selectedActionIndices.Length == 1)
			{
				// The position is found by identifier; it is -1 when not found, which the range
				// check below rejects. Example: with list [A, B, C] and B selected, Down gives
				// itemIndex 1, newIndex 2 and then [A, C, B].
				int itemIndex = this.GetTaskData().ActionList.FindIndex(a => a.Identifier == selectedActionIndices[0]);
				int newIndex = 0;
				if(sender == MoveDirection.Down)
				{
					newIndex = itemIndex + 1;
				}
				else
				{
					newIndex = itemIndex - 1;
				}
				// Both positions must be inside the list, so moving the first item up or the last
				// item down does nothing.
				if (newIndex >= 0 && newIndex < this.GetTaskData().ActionList.Count && itemIndex >= 0 && itemIndex < this.GetTaskData().ActionList.Count)
				{
					TaskAction action = this.GetTaskData().ActionList[newIndex];
					this.GetTaskData().ActionList[newIndex] = this.GetTaskData().ActionList[itemIndex];
					this.GetTaskData().ActionList[itemIndex] = action;
				}
			}
		}

		private void ActionListViewMove(MoveDirection sender)
		{
			if (this.actionChosenListView.SelectedItems.Count == 0)
			{
				return;
			}
			// Only the first selected row is moved.
			int selectedItem = this.actionChosenListView.SelectedItems[0].Index;

			if(sender == MoveDirection.Up)
			{
				if (selectedItem == 0)
				{
					return;
				}
				// Swaps text, tag and image key with the row above rather than moving ListViewItem
				// objects, then moves the selection along. Example: with rows [A, B, C] and B
				// selected, Up gives [B, A, C] with B still selected.
				for (int j = 0; j < this.actionChosenListView.Items[selectedItem].SubItems.Count; j++)
				{
					string tmp = this.actionChosenListView.Items[selectedItem - 1].SubItems[j].Text;
					this.actionChosenListView.Items[selectedItem - 1].SubItems[j].Text = this.actionChosenListView.Items[selectedItem].SubItems[j].Text;
					this.actionChosenListView.Items[selectedItem].SubItems[j].Text = tmp;
				}
				object holder = this.actionChosenListView.Items[selectedItem - 1].Tag;
				string image = this.actionChosenListView.Items[selectedItem - 1].ImageKey;
				this.actionChosenListView.Items[selectedItem - 1].Tag = this.actionChosenListView.Items[selectedItem].Tag;
				this.actionChosenListView.Items[selectedItem - 1].ImageKey = this.actionChosenListView.Items[selectedItem].ImageKey;
				this.actionChosenListView.Items[selectedItem].Tag = holder;
				this.actionChosenListView.Items[selectedItem].ImageKey = image;
				this.actionChosenListView.Items[selectedItem - 1].Selected = true;
				this.actionChosenListView.Items[selectedItem].Selected = false;
				this.actionChosenListView.Refresh();
				// Focus goes back to the list after the button click.
				this.actionChosenListView.Focus();
			}
			else
			{
				if (selectedItem == this.actionChosenListView.Items.Count - 1)
				{
					return;
				}
				// Same swap as above, with the row below.
				for (int j = 0; j < this.actionChosenListView.Items[selectedItem].SubItems.Count; j++)
				{
					string tmp = this.actionChosenListView.Items[selectedItem + 1].SubItems[j].Text;
					this.actionChosenListView.Items[selectedItem + 1].SubItems[j].Text = this.actionChosenListView.Items[selectedItem].SubItems[j].Text;
					this.actionChosenListView.Items[selectedItem].SubItems[j].Text = tmp;
				}
				object holder = this.actionChosenListView.Items[selectedItem + 1].Tag;
				string image = this.actionChosenListView.Items[selectedItem + 1].ImageKey;
				this.actionChosenListView.Items[selectedItem + 1].Tag = this.actionChosenListView.Items[selectedItem].Tag;
				this.actionChosenListView.Items[selectedItem + 1].ImageKey = this.actionChosenListView.Items[selectedItem].ImageKey;
				this.actionChosenListView.Items[selectedItem].Tag = holder;
				this.actionChosenListView.Items[selectedItem].ImageKey = image;

				this.actionChosenListView.Items[selectedItem].Selected = false;
				this.actionChosenListView.Items[selectedItem + 1].Selected = true;
				this.actionChosenListView.Refresh();
				this.actionChosenListView.Focus();
			}
		}

		private void RemoveActionFromActionChosenListView(int chosenCommand)
		{
			// Nothing happens when no row carries this identifier.
			ListViewItem item = this.GetActionInListView(chosenCommand);
			if (item != null)
			{
				this.actionChosenListView.Items.Remove(item);
			}
		}
		#endregion

		#region helper function
		private void Clear()
		{
			// An empty string removes the error mark.
			this.ErrorProvider.SetError(this.actionListLabel, String.Empty);
			this.ErrorProvider.SetError(this.panelListLabel, String.Empty);
		}

		/// <summary>
		/// Resolves the combo box entry to its running plugin on every read. With nothing selected
		/// it gives the running plugins' None value.
		/// </summary>
		private PluginData SelectedPluginType
		{
			get
			{
				if(this.pluginTypeComboBox.SelectedItem == null)
				{
					return this.GetRunningPlugins().None;
				}
				return this.GetRunningPlugins().GetPlugin(((PluginEntry)this.pluginTypeComboBox.SelectedItem).GetPluginType());
			}
		}

		private List<Device> GetAllPanelsAsDevices()
		{
			// Builds one Device per panel, in the list control's order. A panel without
			// configuration parameters gets an empty connection string.
			List<Device> result = new List<Device>();
			PanelData[] panels = this.panelCodeControl.GetAllPanels();
			for (int i = 0; i < panels.Length; ++i)
			{
				PanelData panel = panels[i];
				Device device = new Device(this.SelectedPluginType);
				device.Id = panel.Id;
				device.PanelId = panel.PanelCode;
				device.ConnectionParameters = (panel.ConfigurationParameters == null) ? string.Empty : panel.ConfigurationParameters.ConnectionString;
				result.Add(device);
			}
			return result;
		}
		#endregion helper function
		#region get gui items
		/// <summary>
		/// Returns the first row whose tagged action has this identifier, or null.
		/// </summary>
		private ListViewItem GetActionInListView(int chosenCommand)
		{
			ListViewItem listItem = null;
			foreach(ListViewItem item in this.actionChosenListView.Items)
			{
				if(((TaskAction)item.Tag).Identifier == chosenCommand)
				{
					listItem = item;
					break;
				}
			}
			return listItem;
		}

		private int[] GetSelectedActionChosenListIndices()
		{
			List<int> actionIndex = new List<int>();
			foreach(ListViewItem item in this.actionChosenListView.SelectedItems)
			{
				actionIndex.Add(((TaskAction)item.Tag).Identifier);
			}
			return actionIndex.ToArray();
		}

		private int[] GetSelectedActionSelectCommandIndices()
		{
			List<int> list = new List<int>();
			for(int i = 0; i < this.actionSelectListView.SelectedItems.Count; ++i)
			{
				ListViewItem item = this.actionSelectListView.SelectedItems[i];
				list.Add(((TaskCommand)item.Tag).Identifier);
			}
			return list.ToArray();
		}

		private void RefreshActionsImageList()
		{
			this.actionsImageList.Images.Clear();
			// Images come from the commands returned for a null plugin type and are keyed by
			// ImageKey, the key each list row sets.
			foreach (TaskCommand action in this.commandDictionary.Value.GetCommands(null))
			{
				this.actionsImageList.Images.Add(action.ImageKey, action.Icon);
			}
			this.actionSelectListView.SmallImageList = this.actionsImageList;
			this.actionChosenListView.SmallImageList = this.actionsImageList;
		}

		#endregion get gui items
		#region events

		private void PluginTypeSelectionChange(object sender, EventArgs e)
		{
			// Runs on combo box changes and also on panel list selection changes, but acts only
			// when the combo entry differs from the stored one. A real change clears the panels
			// and the task's actions, so nothing chosen under the old plugin type carries over.
			if (this.selectedPluginType != (PluginEntry)this.pluginTypeComboBox.SelectedItem)
			{
				this.selectedPluginType = (PluginEntry)this.pluginTypeComboBox.SelectedItem;
				this.panelCodeControl.ClearPanels();
				this.panelCodeControl.Sort();
				this.GetTaskData().ActionList.Clear();
				this.LoadActionsListView();
				this.actionChosenListView.Items.Clear();
			}
		}

		private void ActionChosenListViewSelectedIndexChanged(object sender, EventArgs e)
		{
			bool showConfigure = false;
			// The configure button and its label are enabled only when a single action is selected
			// and its command has a Configure value.
			if (this.actionChosenListView.SelectedItems.Count == 1 && (this.actionChosenListView.SelectedItems[0].Tag as TaskAction).Command.Configure != null)
			{
				showConfigure = true;
			}
			this.toolStripLabel1.Enabled = this.configureActionButton.Enabled = showConfigure;
		}

		private void MenuActionConfigureToolStripMenuItemClick(object sender, EventArgs e)
		{
			int[] selectedActionIndices = this.GetSelectedActionChosenListIndices();
			// Runs configuration only when exactly one action is selected.
			if (selectedActionIndices.Length == 1)
			{
				TaskAction action = this.actionChosenListView.SelectedItems[0].Tag as TaskAction;
				action.RunConfiguration();
			}
		}

		private void AddNewPanelToPanelsCodeControl(object sender, EventArgs e)
		{
			// Passes the task's Identifier, then removes the edited panel's own code, so keeping
			// that code isn't reported as in use.
			this.usedPanelList = PanelReader.GetUsedPanelList(this.GetFailureLog(), this.GetDbConnectionFactory(), this.GetTaskData().Identifier);
			PanelData[] newPanels = this.panelCodeControl.GetSelectedPanels();
			// Only a single selected panel can be edited.
			if (newPanels.Length != 1)
			{
				return;
			}
			PanelData panelData = newPanels[0];
			this.usedPanelList.Remove(panelData.PanelCode);
			if (panelData.QueryForAuthorizationParameters(this.GetRunningPlugins().GetPlugin(this.selectedPluginType.GetPluginType()), new PanelCodeValidator(this.IsPanelCodeAdded)))
			{
				newPanels[0] = panelData;
			}
		}

		private void PanelContextStripOpening(object sender, CancelEventArgs e)
		{
			// The menu opens only when exactly one panel is selected. Its add-new item is enabled
			// only when that panel's Id is 0.
			PanelData[] panels = this.panelCodeControl.GetSelectedPanels();
			if (panels.Length != 1)
			{
				e.Cancel = true;
			}
			else
			{
				this.addNewPanelContextMenuItem.Enabled = (panels[0].Id == 0);
			}
		}


		#endregion
		#endregion Gui


		/// <summary>
		/// Control dispose.
		/// </summary>
		/// <param name="disposing">Whether disposing is true or false.</param>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container, which owns the tooltip, context menu and error
			// provider.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout and event wiring. Double-click and Right arrow in the available list add
		/// actions, while double-click and Left arrow in the chosen list remove them. The panel
		/// list's selection change is also routed to PluginTypeSelectionChange, and
		/// clearAllContextMenuItem calls RemoveSelectedPanels.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionsTab));
			this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.panelListLabel = new System.Windows.Forms.Label();
			this.actionListLabel = new System.Windows.Forms.Label();
			this.lblPluginMethods = new System.Windows.Forms.Label();
			this.moveActionButtonsPanel = new System.Windows.Forms.Panel();
			this.actionDownButton = new System.Windows.Forms.Button();
			this.actionUpButton = new System.Windows.Forms.Button();
			this.removeActionButton = new System.Windows.Forms.Button();
			this.addActionButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.copyPanelButton = new System.Windows.Forms.Button();
			this.pluginTypeComboBox = new System.Windows.Forms.ComboBox();
			this.RefreshPanelsButton = new System.Windows.Forms.Button();
			this.panelCodeControl = new PanelListBox();
			this.panelContextStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addNewPanelContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparatorPanelStrip = new System.Windows.Forms.ToolStripSeparator();
			this.clearAllContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.actionSelectListView = new System.Windows.Forms.ListView();
			this.actionTypeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.panel3 = new System.Windows.Forms.Panel();
			this.actionChosenListView = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.AddedActionsToolbar = new System.Windows.Forms.ToolStrip();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.configureActionButton = new System.Windows.Forms.ToolStripButton();
			this.ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.TableLayoutPanel.SuspendLayout();
			this.moveActionButtonsPanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panelContextStrip.SuspendLayout();
			this.panel3.SuspendLayout();
			this.AddedActionsToolbar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// TableLayoutPanel
			// 
			resources.ApplyResources(this.TableLayoutPanel, "TableLayoutPanel");
			this.TableLayoutPanel.Controls.Add(this.panelListLabel, 0, 0);
			this.TableLayoutPanel.Controls.Add(this.actionListLabel, 3, 0);
			this.TableLayoutPanel.Controls.Add(this.lblPluginMethods, 1, 0);
			this.TableLayoutPanel.Controls.Add(this.moveActionButtonsPanel, 2, 1);
			this.TableLayoutPanel.Controls.Add(this.panel1, 0, 1);
			this.TableLayoutPanel.Controls.Add(this.actionSelectListView, 1, 1);
			this.TableLayoutPanel.Controls.Add(this.panel3, 3, 1);
			this.TableLayoutPanel.Name = "TableLayoutPanel";
			// 
			// panelListLabel
			// 
			resources.ApplyResources(this.panelListLabel, "panelListLabel");
			this.panelListLabel.Name = "panelListLabel";
			// 
			// actionListLabel
			// 
			resources.ApplyResources(this.actionListLabel, "actionListLabel");
			this.actionListLabel.Name = "actionListLabel";
			// 
			// lblPluginMethods
			// 
			resources.ApplyResources(this.lblPluginMethods, "lblPluginMethods");
			this.lblPluginMethods.Name = "lblPluginMethods";
			// 
			// moveActionButtonsPanel
			// 
			this.moveActionButtonsPanel.Controls.Add(this.actionDownButton);
			this.moveActionButtonsPanel.Controls.Add(this.actionUpButton);
			this.moveActionButtonsPanel.Controls.Add(this.removeActionButton);
			this.moveActionButtonsPanel.Controls.Add(this.addActionButton);
			resources.ApplyResources(this.moveActionButtonsPanel, "moveActionButtonsPanel");
			this.moveActionButtonsPanel.Name = "moveActionButtonsPanel";
			// 
			// actionDownButton
			// 
			resources.ApplyResources(this.actionDownButton, "actionDownButton");
			this.actionDownButton.Name = "actionDownButton";
			this.actionDownButton.UseVisualStyleBackColor = true;
			this.actionDownButton.Click += new System.EventHandler(this.ActionDown);
			// 
			// actionUpButton
			// 
			resources.ApplyResources(this.actionUpButton, "actionUpButton");
			this.actionUpButton.Name = "actionUpButton";
			this.actionUpButton.UseVisualStyleBackColor = true;
			this.actionUpButton.Click += new System.EventHandler(this.ActionUp);
			// 
			// removeActionButton
			// 
			resources.ApplyResources(this.removeActionButton, "removeActionButton");
			this.removeActionButton.Name = "removeActionButton";
			this.removeActionButton.UseVisualStyleBackColor = true;
			this.removeActionButton.Click += new System.EventHandler(this.RemoveSelectedActions);
			// 
			// addActionButton
			// 
			resources.ApplyResources(this.addActionButton, "addActionButton");
			this.addActionButton.Name = "addActionButton";
			this.addActionButton.UseVisualStyleBackColor = true;
			this.addActionButton.Click += new System.EventHandler(this.AddSelectedActions);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.copyPanelButton);
			this.panel1.Controls.Add(this.pluginTypeComboBox);
			this.panel1.Controls.Add(this.RefreshPanelsButton);
			this.panel1.Controls.Add(this.panelCodeControl);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// copyPanelButton
			// 
			resources.ApplyResources(this.copyPanelButton, "copyPanelButton");
			this.copyPanelButton.Name = "copyPanelButton";
			this.copyPanelButton.UseVisualStyleBackColor = true;
			this.copyPanelButton.Click += new System.EventHandler(this.AddPanelToPanelsCodeControl);
			// 
			// pluginTypeComboBox
			// 
			resources.ApplyResources(this.pluginTypeComboBox, "pluginTypeComboBox");
			this.pluginTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.pluginTypeComboBox.FormattingEnabled = true;
			this.pluginTypeComboBox.Name = "pluginTypeComboBox";
			this.pluginTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.PluginTypeSelectionChange);
			// 
			// RefreshPanelsButton
			// 
			resources.ApplyResources(this.RefreshPanelsButton, "RefreshPanelsButton");
			this.RefreshPanelsButton.Name = "RefreshPanelsButton";
			this.RefreshPanelsButton.UseVisualStyleBackColor = true;
			this.RefreshPanelsButton.Click += new System.EventHandler(this.RefreshPanels);
			// 
			// panelCodeControl
			// 
			resources.ApplyResources(this.panelCodeControl, "panelCodeControl");
			this.panelCodeControl.ContextMenuStrip = this.panelContextStrip;
			this.panelCodeControl.SetMaximumNumberOfPanels(null);
			this.panelCodeControl.SetMultiselect(false);
			this.panelCodeControl.Name = "panelCodeControl";
			this.panelCodeControl.AddSelectionChangedHandler(new System.EventHandler(this.PluginTypeSelectionChange));
			// 
			// panelContextStrip
			// 
			this.panelContextStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addNewPanelContextMenuItem,
            this.toolStripSeparatorPanelStrip,
            this.clearAllContextMenuItem});
			this.panelContextStrip.Name = "panelContextStrip";
			resources.ApplyResources(this.panelContextStrip, "panelContextStrip");
			this.panelContextStrip.Opening += new System.ComponentModel.CancelEventHandler(this.PanelContextStripOpening);
			// 
			// addNewPanelContextMenuItem
			// 
			this.addNewPanelContextMenuItem.Name = "addNewPanelContextMenuItem";
			resources.ApplyResources(this.addNewPanelContextMenuItem, "addNewPanelContextMenuItem");
			this.addNewPanelContextMenuItem.Click += new System.EventHandler(this.AddNewPanelToPanelsCodeControl);
			// 
			// toolStripSeparatorPanelStrip
			// 
			this.toolStripSeparatorPanelStrip.Name = "toolStripSeparatorPanelStrip";
			resources.ApplyResources(this.toolStripSeparatorPanelStrip, "toolStripSeparatorPanelStrip");
			// 
			// clearAllContextMenuItem
			// 
			this.clearAllContextMenuItem.Name = "clearAllContextMenuItem";
			resources.ApplyResources(this.clearAllContextMenuItem, "clearAllContextMenuItem");
			this.clearAllContextMenuItem.Click += new System.EventHandler(this.RemoveSelectedPanels);
			// 
			// actionSelectListView
			// 
			this.actionSelectListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.actionTypeColumnHeader});
			resources.ApplyResources(this.actionSelectListView, "actionSelectListView");
			this.actionSelectListView.GridLines = true;
			this.actionSelectListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.actionSelectListView.HideSelection = false;
			this.actionSelectListView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionSelectListView.Items"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionSelectListView.Items1"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionSelectListView.Items2"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionSelectListView.Items3"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionSelectListView.Items4"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionSelectListView.Items5"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionSelectListView.Items6"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionSelectListView.Items7"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionSelectListView.Items8"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionSelectListView.Items9")))});
			this.actionSelectListView.Name = "actionSelectListView";
			this.actionSelectListView.UseCompatibleStateImageBehavior = false;
			this.actionSelectListView.View = System.Windows.Forms.View.Details;
			this.actionSelectListView.DoubleClick += new System.EventHandler(this.AddSelectedActions);
			this.actionSelectListView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ActionSelectListViewKeyUp);
			// 
			// actionTypeColumnHeader
			// 
			resources.ApplyResources(this.actionTypeColumnHeader, "actionTypeColumnHeader");
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.actionChosenListView);
			this.panel3.Controls.Add(this.AddedActionsToolbar);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// actionChosenListView
			// 
			this.actionChosenListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
			resources.ApplyResources(this.actionChosenListView, "actionChosenListView");
			this.actionChosenListView.GridLines = true;
			this.actionChosenListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.actionChosenListView.HideSelection = false;
			this.actionChosenListView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionChosenListView.Items"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionChosenListView.Items1"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionChosenListView.Items2"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("actionChosenListView.Items3")))});
			this.actionChosenListView.Name = "actionChosenListView";
			this.actionChosenListView.UseCompatibleStateImageBehavior = false;
			this.actionChosenListView.View = System.Windows.Forms.View.Details;
			this.actionChosenListView.SelectedIndexChanged += new System.EventHandler(this.ActionChosenListViewSelectedIndexChanged);
			this.actionChosenListView.DoubleClick += new System.EventHandler(this.RemoveSelectedActions);
			this.actionChosenListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ActionChosenListViewKeyDown);
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// AddedActionsToolbar
			// 
			this.AddedActionsToolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.configureActionButton});
			resources.ApplyResources(this.AddedActionsToolbar, "AddedActionsToolbar");
			this.AddedActionsToolbar.Name = "AddedActionsToolbar";
			// 
			// toolStripLabel1
			// 
			resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
			this.toolStripLabel1.Name = "toolStripLabel1";
			// 
			// configureActionButton
			// 
			this.configureActionButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.configureActionButton, "configureActionButton");
			this.configureActionButton.Image = LocalizedResources.GetImage13();
			this.configureActionButton.Name = "configureActionButton";
			this.configureActionButton.Click += new System.EventHandler(this.MenuActionConfigureToolStripMenuItemClick);
			// 
			// ErrorProvider
			// 
			this.ErrorProvider.ContainerControl = this;
			// 
			// ActionsTab
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.TableLayoutPanel);
			this.Name = "ActionsTab";
			this.TableLayoutPanel.ResumeLayout(false);
			this.TableLayoutPanel.PerformLayout();
			this.moveActionButtonsPanel.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panelContextStrip.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.AddedActionsToolbar.ResumeLayout(false);
			this.AddedActionsToolbar.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Direction for moving the selected action. MoveActionListItem treats anything other than
		/// Down as up, and ActionListViewMove treats anything other than Up as down.
		/// </summary>
		private enum MoveDirection
		{
			Up = 1,
			Down = 2
		};

		/// <summary>
		/// Container for designer components, disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel TableLayoutPanel;
		private System.Windows.Forms.Label actionListLabel;
		private System.Windows.Forms.Label lblPluginMethods;
		private System.Windows.Forms.Panel moveActionButtonsPanel;
		private System.Windows.Forms.Button actionDownButton;
		private System.Windows.Forms.Button actionUpButton;
		private System.Windows.Forms.Button removeActionButton;
		private System.Windows.Forms.Button addActionButton;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ErrorProvider ErrorProvider;
		private System.Windows.Forms.ToolTip ToolTip;
		private System.Windows.Forms.Label panelListLabel;
		/// <summary>
		/// Holds the panels being edited; its contents become the task's DeviceList when the page
		/// is left.
		/// </summary>
		private PanelListBox panelCodeControl;
		private System.Windows.Forms.Button RefreshPanelsButton;
		private System.Windows.Forms.ContextMenuStrip panelContextStrip;
		private System.Windows.Forms.ToolStripMenuItem clearAllContextMenuItem;
		private System.Windows.Forms.ComboBox pluginTypeComboBox;
		private System.Windows.Forms.ListView actionSelectListView;
		private System.Windows.Forms.ColumnHeader actionTypeColumnHeader;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.ListView actionChosenListView;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ToolStrip AddedActionsToolbar;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripButton configureActionButton;
		private System.Windows.Forms.ToolStripMenuItem addNewPanelContextMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparatorPanelStrip;
		/// <summary>
		/// Shown only for incoming panel connection tasks; it adds a panel through
		/// AddPanelToPanelsCodeControl.
		/// </summary>
		private System.Windows.Forms.Button copyPanelButton;
	}
}

/*
 * Edits the four port columns of one record. CMD_IN_PORT and LOGIC_ON_IN are picked from
 * enum-bound lists, and each choice drives a companion editable combo (LOGIC_ACTIVE_OUT and
 * LOGIC_INACTIVE_OUT) whose options come from the database. SetUpDefaults must run before the
 * index handlers do real work, because m_DataLoaded gates them. LoadValues maps stored numbers
 * back to selections, and OnSave validates, then updates through BuildWhereClause when the name
 * box is read-only or inserts through CompileToBatchPopupData otherwise. Type index 2 means the
 * companion is unused: it is disabled, skipped by validation and left out of the summary text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using Classic.Config;
using ZalvaRel.Configuration;
using Classic.ConfigurationControl.DGP;
using System.Drawing.Design;


sealed internal class DeviceSettingsDialog: EditDialogBase
{
	private Type m_CommandInPortType;
	/// <summary>
	/// These lists hold the options behind the two companion combos; the index handlers refill them
	/// in place and then rebind.
	/// </summary>
	private ArrayList m_LogicInPortList;
	private ArrayList m_LogicOutPortList;
	/// <summary>
	/// Stays false until SetUpDefaults finishes. While it is false, the index handlers reset their
	/// combo to index 2 instead of loading options.
	/// </summary>
	private bool m_DataLoaded;
	private System.ComponentModel.IContainer components;
	private Label m_lblCommandInPort;
	private ComboBox m_cbxCommandInPort;
	private Label m_lblLogicIn;
	private ComboBox m_cbxLogicOnIn;
	private Label m_lblLogicOut;
	private Label m_lblLogicInAbsoluteAddr;
	private ComboBox m_cbxLogicActiveOut;
	private ComboBox m_cbxLogicInactiveOut;

	public DeviceSettingsDialog()
		:base()
	{
		InitializeComponent();
	}

	/// <summary>
	/// prop holds the record's key columns. It is copied into the inserted row and supplies
	/// LOGIC_GROUP_ID when options are loaded.
	/// </summary>
	public DeviceSettingsDialog(Dictionary<string, int> prop, string tableName,
		IDbCommand SQLCmd, TypeMaker typeMaker): base(SQLCmd, typeMaker)
	{
		InitializeComponent();

		m_PopKey = prop;
		m_TableName = tableName;
	}
	/// <summary>
	/// The values line up with the type combo's indices 0 to 2, which is why the handlers can cast
	/// SelectedIndex to this enum.
	/// </summary>
	internal enum populteType
	{
		LogicInPort,
		CmdInPort,
		LogicOutPort,
	}

	#region Override Functions

	/// <summary>
	/// Binding DataSource while m_DataLoaded is still false fires the index handlers, which move
	/// both type combos to index 2 and disable the companions, so a new dialog starts with no
	/// companion port. Each type title is added before its companion, which LoadValues relies on.
	/// </summary>
	public override void SetUpDefaults()
	{
		base.SetUpDefaults ();

		m_Titles.Add("CMD_IN_PORT");
		m_Titles.Add("LOGIC_ACTIVE_OUT");
		m_Titles.Add("LOGIC_ON_IN");
		m_Titles.Add("LOGIC_INACTIVE_OUT");

		m_TableCategory = 15;
		m_TableGroup = 15;
		m_CommandInPortType = m_TypeMaker.GetDefType("CommandInPort");
		this.m_cbxCommandInPort.DataSource = Enum.GetValues(m_CommandInPortType);
		this.m_cbxLogicOnIn.DataSource = Enum.GetValues(m_CommandInPortType);
		m_LogicInPortList = new ArrayList();
		m_LogicOutPortList = new ArrayList();
		m_DataLoaded = true;
	}

	/// <summary>
	/// For CmdInPort the list holds the numbers 1 to 255. For LogicInPort, the first row of the box
	/// query supplies the TCPINBOXTABLE_ID whose labels are listed. Any other type lists the rows
	/// of the box query itself. Rows become options shaped "id : name", so the first column must
	/// hold an int, and m_PopKey must contain LOGIC_GROUP_ID.
	/// </summary>
	private void m_CbxDoneDeviceBoxIndex(populteType popType, ref ArrayList list)
	{
		list.Clear();
		int index;

		// The first query always runs because the LogicInPort branch reads its first row; an empty
		// result leaves the list empty.
		string cmdText = string.Format("SELECT 0, NAME FROM TCPInBoxTable WHERE EXTERNALTCPBOX_ID={0} UNION SELECT INBOXTYPE_ID, NAME FROM INBOXTYPE WHERE EXTERNALTCPBOX_ID={0}", m_PopKey["LOGIC_GROUP_ID"]);
		List<object[]> rows = DBMgr.GetArray(m_SQLCmd, cmdText);
		
		if (popType == populteType.CmdInPort)
		{
			for(index = 1; index <= 255; index++)
			{
				DeviceOption item = new DeviceOption(index, index.ToString());
				list.Add(item);
			}
		}
		else
		{
			if (popType == populteType.LogicInPort)
			{
				if (rows.Count == 0) return;
				cmdText = string.Format("SELECT * FROM LOGICINLABELTABLE WHERE TCPINBOXTABLE_ID ={0}", rows[0][0]);
			}
			rows = DBMgr.GetArray(m_SQLCmd, cmdText);
			foreach (object[] row in rows)
			{
				DeviceOption item = new DeviceOption((int)row[0], row[0].ToString() + " : " + row[1].ToString());
				list.Add(item);
			}
		}
	}
	
	/// <summary>
	/// Drives the inactive-out combo from LOGIC_ON_IN. Index 0 or 1 reloads its options, and a
	/// higher index clears and disables it so that save and validation treat it as unused.
	/// </summary>
	private void m_OnIndexChanged(object sender, EventArgs e)
	{
		if (!m_DataLoaded){
			((ComboBox)sender).SelectedIndex = 2;
			m_cbxLogicInactiveOut.SelectedIndex = -1;
			m_cbxLogicInactiveOut.Enabled = false;
			return;
		}

		int hapy = ((ComboBox)sender).SelectedIndex;
		if (hapy < 2)
		{
			m_cbxLogicInactiveOut.Enabled = true;
			m_CbxDoneDeviceBoxIndex((populteType)hapy, ref m_LogicOutPortList);
			// DataSource is cleared first because the same ArrayList instance is reassigned after
			// being refilled, and reassigning the same reference alone would not rebind.
			m_cbxLogicInactiveOut.DataSource = null;
			m_cbxLogicInactiveOut.DataSource = m_LogicOutPortList;
			m_cbxLogicInactiveOut.SelectedIndex = -1;
		}
		else
		{
			m_cbxLogicInactiveOut.Text = string.Empty;
			m_cbxLogicInactiveOut.SelectedIndex = -1;
			m_cbxLogicInactiveOut.Enabled = false;
		}
	}

	/// <summary>
	/// Follows the same pattern as m_OnIndexChanged, pairing CMD_IN_PORT with the active-out combo
	/// and m_LogicInPortList.
	/// </summary>
	private void m_OnIndexInpChanged(object sender, EventArgs e)
	{
		if (!m_DataLoaded){
			((ComboBox)sender).SelectedIndex = 2;
			m_cbxLogicActiveOut.SelectedIndex = -1;
			m_cbxLogicActiveOut.Enabled = false;
			return;
		}

		int hapy = ((ComboBox)sender).SelectedIndex;
		if (hapy < 2)
		{
			m_cbxLogicActiveOut.Enabled = true;
			m_CbxDoneDeviceBoxIndex((populteType)hapy, ref m_LogicInPortList);
			m_cbxLogicActiveOut.DataSource = null;
			m_cbxLogicActiveOut.DataSource = m_LogicInPortList;
			m_cbxLogicActiveOut.SelectedIndex = -1;
		}
		else
		{
			m_cbxLogicActiveOut.Text = string.Empty;
			m_cbxLogicActiveOut.SelectedIndex = -1;
			m_cbxLogicActiveOut.Enabled = false;
		}
	}

	/// <summary>
	/// Builds the single row to insert: every m_PopKey entry, then one entry per title. The type
	/// combos store their SelectedIndex rather than an enum value. A disabled companion stores
	/// null, and an enabled one stores the selected option's DeviceIndex or, with nothing selected,
	/// its typed number. A title equal to a key already in m_PopKey makes Add throw.
	/// </summary>
	protected override List<IDictionary<string, object>> CompileToBatchPopupData()
	{
		List<IDictionary<string, object>> batch = new List<IDictionary<string, object>>();
		Dictionary<string, object> data = new Dictionary<string, object>();
		foreach (KeyValuePair<string, int> key in m_PopKey)
		{
			data.Add(key.Key, key.Value);
		}

		foreach (string propertyName in m_Titles)
		{
			if (propertyName.Equals("DEVICE_TYPE", StringComparison.InvariantCultureIgnoreCase))
			{
				int deviceType = (int)Enum.Parse(m_DeviceType, m_TypeBox.Text);
				data.Add(propertyName, deviceType);
			}
			else if (propertyName.Equals("ADDRESS", StringComparison.InvariantCultureIgnoreCase))
			{
				// ADDRESS is read as hex, so "1F" is stored as 31.
				int address = int.Parse(m_AddressBox.Text, NumberStyles.AllowHexSpecifier);
				data.Add(propertyName, address);
			}

			if (propertyName.Equals("CMD_IN_PORT", StringComparison.InvariantCultureIgnoreCase))
			{
				data.Add(propertyName, m_cbxCommandInPort.SelectedIndex);
			}
			else if (propertyName.Equals("LOGIC_ACTIVE_OUT", StringComparison.InvariantCultureIgnoreCase))
			{
				if (m_cbxLogicActiveOut.Enabled)
				{
					if (m_cbxLogicActiveOut.SelectedItem != null)
					{
						data.Add(propertyName, ((DeviceOption)m_cbxLogicActiveOut.SelectedItem).DeviceIndex);
					}
					else
					{
						data.Add(propertyName, int.Parse(m_cbxLogicActiveOut.Text));
					}
				}
				else
				{
					data.Add(propertyName, null);
				}
			}
			else if (propertyName.Equals("LOGIC_ON_IN", StringComparison.InvariantCultureIgnoreCase))
			{
				data.Add(propertyName, m_cbxLogicOnIn.SelectedIndex);
			}
			else if (propertyName.Equals("LOGIC_INACTIVE_OUT", StringComparison.InvariantCultureIgnoreCase))
			{
				if (m_cbxLogicInactiveOut.Enabled)
				{
					if (m_cbxLogicInactiveOut.SelectedItem != null)
					{
						data.Add(propertyName, ((DeviceOption)m_cbxLogicInactiveOut.SelectedItem).DeviceIndex);
					}
					else
					{
						data.Add(propertyName, int.Parse(m_cbxLogicInactiveOut.Text));
					}
				}
				else
				{
					data.Add(propertyName, null);
				}
			}
		}

		batch.Add(data);
		return batch;
	}

	/// <summary>
	/// Searches the list in order for the option with the given DeviceIndex and returns its
	/// position, or -1 if none matches. Every item must be a DeviceOption.
	/// </summary>
	private int m_GetSelectedIndex(int val, ArrayList dtd)
	{
		int index = 0;
		foreach (object item in dtd)
		{
			DeviceOption n = (DeviceOption)item;
			if (n.DeviceIndex == val)
			{
				return index;
			}
			index++;
		}

		return -1;
	}

	/// <summary>
	/// Reads the first loaded row, where columns 2 to 5 hold the four ports in title order. Setting
	/// a type combo's index fires its handler, which refills the companion list before that
	/// companion's title is reached, so each lookup runs against fresh options.
	/// </summary>
	protected override List<object[]> LoadValues()
	{
		List<object[]> PopedData = base.LoadValues();
		if (PopedData.Count > 0)
		{
			int index, index2;
			foreach (string propertyName in m_Titles)
			{
				if (propertyName.Equals("CMD_IN_PORT", StringComparison.InvariantCultureIgnoreCase))
				{
					m_cbxCommandInPort.SelectedIndex = (int)PopedData[0][2];
				}
				else if (propertyName.Equals("LOGIC_ACTIVE_OUT", StringComparison.InvariantCultureIgnoreCase))
				{
					if (PopedData[0][3] != DBNull.Value)
					{
						index = m_GetSelectedIndex(((int)PopedData[0][3]), m_LogicInPortList);
						if (index != -1)
						{
							m_cbxLogicActiveOut.SelectedIndex = index;
						}
						else
						{
							// A stored number that is not among the options is shown as typed
							// text, so it stays editable and is saved back as it is.
							m_cbxLogicActiveOut.Text = PopedData[0][3].ToString();
						}
					}
					else
					{
						m_cbxLogicActiveOut.SelectedIndex = -1;
					}
				}
				else if (propertyName.Equals("LOGIC_ON_IN", StringComparison.InvariantCultureIgnoreCase))
				{
					m_cbxLogicOnIn.SelectedIndex = (int)PopedData[0][4];
				}
				else if (propertyName.Equals("LOGIC_INACTIVE_OUT", StringComparison.InvariantCultureIgnoreCase))
				{
					if (PopedData[0][5] != DBNull.Value)
					{
						index2 = m_GetSelectedIndex(((int)PopedData[0][5]), m_LogicOutPortList);
						if (index2 != -1)
						{
							m_cbxLogicInactiveOut.SelectedIndex = index2;
						}
						else
						{
							m_cbxLogicInactiveOut.Text = PopedData[0][5].ToString();
						}
					}
					else
					{
						m_cbxLogicInactiveOut.SelectedIndex = -1;
					}
				}
			}//foreach

		}

		return PopedData;
	}


	/// <summary>
	/// Returns null when typed text is not a number, and the update is then skipped. An empty port
	/// is written as NULL for {1} or {3} in the SET text.
	/// </summary>
	protected override string BuildWhereClause()
	{
		int index;
		string val = "NULL";
		string val2 = "NULL";
		// A selected option wins over typed text. Disabled companions were cleared by the
		// handlers, so they stay NULL. Example: active option 12 selected, inactive empty, and
		// type indices 0 and 2 give "SET CMD_IN_PORT = 0, LOGIC_ACTIVE_OUT = 12, LOGIC_ON_IN = 2,
		// LOGIC_INACTIVE_OUT = NULL".
		if (m_cbxLogicActiveOut.SelectedItem != null)
		{
			index = ((DeviceOption)m_cbxLogicActiveOut.SelectedItem).DeviceIndex;
			val = index.ToString();
		}
		else if (m_cbxLogicActiveOut.Text.Length > 0)
		{
			try
			{
				int tryval = int.Parse(m_cbxLogicActiveOut.Text);
				val = tryval.ToString();
			}
			catch (Exception)
			{
				return null;
			}
		}

		if (m_cbxLogicInactiveOut.SelectedItem != null)
		{
			index = ((DeviceOption)m_cbxLogicInactiveOut.SelectedItem).DeviceIndex;
			val2 = index.ToString();
		}
		else if (m_cbxLogicInactiveOut.Text.Length > 0)
		{
			try
			{
				val2 = int.Parse(m_cbxLogicInactiveOut.Text).ToString();
			}
			catch (Exception)
			{
				return null;
			}
		}

		return string.Format("SET CMD_IN_PORT = {0}, LOGIC_ACTIVE_OUT = {1}, LOGIC_ON_IN = {2}, LOGIC_INACTIVE_OUT = {3}", m_cbxCommandInPort.SelectedIndex, val, m_cbxLogicOnIn.SelectedIndex, val2);
	}


	protected override void OnSave()
	{
		// When validation fails, DialogResult is set to None so the dialog stays open, and
		// m_ErrorInPopedData flags the error for the base. base.OnSave runs in both cases.
		if (!IsAllPortCorrect())
		{
			MessageBox.Show(this, CultureResources.GetString("Message_WrongPort"),
				CultureResources.GetString("Label_Error"), 
				MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
			this.DialogResult = DialogResult.None;
			m_ErrorInPopedData = true;
		}
		else
		{
			// A read-only name box marks an existing record, so the update path is taken.
			InsertOrUpdate(m_NameBox.ReadOnly);
		}

		base.OnSave ();
	}

	private bool InsertOrUpdate(bool isUpdate)
	{
		
		if (isUpdate)
		{
			// On update, a null SET text skips the write, and the method still returns true.
			string popCommand = BuildWhereClause();
			if (popCommand != null)
			{
				string commandText = SqlCommandBuilder.BuildUpdateSQLCommand(
					m_TableName, popCommand, GetPopRecordKeysArray());
				
				DBMgr.ModifyData(m_SQLCmd, commandText);
			}				
			return true;
		}

		List<IDictionary<string, object>> PopedData = CompileToBatchPopupData();
		if (PopedData == null) return false;
		bool retCode = false;
		try
		{
			foreach(IDictionary<string, object> data in PopedData)
			{
				SqlCommandBuilder.PrepareInsertSQLCommand(m_SQLCmd, m_TableName, data);
				m_SQLCmd.ExecuteNonQuery();
			}
			retCode = true;
		}
		finally
		{
			// Parameters added by PrepareInsertSQLCommand are removed even when an insert throws,
			// so the shared command carries none into its next use; the exception still
			// propagates.
			m_SQLCmd.Parameters.Clear();
		}

		return retCode;
	}

	/// <summary>
	/// A companion must hold a selection or a whole number unless its type index is 2. Example:
	/// type 0 with nothing selected and empty text fails, because int.Parse rejects the empty
	/// string.
	/// </summary>
	private bool IsAllPortCorrect()
	{
		if (m_cbxCommandInPort.SelectedIndex != 2 && m_cbxLogicActiveOut.SelectedIndex == -1)
		{
			try
			{
				int.Parse(m_cbxLogicActiveOut.Text);
			}
			catch (Exception)
			{
				return false;
			}
		}
		if (m_cbxLogicOnIn.SelectedIndex != 2 && m_cbxLogicInactiveOut.SelectedIndex == -1)
		{
			try
			{
				int.Parse(m_cbxLogicInactiveOut.Text);
			}
			catch (Exception)
			{
				return false;
			}
		}
		return true;
	}

	public override string BuildFilterText 
	{
		get
		{
			// Empty base text yields an empty result. Otherwise the port parts are appended, and
			// typed companion text is converted with Convert.ToInt32.
			string PopupData = base.BuildFilterText;
			if (PopupData.Length > 0)
			{
				int? logicActiveInput = null;
				if (m_cbxLogicActiveOut.Enabled)
				{
					if (m_cbxLogicActiveOut.SelectedItem != null)
					{
						logicActiveInput = ((DeviceOption)m_cbxLogicActiveOut.SelectedItem).DeviceIndex;
					}
					else
					{
						logicActiveInput = Convert.ToInt32(m_cbxLogicActiveOut.Text);
					}
				}
				int? logicInactiveInput = null;
				if (m_cbxLogicInactiveOut.Enabled)
				{
					if (m_cbxLogicInactiveOut.SelectedItem != null)
					{
						logicInactiveInput = ((DeviceOption)m_cbxLogicInactiveOut.SelectedItem).DeviceIndex;
					}
					else
					{
						logicInactiveInput = Convert.ToInt32(m_cbxLogicInactiveOut.Text);
					}
				}

				return TableUIInfoString(PopupData, m_cbxCommandInPort.SelectedIndex,
					logicActiveInput, m_cbxLogicOnIn.SelectedIndex, logicInactiveInput);
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// The fourth parameter receives the LOGIC_ON_IN index. Each side appears only when its type
	/// index is not 2, as the enum name followed by " : " and the port; with both at 2 only
	/// PopupData remains. Example: CMD_IN_PORT 0 with port 12 and LOGIC_ON_IN 2 give PopupData, the
	/// name Enum.GetName returns for 0, then " : 12".
	/// </summary>
	private string TableUIInfoString(string PopupData,
		int cmdInPort, int? activeInput, int logicInactiveInput, int? inactiveOutput)
	{
		string cmdType = null;
		if (cmdInPort != 2)
		{
			cmdType = Enum.GetName(m_TypeMaker.GetDefType("CommandInPort"), cmdInPort);
		}

		string activeInType = null;
		if (logicInactiveInput != 2)
		{
			activeInType = Enum.GetName(m_TypeMaker.GetDefType("CommandInPort"), logicInactiveInput);
		}

		if (cmdType != null && activeInType != null)
		{
			return string.Format("{0} {1} : {2} {3} : {4}",
				PopupData, cmdType, activeInput, activeInType, inactiveOutput);
		}
		else if (cmdType == null && activeInType == null)
		{
			return string.Format("{0}", PopupData);
		}
		else if (cmdType != null && activeInType == null)
		{
			return string.Format("{0} {1} : {2}",
				PopupData, cmdType, activeInput);
		}

		return string.Format("{0} {1} : {2}",
			PopupData, activeInType, inactiveOutput);
	}

	private void m_OnlyNumberInputPress(Object sender, KeyPressEventArgs e)
	{
		string inp = ((ComboBox)sender).Text;

		// Lets through only digits and backspace (char 8), and rejects 0 as the first character of
		// an empty box.
		if ((!Char.IsDigit(e.KeyChar) && (e.KeyChar != (char)8))
			|| (e.KeyChar == '0' && inp.Length == 0))
		{
			e.Handled = true;
		}
	}
	
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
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
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSettingsDialog));
		this.m_lblCommandInPort = new System.Windows.Forms.Label();
		this.m_cbxCommandInPort = new System.Windows.Forms.ComboBox();
		this.m_lblLogicIn = new System.Windows.Forms.Label();
		this.m_cbxLogicOnIn = new System.Windows.Forms.ComboBox();
		this.m_lblLogicOut = new System.Windows.Forms.Label();
		this.m_cbxLogicActiveOut = new System.Windows.Forms.ComboBox();
		this.m_lblLogicInAbsoluteAddr = new System.Windows.Forms.Label();
		this.m_cbxLogicInactiveOut = new System.Windows.Forms.ComboBox();
		this.SuspendLayout();
		// 
		// m_lblCommandInPort
		// 
		resources.ApplyResources(this.m_lblCommandInPort, "m_lblCommandInPort");
		this.m_lblCommandInPort.Name = "m_lblCommandInPort";
		// 
		// m_cbxCommandInPort
		// 
		this.m_cbxCommandInPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.m_cbxCommandInPort.FormattingEnabled = true;
		resources.ApplyResources(this.m_cbxCommandInPort, "m_cbxCommandInPort");
		this.m_cbxCommandInPort.Name = "m_cbxCommandInPort";
		this.m_cbxCommandInPort.SelectedIndexChanged += new System.EventHandler(this.m_OnIndexInpChanged);
		// 
		// m_lblLogicIn
		// 
		resources.ApplyResources(this.m_lblLogicIn, "m_lblLogicIn");
		this.m_lblLogicIn.Name = "m_lblLogicIn";
		// 
		// m_cbxLogicOnIn
		// 
		this.m_cbxLogicOnIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.m_cbxLogicOnIn.FormattingEnabled = true;
		resources.ApplyResources(this.m_cbxLogicOnIn, "m_cbxLogicOnIn");
		this.m_cbxLogicOnIn.Name = "m_cbxLogicOnIn";
		this.m_cbxLogicOnIn.SelectedIndexChanged += new System.EventHandler(this.m_OnIndexChanged);
		// 
		// m_lblLogicOut
		// 
		resources.ApplyResources(this.m_lblLogicOut, "m_lblLogicOut");
		this.m_lblLogicOut.Name = "m_lblLogicOut";
		// 
		// m_lblLogicInAbsoluteAddr
		// 
		resources.ApplyResources(this.m_lblLogicInAbsoluteAddr, "m_lblLogicInAbsoluteAddr");
		this.m_lblLogicInAbsoluteAddr.Name = "m_lblLogicInAbsoluteAddr";
		// 
		// m_cbxLogicActiveOut
		// 
		this.m_cbxLogicActiveOut.FormattingEnabled = true;
		resources.ApplyResources(this.m_cbxLogicActiveOut, "m_cbxLogicActiveOut");
		this.m_cbxLogicActiveOut.Name = "m_cbxLogicActiveOut";
		this.m_cbxLogicActiveOut.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_OnlyNumberInputPress);
		// 
		// m_cbxLogicInactiveOut
		// 
		this.m_cbxLogicInactiveOut.FormattingEnabled = true;
		resources.ApplyResources(this.m_cbxLogicInactiveOut, "m_cbxLogicInactiveOut");
		this.m_cbxLogicInactiveOut.Name = "m_cbxLogicInactiveOut";
		this.m_cbxLogicInactiveOut.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_OnlyNumberInputPress);
		// 
		// DeviceSettingsDialog
		// 
		resources.ApplyResources(this, "$this");
		this.Controls.Add(this.m_cbxLogicInactiveOut);
		this.Controls.Add(this.m_cbxLogicActiveOut);
		this.Controls.Add(this.m_lblCommandInPort);
		this.Controls.Add(this.m_cbxCommandInPort);
		this.Controls.Add(this.m_lblLogicIn);
		this.Controls.Add(this.m_cbxLogicOnIn);
		this.Controls.Add(this.m_lblLogicOut);
		this.Controls.Add(this.m_lblLogicInAbsoluteAddr);
		this.Name = "LogicGroupEditorForm";
		this.Controls.SetChildIndex(this.m_DescriptionBox, 0);
		this.Controls.SetChildIndex(this.m_NameBox, 0);
		this.Controls.SetChildIndex(this.m_AddressBox, 0);
		this.Controls.SetChildIndex(this.m_TypeBox, 0);
		this.Controls.SetChildIndex(this.m_lblLogicInAbsoluteAddr, 0);
		this.Controls.SetChildIndex(this.m_lblLogicOut, 0);
		this.Controls.SetChildIndex(this.m_cbxLogicOnIn, 0);
		this.Controls.SetChildIndex(this.m_lblLogicIn, 0);
		this.Controls.SetChildIndex(this.m_cbxCommandInPort, 0);
		this.Controls.SetChildIndex(this.m_lblCommandInPort, 0);
		this.Controls.SetChildIndex(this.m_cbxLogicActiveOut, 0);
		this.Controls.SetChildIndex(this.m_cbxLogicInactiveOut, 0);
		this.ResumeLayout(false);
		this.PerformLayout();

	}
	#endregion
	#endregion
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;

using UdPluginApi.Utilities;

using IXRIREL.Config;

using ZalvaRel.Configuration;

/// <summary>
/// This class edits the key/label values of a property
/// </summary>
internal sealed class KeyValueTypeEditor : UITypeEditorDisplay
{
	#region Constructor

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="log">The log on interface</param>
	internal KeyValueTypeEditor(IUdFailureLog log)
	{
		logIn = log;
	}

	#endregion

	/// <summary>
	/// Indicates that we're not using a paint value.
	/// </summary>
	/// <param name="context">The context in which to check this.</param>
	/// <returns>Algorithmically returns false, always.</returns>
	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	/// <summary>
	/// Indicates that we're using a modal pop-up window.
	/// </summary>
	/// <param name="context">The context.</param>
	/// <returns>Returns UITypeEditor.Modal because this uses a pop-up.</returns>
	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		// The modal editor is only offered when a context exists, since EditValue needs it.
		return (null != context) ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
	}

	/// <summary>
	/// Allows one to edit the key/label values associated with this property.
	/// </summary>
	/// <param name="context">The context with which the editor gets the buckets of data.</param>
	/// <param name="provider">Someone to whom we can ask for services as needed.</param>
	/// <param name="value">The current value of the property being editted.</param>
	/// <returns>1 when the values were changed, else the value.</returns>
	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		object returnValue;
		try
		{
			if ((null == context) ||
				(null == provider) ||
				(null == context.Instance))
			{
				// Without a context, provider or instance there is no property bag to read, so the
				// base editor handles the value.
				returnValue = base.EditValue(provider, value);
			}
			else
			{
				PropBag newPropBag = (PropBag)context.Instance;
				PropertySpecDescriptor propertySpecDescriptor = (PropertySpecDescriptor)context.PropertyDescriptor;

				List<NumberedLabel> labelList = new List<NumberedLabel>();
				List<IdLabelPair> pairList = new List<IdLabelPair>();
				int panelClassicUsage = GetPanelClassicUsage(newPropBag);
				// Stored pairs are read only for the first key, while SaveValues writes the same
				// pairs to every key.
				LoadValues(labelList, pairList, newPropBag.AdditionlData.keyValuesList, newPropBag.DBCommand, value, newPropBag.PanelID);

				ProtocolSettingsForm newProtocolSettingsForm = new ProtocolSettingsForm(labelList, pairList, panelClassicUsage, newPropBag.DBCommand, newPropBag.TypeEditor);
				newProtocolSettingsForm.StartPosition = FormStartPosition.CenterParent;
				if (newProtocolSettingsForm.ShowDialog() == DialogResult.OK)
				{
					SaveValues(newProtocolSettingsForm.GetSavedValues(), newPropBag.AdditionlData.keyValuesList, newPropBag.DBCommand);
					// 1 is returned to report that the values changed; a cancelled dialog returns
					// the value unchanged.
					value = 1;
				}
				returnValue = value;
			}
		}
		catch (FormatException exception)
		{
			// Only FormatException is caught here; other errors go to the caller.
			if (logIn.LogOn)
			{
				logIn.Write(string.Format(
					ResourcesConfig.editEventConfigurationEditorEditValueFormatError,
					context.PropertyDescriptor.Name,
					provider,
					value,
					exception));
			}
			MessageBox.Show(
				CultureResources.GetString(CultureResources.ResourcesConfig.formatExceptionError),
				CultureResources.GetString(CultureResources.ResourcesConfig.formatExceptionErrorTitle),
				MessageBoxButtons.OK,
				MessageBoxIcon.Error
				);
			returnValue = value;
		}
		return returnValue;
	}

	/// <summary>
	/// Read the labels of the panel and the stored key/label values
	/// </summary>
	/// <param name="labelList">Labels of the panel</param>
	/// <param name="pairList">Stored key/label values</param>
	/// <param name="keyValues">Keys of the property</param>
	/// <param name="dbCommand">Database access</param>
	/// <param name="value">Current value of the property</param>
	/// <param name="panelId">Identify the panel</param>
	private void LoadValues(List<NumberedLabel> labelList, List<IdLabelPair> pairList, IList<long> keyValues, IDbCommand dbCommand, object value, int panelId)
	{
		string labelSql = string.Format(StringTable.qj(-877444829), panelId);
		foreach (object[] names in DBMgr.GetArray(dbCommand, labelSql))
		{
			labelList.Add(new NumberedLabel((int)names[0], (int)names[1], (string)names[2]));
		}

		// An empty current value means no pairs are stored, so only the panel labels are loaded.
		if (value.ToString().Length == 0)
		{
			return;
		}

		string pairSql = string.Format(StringTable.qj(-877444872), keyValues[0]);
		foreach (object[] names in DBMgr.GetArray(dbCommand, pairSql))
		{
			pairList.Add(new IdLabelPair((int)names[0], (string)names[1]));
		}
	}

	/// <summary>
	/// Replace the stored key/label values of each key
	/// </summary>
	/// <param name="pairList">Key/label values to store</param>
	/// <param name="keyValues">Keys of the property</param>
	/// <param name="dbCommand">Database access</param>
	private void SaveValues(List<IdLabelPair> pairList, IList<long> keyValues, IDbCommand dbCommand)
	{
		foreach (long keyValue in keyValues)
		{
			int key = (int)keyValue;
			// Each key loses all its pairs first, so the saved list fully replaces the stored one.
			string deleteSql = string.Format(StringTable.qj(-877444934), key);
			DBMgr.ModifyData(dbCommand, deleteSql);

			foreach (IdLabelPair pair in pairList)
			{
				// The label goes in as a parameter while the key and id are formatted into the SQL
				// text.
				IDbDataParameter labelParameter = dbCommand.CreateParameter();
				labelParameter.DbType = DbType.String;
				labelParameter.ParameterName = StringTable.qj(-877445009);
				labelParameter.Value = pair.Label;
				dbCommand.Parameters.Add(labelParameter);

				string insertSql = string.Format(StringTable.qj(-877445023), key, pair.Id);
				DBMgr.ModifyData(dbCommand, insertSql);
				// Parameters are cleared after each insert so the next insert does not carry the
				// old label.
				dbCommand.Parameters.Clear();
			}
		}
	}

	/// <summary>
	/// Discover the panel information
	/// </summary>
	/// <param name="propBag">Panel strings</param>
	/// <returns>Panel setting, 1 when it is not defined</returns>
	private int GetPanelClassicUsage(PropBag propBag)
	{
		foreach (PropertySpec spec in propBag.PropertySpecList)
		{
			if (spec.Id.Equals(StringTable.qj(-877431733), StringComparison.InvariantCultureIgnoreCase))
			{
				// The first spec whose id matches, ignoring case, gives the setting.
				return Convert.ToInt32(spec.Value);
			}
		}
		// 1 is used when the panel has no such spec.
		return 1;
	}

	/// <summary>
	/// Builds string from all of the values
	/// </summary>
	/// <param name="value">List of values</param>
	/// <param name="tMaker">Type of value</param>
	/// <returns>string of all of the values up to the first empty one</returns>
	public override object ToDisplayValue(List<object[]> value, TypeMaker tMaker)
	{
		StringBuilder displayBuilder = new StringBuilder();
		for (int i = 0; i < value.Count; ++i)
		{
			// Rows are read in order up to the first null key; rows after it are not shown.
			if (value[i][0] is DBNull)
			{
				break;
			}
			// Columns are placed as 0, 2, 1 into the format.
			displayBuilder.Append(string.Format(StringTable.qj(-877445072), value[i][0], value[i][2], value[i][1]));
		}
		return displayBuilder.ToString();
	}

	#region Private

	/// <summary>
	/// Log on service
	/// </summary>
	private readonly IUdFailureLog logIn;

	#endregion
}

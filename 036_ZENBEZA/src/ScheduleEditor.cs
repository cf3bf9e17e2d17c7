/*
 * Property-grid editors that open a modal dialog for one cell of a door table and then return
 * freshly looked-up text for that cell. Each EditValue reads the door id from position 0 of the
 * row's key list and the device id from the edited property's id, then shows its dialog.
 * ScheduleEditor also hands the dialog a callback built by GetCallBack, which queries the database
 * before the dialog opens. DoorGroupEditor instead notifies the property bag after the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class ScheduleEditor : UITypeEditorDisplay
{
	private readonly IUdFailureLog mFailureLog;

	internal ScheduleEditor(IUdFailureLog failureLog)
	{
		mFailureLog = failureLog;
	}

	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		// Without a context there is no row to read keys from, so no editor button is offered;
		// otherwise the grid shows a button that opens a modal dialog.
		if(context == null)
			return System.Drawing.Design.UITypeEditorEditStyle.None;
		return System.Drawing.Design.UITypeEditorEditStyle.Modal;
	}

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
        // When any of these is missing, the base editor handles the value and no dialog or
        // database work happens.
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        // The edited instance must be a PropBag whose AdditionlData is a TTableData; any other
        // type makes these casts throw InvalidCastException.
        var pb = (PropBag)context.Instance;
        var overview = (TTableData)pb.AdditionlData;
		int doorId;
        int deviceId;
        var pSpec =
            (PropertySpecDescriptor)context.PropertyDescriptor;
		doorId = (int)overview.keyValuesList[0];
		var doorGroupId = (int)overview.keyValuesList[1];
		deviceId = Convert.ToInt32(pSpec.GetPropId);
		// This index is read from position 1 of the key list, the same place doorGroupId comes from.
		var doorGroupIndex = (int)overview.keyValuesList[1];
		var deviceIndex = pb.PanelID;

		using (var formScheduder = new NewPanelDialog(mFailureLog, pb.PanelID, doorId, deviceId, doorGroupId,
			pb.DBCommand, pb.TypeEditor))
		{
			// GetCallBack runs its queries now, on pb.DBCommand, so that command's text and
			// parameters are replaced before the dialog opens.
			formScheduder.SetCommandCallback(GetCallBack(pb.DBCommand, doorGroupIndex, deviceIndex));
			formScheduder.SelectProperty(StringTable.GetString2(908970711), StringTable.GetString2(908911222));
			formScheduder.ShowDialog();
			// The result is the description read back after the dialog closes, not the value
			// passed in, so the grid shows what is now stored.
			value = NewPanelDialog.LookupDescription(pb.DBCommand, doorId, deviceId, formScheduder.GetTypeMaker(),
				new Dictionary<int, string>());
		}
		return value;
	}

	/// <summary>
	/// Runs two scalar queries immediately, and the delegate captures the first result. Calling the
	/// delegate only prepares cmd with the limit query text and one limit parameter; it does not
	/// execute anything.
	/// </summary>
	private Action<System.Data.IDbCommand> GetCallBack(System.Data.IDbCommand dbCommand, int doorGroupId, int deviceId)
	{
		var sql = StringTable.GetString2(908969986);
		dbCommand.CommandText = sql;
		dbCommand.Parameters.Clear();
		var parameter = dbCommand.CreateParameter();
		parameter.ParameterName = StringTable.GetString2(908906159);
		parameter.DbType = System.Data.DbType.Int32;
		parameter.Value = doorGroupId;
		dbCommand.Parameters.Add(parameter);
		parameter = dbCommand.CreateParameter();
		parameter.ParameterName = StringTable.GetString2(908912285);
		parameter.DbType = System.Data.DbType.Int32;
		parameter.Value = deviceId;
		dbCommand.Parameters.Add(parameter);

		// When the query returns no row, ExecuteScalar gives null and Convert.ToInt32 turns it
		// into 0, so the captured limit becomes 0.
		var doorGroupSchedules = Convert.ToInt32(dbCommand.ExecuteScalar());
		sql = StringTable.GetString2(908970409);
		dbCommand.CommandText = sql;
		parameter = dbCommand.CreateParameter();
		parameter.ParameterName = StringTable.GetString2(908903250);
		parameter.DbType = System.Data.DbType.Int32;
		parameter.Value = doorGroupId;
		dbCommand.Parameters.Add(parameter);
		var visibility = Convert.ToInt32(dbCommand.ExecuteScalar());
		return delegate(IDbCommand cmd)
		{
			var query = SqlQueries.SelectScheduleEntitiesLimitSql;
			cmd.CommandText = query;
			// Clearing first means that repeated invocations on the same command leave exactly one
			// parameter.
			cmd.Parameters.Clear();
			var par = cmd.CreateParameter();
			par.ParameterName = SqlQueries.LimitParameterName;
			par.DbType = System.Data.DbType.Int32;
			par.Value = doorGroupSchedules;
			cmd.Parameters.Add(par);
		};
	}
}

internal sealed class DoorGroupEditor : UITypeEditorDisplay
{
	private readonly IUdFailureLog mFailureLog;

	internal DoorGroupEditor(IUdFailureLog failureLog)
	{
		mFailureLog = failureLog;
	}

	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		if(context == null)
			return System.Drawing.Design.UITypeEditorEditStyle.None;
		return System.Drawing.Design.UITypeEditorEditStyle.Modal;
	}

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        var pb = (PropBag)context.Instance;
        var overview = (TTableData)pb.AdditionlData;
		int doorId;
        int deviceId;
		var pSpec =
			(PropertySpecDescriptor)context.PropertyDescriptor;
		doorId = (int)overview.keyValuesList[0];
		deviceId = Convert.ToInt32(pSpec.GetPropId);

		using (var formDoorMatrix = new SimpleListDialogBase(mFailureLog, pb.PanelID, doorId, deviceId, pb.DBCommand,
			pb.TypeEditor))
		{
			formDoorMatrix.SelectProperty(StringTable.GetString2(908970562), StringTable.GetString2(908911099));
			formDoorMatrix.ShowDialog();
			value = SimpleListDialogBase.GetCachedValueText(pb.DBCommand, doorId, deviceId, formDoorMatrix.GetTypeMaker(),
				new Dictionary<int, string>());
			// Handlers are called only when one is attached, once for each of two table strings,
			// and only after the new value text has been read.
			if (pb != null && pb.mOnNotifyChanges != null)
			{
				pb?.mOnNotifyChanges(StringTable.GetString2(908916099));
				pb?.mOnNotifyChanges(StringTable.GetString2(908916203));
			}
		}
		return value;
	}
}

/*
 * A modal property-grid editor: when a value is edited, it reads the row key and index from the
 * bag's extra data and opens a record dialog on the bag's shared database command. After the
 * dialog closes, it reloads the display text from the database. Before the dialog opens,
 * FillDurationCommands runs two scalar lookups on that same command. It returns a callback that
 * later inserts or updates a Tier_in_Unit row with the larger of the two looked-up values. Because
 * one command object serves the lookups, the callback and the reload, each step overwrites the
 * command text before executing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using UdPluginApi;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class MultiValueEditor : UITypeEditorDisplay {

    /// <summary>
    /// Passed on to the dialog, which receives it at construction.
    /// </summary>
    private readonly IUdFailureLog FailureLog;

    internal MultiValueEditor(IUdFailureLog failureLog) {

        FailureLog = failureLog;
    }


    public override bool GetPaintValueSupported(ITypeDescriptorContext context) { return false; }


    public override System.Drawing.Design.UITypeEditorEditStyle
    GetEditStyle(ITypeDescriptorContext context) {
        // With no descriptor context no edit button is offered; otherwise Modal makes the grid
        // show a button that calls EditValue.
        if (context is null)
            return System.Drawing.Design.UITypeEditorEditStyle.None;
        return System.Drawing.Design.UITypeEditorEditStyle.Modal;
    }


    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
        // Without a grid context, provider or edited instance, editing falls back to the base
        // editor's result.
        if (context is null || provider is null || context.Instance is null)
            return base.EditValue(provider, value);
        var bag = (PropBag)context.Instance;
        var extraData = bag.AdditionlData;
        PropertySpecDescriptor pg = (PropertySpecDescriptor)context.PropertyDescriptor;
        // Element 0 of keyValuesList is the row key and element 1 the index; both must be boxed
        // ints or the casts throw.
        int rowID = (int)extraData.keyValuesList[0];
        int index = (int)extraData.keyValuesList[1];
        int propID = Convert.ToInt32(pg.GetPropId); //Retrieve the index used to acces the collection we want

        // The same element 0 doubles as the unit-in-tier key for the cycle-time callback, paired
        // with the panel ID as tier.
        int unitInTierId = (int)extraData.keyValuesList[0];
        int tierId = bag.PanelID;

        //Present them to the user
        using (var dialog = new SingleRecordDialog(FailureLog, bag.PanelID, rowID, propID, index, bag.DBCommand, bag.TypeEditor)) {

            // FillDurationCommands runs its two SELECTs here, before the dialog is shown; the
            // dialog only gets the returned callback.
            dialog.SetCommandCallback(FillDurationCommands(bag.DBCommand, unitInTierId, tierId));
            //Run the configuration dialog box
            dialog.SelectProperty("ShowControls", "false");
            // The dialog result is not inspected, so the value below is reloaded however the
            // dialog was closed.
            dialog.ShowDialog();
            // The new display value is read back from the database for this row and property,
            // using the dialog's type maker.
            value = SingleRecordDialog.LoadLookupText(bag.DBCommand, rowID, propID, dialog.GetTypeMaker(), new Dictionary<int, string>());
        }
        //dynamically update the display value
        return value;
    }
    /// <summary>
    /// Runs two lookups immediately and returns a callback that writes the larger result as
    /// CycleTime when the dialog invokes it.
    /// </summary>
    private Action<IDbCommand> FillDurationCommands(IDbCommand command, int id, int tierId) {
        var commandString = "SELECT CycleTime FROM Tier_in_Unit WHERE ID=@ID";
        command.CommandText = commandString; //Update the command
        command.Parameters.Clear(); //Clear parameters for the new command
        IDbDataParameter localos;
        localos = command.CreateParameter();
        localos.ParameterName = "@ID";
        localos.DbType = DbType.Int32;
        localos.Value = id;
        command.Parameters.Add(localos);
        localos = command.CreateParameter();
        localos.ParameterName = StringTable.GetString2(908912285);
        localos.DbType = DbType.Int32;
        localos.Value = tierId;
        command.Parameters.Add(localos);
        // If no row matches, ExecuteScalar returns null and Convert.ToInt32 turns it into 0.
        var oldDuration = Convert.ToInt32(command.ExecuteScalar());

        commandString = "SELECT PreventTime FROM Tier_In_Line WHERE TierInLineID=@TierInLineID";
        command.CommandText = commandString; //Update the command
        localos = command.CreateParameter();
        localos.ParameterName = "@TierInLineID";
        localos.DbType = DbType.Int32;
        localos.Value = id;
        command.Parameters.Add(localos);
        var LTData = Convert.ToInt32(command.ExecuteScalar());

        // The callback captures oldDuration, LTData, id and tierId; it runs on whichever command
        // the dialog passes in.
        return (IDbCommand localCommand) => {



            //Check the databse for the current Tier In Unit definition
            localCommand.CommandText = "SELECT count(TierID) FROM Tier_in_Unit WHERE unitInTierId=@unitInTierId";
            localCommand.Parameters.Clear(); //Clear parameters for the new command
            localos = localCommand.CreateParameter();
            localos.ParameterName = "@unitInTierId";
            localos.DbType = DbType.Int32;
            localos.Value = id;
            localCommand.Parameters.Add(localos);

            // The count decides between inserting a new Tier_in_Unit row and updating the existing
            // one.
            var dbCount = Convert.ToInt32(localCommand.ExecuteScalar());
            if (dbCount == 0) {

                localCommand.CommandText = "INSERT INTO Tier_in_Unit (unitInTierId, TierId, CycleTime) VALUES (@unitInTierId, @TierId, @Cycletime); Select Last_Insert_Rowid();";
                localCommand.Parameters.Clear();
                localos = localCommand.CreateParameter();
                localos.ParameterName = "@unitInTierId";
                localos.DbType = DbType.Int32;
                localos.Value = id;
                localCommand.Parameters.Add(localos);

                localos = localCommand.CreateParameter();
                localos.ParameterName = "@tierId";
                localos.DbType = DbType.Int32;
                localos.Value = tierId;
                localCommand.Parameters.Add(localos);

                var os = localCommand.CreateParameter();
                os.ParameterName = "@Cycletime";
                os.DbType = DbType.Int32;
                // Example: oldDuration 30 and LTData 45 store 45; if both lookups found nothing, 0
                // is stored.
                os.Value = Math.Max(oldDuration,LTData);
                localCommand.Parameters.Add(os);

                localCommand.ExecuteNonQuery();
            }
            else {

                // Every row with this unitInTierId gets the same maximum of the two captured
                // values.
                localCommand.CommandText = "UPDATE Tier_in_Unit SET CycleTime=@CycleTime WHERE unitInTierId=@unitInTierId";
                localCommand.Parameters.Clear();
                localos = localCommand.CreateParameter();
                localos.ParameterName = "@unitInTierId";
                localos.DbType = DbType.Int32;
                localos.Value = id;
                localCommand.Parameters.Add(localos);

                var localos1 = localCommand.CreateParameter();
                localos1.ParameterName = "@CycleTime";
                localos1.DbType = DbType.Int32;
                localos1.Value = Math.Max(oldDuration,LTData);
                localCommand.Parameters.Add(localos1);

                localCommand.ExecuteNonQuery();
            }



        };
    }



}

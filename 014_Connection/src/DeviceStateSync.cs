/*
 * Loads a panel's state from three tables into five messages and writes it back. PanelData goes to
 * an output message, Spare rows go to spare and signal, and TrackTrainIndicator rows go to
 * operation and train. InitializeMessages reads the tables, then derives the ActiveOut and Active
 * flags of spare entries from runs of equal device and discrete values. RunStages gets messages by
 * the same names from the factory, copies aIsActiveOut into unset aIsActive rows in the database,
 * then updates PanelData and inserts Spare and TrackTrainIndicator rows. Every query is filtered
 * or tagged by the panel id.
 */
using System;
using System.Data;
using EvteTix.Panel.Connection;
using Ace;
using Ace.Ats;
using ZalvaRel.Extensions;

internal sealed class DeviceStateSync : ProcessStep
{
    internal DeviceStateSync(Action<Exception> errorHandler, IDbConnection databaseConnection, int panelId, PanelConnection panelConnection, AtsDgpDevice device, IMessage message)
        : base(errorHandler, databaseConnection, panelId, panelConnection, device, message)
    {
    }

    internal static readonly string[] CommandNames = new[]
    { "Bits16",
    };

    /// <inheritdoc />
    internal override int StageCount() => 7;

    /// <inheritdoc />
    protected internal override void InitializeMessages()
    {
        // The output message keeps its scalar values at index 0 and needs no count.
        var output = GetMessageFactory().CreateMessage("Output");

        var spare = GetMessageFactory().CreateMessage("Spare"); ;
        var signal = GetMessageFactory().CreateMessage("Signal");
        var operation = GetMessageFactory().CreateMessage("Operation");
        var train = GetMessageFactory().CreateMessage("Train");
        // Counts match the id ranges that the save loops walk: 1 to 32 for spare and signal, 1 to
        // 16 for operation and train.
        spare.Count = 32;
        signal.Count = 32;
        operation.Count = 16;
        train.Count = 16;

        Get(output);
        // Loading spare must come before AdjustDirections, because the loader resets ActiveOut and
        // Active to false. Run in the other order, the derived flags would be overwritten.
        Get(spare, signal);
        GetTrain(operation, train);
        AdjustDirections(spare);

        this.SetPackedIgnoredProperties(output);
        this.SetPackedIgnoredProperties(spare);
        this.SetPackedIgnoredProperties(signal);
        this.SetPackedIgnoredProperties(operation);
        this.SetPackedIgnoredProperties(train);
    }

    /// <inheritdoc />
    protected internal override void RunStages()
    {
        // Each message comes from the factory by name and passes through
        // SetPackedIgnoredProperties before it is saved.
        var output = this.SetPackedIgnoredProperties(GetMessageFactory().CreateMessage("Output"));

        var spare = this.SetPackedIgnoredProperties(GetMessageFactory().CreateMessage("Spare"));
        var signal = this.SetPackedIgnoredProperties(GetMessageFactory().CreateMessage("Signal"));
        var operation = this.SetPackedIgnoredProperties(GetMessageFactory().CreateMessage("Operation"));
        var train = this.SetPackedIgnoredProperties(GetMessageFactory().CreateMessage("Train"));

        // The database update runs before the inserts below.
        this.AdjustMessages();

        Save(output);
        Save(spare, signal);
        SaveTrain(operation, train);
    }

    /// <summary>
    /// Walks spare entries 1 to 32, tracking the Device and Discrete values of the current run.
    /// Example: entries 1 to 3 have Device 2 and Discrete 5, and entry 4 has Discrete 6. Entry 1
    /// starts the run, entry 2 marks entry 1 ActiveOut and itself Active, entry 3 is marked Active,
    /// and entry 4 starts a new run. A run of one entry gets no flags.
    /// </summary>
    private static void AdjustDirections(IMessage spare)
    {
        var i = -1;
        var state = -1;
        var match = false;

        // The match flag makes only the first repeat of a run mark its predecessor ActiveOut.
        // Every repeat is marked Active.
        void MatchOrSetState(int offset)
        {
            if (!match)
            {
                spare.SetProperty("ActiveOut", offset - 1, true);
                match = true;
            }

            spare.SetProperty("Active", offset, true);
        }

        for (var j = 1; j <= 32; j++)
        {
            // A missing Discrete comes back as null and ends the current run, so runs never span a
            // gap.
            var z = (int?)spare.GetProperty("Discrete", j, typeof(int));
            if (!z.HasValue)
            {
                i = -1;
                state = -1;
                match = false;
                continue;
            }

            var x = (int)spare.GetProperty("Device", j, typeof(int));
            // A different device or discrete value starts a new run at this entry. The entry
            // itself is not flagged.
            if (state != z || i != x)
            {
                i = x;
                state = z.Value;
                match = false;
                continue;
            }

            MatchOrSetState(j);
        }
    }

    private void AdjustMessages()
    {
        using (var command = this.GetDatabaseConnection().CreateCommand())
        {
            // Only rows with ids 1 to 32 whose aIsActive is 0 take aIsActiveOut; rows already
            // active keep their value.
            command.CommandText = "UPDATE Spare SET aIsActive = aIsActiveOut WHERE PanelId = @PanelId AND aIsActive = 0 AND nId BETWEEN 1 AND 32";
            command.AddParameter("@PanelId", DbType.Int32).Value = this.GetPanelId();

            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Writes back the five scalar values that Get(output) loaded, into the panel's single
    /// PanelData row.
    /// </summary>
    private void Save(IMessage output)
    {
        using (var command = this.GetDatabaseConnection().CreateCommand())
        {
            command.CommandText =
                "UPDATE PanelData SET " +
                "bIs8Devices = @bIs8Devices, " +
                "aUnknownTrainLockDirections = @aUnknownTrainLockDirections, " +
                "aUnknownTrackNumbers = @aUnknownTrackNumbers, " +
                "aUnknownTrainLocks = @aUnknownTrainLocks, " +
                "bIsReverseUnknownTrainControl = @bIsReverseUnknownTrainControl " +
                "WHERE PanelId = @PanelId";

            command.AddParameter("@PanelId", DbType.Int32).Value = this.GetPanelId();
            command.AddParameter("@bIs8Devices", DbType.Boolean).Value = output.GetProperty("Is8Devices", 0, typeof(bool));
            command.AddParameter("@aUnknownTrainLockDirections", DbType.Int32).Value = output.GetProperty("UnknownTrainLockDirections", 0, typeof(int));
            command.AddParameter("@aUnknownTrackNumbers", DbType.Int32).Value = output.GetProperty("UnknownTrackNumbers", 0, typeof(int));
            command.AddParameter("@aUnknownTrainLocks", DbType.Int32).Value = output.GetProperty("UnknownTrainLocks", 0, typeof(int));
            command.AddParameter("@bIsReverseUnknownTrainControl", DbType.Boolean).Value = output.GetProperty("IsReverseUnknownTrainControl", 0, typeof(bool));

            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// One command is built with its parameters once, and only the parameter values change per
    /// entry, so at most 32 inserts run on it.
    /// </summary>
    private void Save(IMessage spare, IMessage signal)
    {
        using (var command = this.GetDatabaseConnection().CreateCommand())
        {
            command.CommandText =
                "INSERT INTO Spare(PanelId, nId, aDevice, nDiscrete, bActiveOut, bActive, nBkgKeyP, nKeyPconfig, nIndication, nBlink) VALUES (@PanelId, @nId, @aDevice, @nDiscrete, @bActiveOut, @bActive, @nBkgKeyP, @nKeyPconfig, @nIndication, @nBlink); ";

            command.AddParameter("@PanelId", DbType.Int32).Value = this.GetPanelId();
            var nIdParameter = command.AddParameter("@nId", DbType.Int32);
            var nDiscreteParameter = command.AddParameter("@nDiscrete", DbType.Int32);
            var aDeviceParameter = command.AddParameter("@aDevice", DbType.Int32);
            var nKeyPconfigParameter = command.AddParameter("@nKeyPconfig", DbType.Int32);
            var bActiveOutParameter = command.AddParameter("@bActiveOut", DbType.Boolean);
            var bActiveParameter = command.AddParameter("@bActive", DbType.Boolean);
            var nBkgKeyPParameter = command.AddParameter("@nBkgKeyP", DbType.Int32);
            var nBlinkParameter = command.AddParameter("@nBlink", DbType.Int32);
            var nIndicationParameter = command.AddParameter("@nIndication", DbType.Int64);

            for (var i = 1; i <= 32; i++)
            {
                // Entries without a Discrete value are skipped, so only ids loaded from the table
                // are inserted.
                var nKeyP = (int?)spare.GetProperty("Discrete", i, typeof(int));

                if (nKeyP.HasValue)
                {
                    nIdParameter.Value = i;
                    nDiscreteParameter.Value = nKeyP.GetValueOrDefault();
                    aDeviceParameter.Value = spare.GetProperty("Device", i, typeof(int));
                    nKeyPconfigParameter.Value = spare.GetProperty("KeyPconfig", i, typeof(int));
                    bActiveOutParameter.Value = spare.GetProperty("ActiveOut", i, typeof(bool));
                    bActiveParameter.Value = spare.GetProperty("Active", i, typeof(bool));
                    nBkgKeyPParameter.Value = spare.GetProperty("BkgKeyP", i, typeof(int));
                    nBlinkParameter.Value = spare.GetProperty("Blink", i, typeof(int));
                    // Indication comes from the signal message at the same index as the spare
                    // entry.
                    nIndicationParameter.Value = signal.GetProperty("Indication", i, typeof(long));

                    command.ExecuteNonQuery();
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the spare save over ids 1 to 16 for TrackTrainIndicator.
    /// </summary>
    private void SaveTrain(IMessage operation, IMessage train)
    {
        using (var command = this.GetDatabaseConnection().CreateCommand())
        {
            command.CommandText =
                "INSERT INTO TrackTrainIndicator(PanelId, nId, aDevice, nDiscrete, nBlink, nTrainIndication) VALUES (@PanelId, @nId, @aDevice, @nDiscrete, @nBlink, @nTrainIndication); ";

            command.AddParameter("@PanelId", DbType.Int32).Value = this.GetPanelId();
            var nIdParameter = command.AddParameter("@nId", DbType.Int32);
            var nDiscreteParameter = command.AddParameter("@nDiscrete", DbType.Int32);
            var aDeviceParameter = command.AddParameter("@aDevice", DbType.Int32);
            var nBlinkParameter = command.AddParameter("@nBlink", DbType.Int32);
            var nTrainIndicationParameter = command.AddParameter("@nTrainIndication", DbType.Int64);

            for (var i = 1; i <= 16; i++)
            {
                var nKeyP = (int?)operation.GetProperty("Discrete", i, typeof(int));
                // The lifted comparison is false for null, so both missing and zero or negative
                // discrete values are skipped. A Discrete of 0 is still inserted by the spare
                // save.
                if (nKeyP > 0)
                {
                    nIdParameter.Value = i;
                    aDeviceParameter.Value = operation.GetProperty("Device", i, typeof(int));
                    nDiscreteParameter.Value = nKeyP;
                    nBlinkParameter.Value = operation.GetProperty("Blink", i, typeof(int));
                    nTrainIndicationParameter.Value = train.GetProperty("Indication", i, typeof(long));

                    command.ExecuteNonQuery();
                }
            }
        }
    }

    /// <summary>
    /// Loads the panel's PanelData values into index 0 of the output message.
    /// </summary>
    private void Get(IMessage output)
    {
        using (var command = this.GetDatabaseConnection().CreateCommand())
        {
            command.CommandText =
                "SELECT bIs8Devices, aUnknownTrainLockDirections, aUnknownTrackNumbers, aUnknownTrainLocks, bIsReverseUnknownTrainControl FROM PanelData WHERE PanelId = @PanelId";

            command.AddParameter("@PanelId", DbType.Int32).Value = this.GetPanelId();

            using (var reader = command.ExecuteReader())
            {
                // The result of Read is not checked, so the panel must have a PanelData row for
                // the getters below to find data.
                reader.Read();

                output.SetProperty("Is8Devices", 0, reader.GetBoolean(reader.GetOrdinal("bIs8Devices")));
                output.SetProperty("UnknownTrainLockDirections", 0, (int)reader.GetInt32(reader.GetOrdinal("aUnknownTrainLockDirections")));
                output.SetProperty("UnknownTrackNumbers", 0, (int)reader.GetInt32(reader.GetOrdinal("aUnknownTrackNumbers")));
                output.SetProperty("UnknownTrainLocks", 0, (int)reader.GetInt32(reader.GetOrdinal("aUnknownTrainLocks")));
                output.SetProperty("IsReverseUnknownTrainControl", 0, reader.GetBoolean(reader.GetOrdinal("bIsReverseUnknownTrainControl")));
            }
        }
    }

    /// <summary>
    /// Fills spare and signal at the index given by each row's nId. Ids with no row stay unset and
    /// count as gaps for AdjustDirections and the save loop.
    /// </summary>
    private void Get(IMessage spare, IMessage signal)
    {
        using (var command = this.GetDatabaseConnection().CreateCommand())
        {
            command.CommandText =
                "SELECT nId, aDevice, nDiscrete, bActiveOut, bActive, nBkgKeyP, nKeyPconfig, nIndication, nBlink FROM Spare WHERE PanelId = @PanelId";

            command.AddParameter("@PanelId", DbType.Int32).Value = this.GetPanelId();

            using (var reader = command.ExecuteReader())
            {
                var nIdOrdinal = reader.GetOrdinal("nId");
                var nDiscreteOrdinal = reader.GetOrdinal("nDiscrete");
                var aDeviceOrdinal = reader.GetOrdinal("aDevice");
                var nKeyPconfigOrdinal = reader.GetOrdinal("nKeyPconfig");
                reader.GetOrdinal("bActiveOut");
                reader.GetOrdinal("bActive");
                var nBkgKeyPOrdinal = reader.GetOrdinal("nBkgKeyP");
                var nBlinkOrdinal = reader.GetOrdinal("nBlink");
                var nIndicationOrdinal = reader.GetOrdinal("nIndication");

                while (reader.Read())
                {
                    var nId = reader.GetInt32(nIdOrdinal);
                    spare.SetProperty("Discrete", nId, reader.GetInt32(nDiscreteOrdinal));
                    spare.SetProperty("Device", nId, reader.GetInt32(aDeviceOrdinal));
                    spare.SetProperty("KeyPconfig", nId, reader.GetInt32(nKeyPconfigOrdinal));
                    // Stored active flags are not loaded; both start false so that
                    // AdjustDirections derives them afresh.
                    spare.SetProperty("ActiveOut", nId, false);
                    spare.SetProperty("Active", nId, false);
                    spare.SetProperty("BkgKeyP", nId, reader.GetInt32(nBkgKeyPOrdinal));
                    spare.SetProperty("Blink", nId, reader.GetInt32(nBlinkOrdinal));
                    signal.SetProperty("Indication", nId, reader.GetInt64(nIndicationOrdinal));
                }
            }
        }
    }

    /// <summary>
    /// Fills operation with Discrete, Device and Blink, and train with Indication, at each row's
    /// nId.
    /// </summary>
    private void GetTrain(IMessage operation, IMessage train)
    {
        using (var command = this.GetDatabaseConnection().CreateCommand())
        {
            command.CommandText =
                "SELECT nId, aDevice, nDiscrete, nBlink, nTrainIndication FROM TrackTrainIndicator WHERE PanelId = @PanelId";

            command.AddParameter("@PanelId", DbType.Int32).Value = this.GetPanelId();

            using (var reader = command.ExecuteReader())
            {
                var nIdOrdinal = reader.GetOrdinal("nId");
                var nDiscreteOrdinal = reader.GetOrdinal("nDiscrete");
                var aDeviceOrdinal = reader.GetOrdinal("aDevice");
                var nBlinkOrdinal = reader.GetOrdinal("nBlink");
                var nTrainIndicationOrdinal = reader.GetOrdinal("nTrainIndication");

                while (reader.Read())
                {
                    var nId = reader.GetInt32(nIdOrdinal);
                    operation.SetProperty("Discrete", nId, reader.GetInt32(nDiscreteOrdinal));
                    operation.SetProperty("Device", nId, reader.GetInt32(aDeviceOrdinal));
                    operation.SetProperty("Blink", nId, reader.GetInt32(nBlinkOrdinal));
                    train.SetProperty("Indication", nId, reader.GetInt64(nTrainIndicationOrdinal));
                }
            }
        }
    }
}

/*
 * Moves a panel's item and slot records between the database and the panel by way of request and
 * reply messages. ExecuteRequest builds one outgoing message: a subclass fills its own part, then
 * stored item rows and slot rows are read by prepared queries and written as numbered properties,
 * with runs of matching items marked as groups. SynchronizeAttributes works the other way round.
 * It requests the panel's data and checks the reply id, runs the panel's reset statement and lets
 * the subclass handle the reply. It then writes items 1 to 32 and slots 1 to 16 back with reusable
 * prepared commands. A failure on one row goes to ErrorHandler and the loops carry on.
 */
#nullable disable
using Ace;
using Ace.Ats;
using ZENBEZA.Panel.Connection;
using System;
using System.Data;
using ZalvaRel.Extensions;

#nullable enable
internal abstract partial class PanelSyncOperation2(
  Action<Exception> onError,
  IDbConnection connection,
  int commandTimeout,
  PanelConnection panelConnection,
  AtsDgpDevice device,
  string description,
  int target)
  : DatabaseOperation(onError, connection, commandTimeout, panelConnection, device, description)
{
    /// <summary>
    /// Handed to SlotUpdateCommand, which fixes it as a parameter value for every slot row that
    /// StoreSlots writes.
    /// </summary>
    private readonly int targetId = target;

    /// <summary>
    /// ExecuteRequest calls this on the new request before any stored item or slot properties are
    /// added.
    /// </summary>
    internal abstract void FillMessage(IMessage message);

    /// <summary>
    /// SynchronizeAttributes calls this after the reset statement has run and before items and
    /// slots are written back.
    /// </summary>
    internal abstract void HandleResponse(IMessage response);

    /// <summary>
    /// Invokes the action for slot numbers 1 through 16, the same range that StoreSlots walks.
    /// </summary>
    protected internal static void ForEachSlot(Action<int> action)
    {
        for (int slot = 1; slot <= 16; ++slot)
            action(slot);
    }

    /// <summary>
    /// Does nothing by default. LoadItemStatus calls it for a row only when ApplyLimit reports both
    /// of that row's limits as unset.
    /// </summary>
    protected internal virtual void FillItem(
      IMessage message,
      int item)
    {
    }

    /// <summary>
    /// Builds one request from the subclass content plus the stored item and slot rows. It sends
    /// the request through ParallelOperationsHandler and accepts only a reply with the expected id.
    /// </summary>
    protected internal override void ExecuteRequest(IPanelFlags flags)
    {
        IMessage request = GetMessageFactory().CreateMessage(StringResolver.Lookup(1061076694));
        FillMessage(request);
        // Item rows are loaded and group-marked before the slot rows are added.
        LoadItemProperties(request);
        LoadItemStatus(request);
        IMessage response = ParallelOperationsHandler(request);
        // A reply with any other id is raised as a fault whose Data carries the received id and
        // the formatted reply.
        if (!StringResolver.Lookup(1061030327).Equals(response.Info.Id))
            throw new AtsFaultException(StringResolver.Lookup(1061030313))
            {
                Data = { { (object) StringResolver.Lookup(1061030396), (object) response.Info.Id }, { (object) StringResolver.Lookup(1061030381), (object) AddressConverter.Format(response) } }
            };
    }

    protected internal override void SynchronizeAttributes(IPanelFlags flags)
    {
        IMessage request = GetMessageFactory().CreateMessage(StringResolver.Lookup(1061076684));
        IMessage response = ParallelOperationsHandler(request);
        // The reply must carry the id that ExecuteRequest uses for its outgoing request; otherwise
        // the same fault as there is thrown, before anything in the database changes.
        if (!StringResolver.Lookup(1061076694).Equals(response.Info.Id))
            throw new AtsFaultException(StringResolver.Lookup(1061030313))
            {
                Data = { { (object) StringResolver.Lookup(1061030396), (object) response.Info.Id }, { (object) StringResolver.Lookup(1061030381), (object) AddressConverter.Format(response) } }
            };
        // The reset runs only once the reply id has been accepted, and it runs before the subclass
        // and the store methods write the reply's data.
        using (PanelSyncOperation2.ResetStatement reset = new(GetDbConnection()))
        {
            reset.SetPanelId(GetPanelId());
            reset.Execute();
        }
        HandleResponse(response);
        StoreItems(response);
        StoreSlots(response, targetId);
    }

    /// <summary>
    /// Writes one limit of a slot row into the message and returns true when that limit counts as
    /// unset. A null or zero value column yields true. Modes 0 and 1 write the mode and put the
    /// value under a key chosen by the mode. Mode 2 forces true and is sent as mode 0 with a null
    /// value, and any other mode throws ArgumentException. Example: mode 1 with 25 returns false,
    /// mode 0 with 0 returns true, and mode 2 with 40 returns true and drops the 40.
    /// </summary>
    private static bool ApplyLimit(
      IMessage message,
      IDataReader reader,
      string prefix,
      int item,
      int modeOrdinal,
      int valueOrdinal)
    {
        bool flag = true;
        int? value = new int?();
        if (!reader.IsDBNull(valueOrdinal))
        {
            value = new int?(reader.GetInt32(valueOrdinal));
            int? current = value;
            int zero = 0;
            // True only when the column held exactly zero; a null column keeps the initial true.
            flag = current.GetValueOrDefault() == zero & current.HasValue;
        }
        string modeKey = prefix + StringResolver.Lookup(1061076769) + item.ToString();
        switch (reader.GetInt32(modeOrdinal))
        {
            case 0:
                message.SetProperty(modeKey, 0, (object) 0);
                message.SetProperty(prefix + StringResolver.Lookup(1061076752) + item.ToString(), 0, (object) value);
                break;
            case 1:
                message.SetProperty(modeKey, 0, (object) 1);
                message.SetProperty(prefix + StringResolver.Lookup(1061076751) + item.ToString(), 0, (object) value);
                break;
            case 2:
                flag = true;
                message.SetProperty(modeKey, 0, (object) 0);
                message.SetProperty(prefix + StringResolver.Lookup(1061076752) + item.ToString(), 0, (object) null);
                break;
            default:
                throw new ArgumentException(StringResolver.Lookup(1061076860) + prefix + StringResolver.Lookup(1061076845) + item.ToString());
        }
        return flag;
    }

    /// <summary>
    /// Copies each stored item row of the panel into properties numbered by the row's index column
    /// and starts both group flags at false. MarkGroupedItems then sets those flags once all rows
    /// are in.
    /// </summary>
    private void LoadItemProperties(IMessage message)
    {
        using (PanelSyncOperation2.ItemPropertyQuery query = new(GetDbConnection()))
        {
            query.SetPanelId(GetPanelId());
            using (IDataReader reader = query.ExecuteReader())
            {
                string optionalKey;
                int indexOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061030441));
                int typeOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061032192));
                int valueOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061032304));
                int areaOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061032302));
                reader.GetOrdinal(StringResolver.Lookup(1061032263));
                reader.GetOrdinal(StringResolver.Lookup(1061032375));
                int optionalOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061032355));
                while (reader.Read())
                {
                    int item = reader.GetInt32(indexOrdinal);
                    message.SetProperty(StringResolver.Lookup(1061076824) + item.ToString(), 0, (object) reader.GetInt32(typeOrdinal));
                    message.SetProperty(StringResolver.Lookup(1061076809) + item.ToString(), 0, (object) reader.GetInt32(valueOrdinal));
                    message.SetProperty(StringResolver.Lookup(1061076920) + item.ToString(), 0, (object) reader.GetInt32(areaOrdinal));
                    message.SetProperty(StringResolver.Lookup(1061076880) + item.ToString(), 0, (object) false);
                    message.SetProperty(StringResolver.Lookup(1061076878) + item.ToString(), 0, (object) false);
                    optionalKey = StringResolver.Lookup(1061076985) + item.ToString();
                    // The optional value is written only when its column is not DB null.
                    if (!reader.IsDBNull(optionalOrdinal))
                        message.SetProperty(optionalKey, 0, (object) reader.GetInt32(optionalOrdinal));
                }
            }
        }
        this.MarkGroupedItems(message);
    }

    /// <summary>
    /// Scans item numbers 1 to 32 and marks runs of consecutive items that share both type and
    /// value. The first item of a run gets the group-start flag and each following item the
    /// continued flag, and a missing item breaks any run. Example: items 3, 4 and 5 with type 2 and
    /// value 7 mark 3 as start and 4 and 5 as continued. An item 6 of another type then starts a
    /// fresh comparison.
    /// </summary>
    private void MarkGroupedItems(IMessage message)
    {
        int previousValue = -1;
        int previousType = -1;
        // Records whether the current run's first item is already flagged, so the start flag is
        // set only once per run.
        bool flag = false;
        for (int item = 1; item <= 32; ++item)
        {
            int? type;
            if ((type = (int?) message.GetProperty(StringResolver.Lookup(1061076824) + item.ToString(), 0, typeof (int))).HasValue)
            {
                int value = (int) message.GetProperty(StringResolver.Lookup(1061076809) + item.ToString(), 0, typeof (int));
                int lastType = previousType;
                int? currentType = type;
                if (lastType == currentType.GetValueOrDefault() & currentType.HasValue && previousValue == value)
                {
                    if (!flag)
                    {
                        // The start flag goes on the previous item, which is the first of the run
                        // when this is the run's first match.
                        message.SetProperty(StringResolver.Lookup(1061076880) + (item - 1).ToString(), 0, (object) true);
                        flag = true;
                    }
                    message.SetProperty(StringResolver.Lookup(1061076878) + item.ToString(), 0, (object) true);
                }
                else
                {
                    // A mismatch makes this item the new reference for the items after it.
                    previousValue = value;
                    previousType = type.Value;
                    flag = false;
                }
            }
            else
            {
                // A gap clears the reference, so items on either side of a missing number never
                // join one run.
                previousValue = -1;
                previousType = -1;
                flag = false;
            }
        }
    }

    /// <summary>
    /// Adds each stored slot row of the panel to the message: its type column under a per-row key
    /// and its two limits through ApplyLimit. FillItem may then add more for that row.
    /// </summary>
    private void LoadItemStatus(IMessage message)
    {
        using (PanelSyncOperation2.ItemStatusQuery query = new(GetDbConnection()))
        {
            query.SetPanelId(GetPanelId());
            using (IDataReader reader = query.ExecuteReader())
            {
                int item;
                int indexOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061030441));
                int typeOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061032192));
                int firstModeOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061076970));
                int firstValueOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061076955));
                int secondModeOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061076939));
                int secondValueOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061109820));
                while (reader.Read())
                {
                    item = reader.GetInt32(indexOrdinal);
                    message.SetProperty(StringResolver.Lookup(1061109804) + item.ToString(), 0, (object) reader.GetInt32(typeOrdinal));
                    // Both limits are applied in separate statements before the check, so both
                    // always reach the message even when the first one is set.
                    bool noFirstLimit = ApplyLimit(message, reader, StringResolver.Lookup(1061109790), item, firstModeOrdinal, firstValueOrdinal);
                    bool noSecondLimit = ApplyLimit(message, reader, StringResolver.Lookup(1061109764), item, secondModeOrdinal, secondValueOrdinal);
                    if (noFirstLimit & noSecondLimit)
                        this.FillItem(message, item);
                }
            }
        }
    }

    /// <summary>
    /// Writes the items found in the reply back through one prepared command that is reused for
    /// every row; item numbers without a type property are skipped.
    /// </summary>
    private void StoreItems(IMessage message)
    {
        using (PanelSyncOperation2.ItemStoreCommand command = new PanelSyncOperation2.ItemStoreCommand(GetDbConnection()))
        {
            command.SetPanelId(GetPanelId());
            for (int item = 1; item <= 32; ++item)
            {
                int? type;
                if ((type = (int?)message.GetProperty(StringResolver.Lookup(1061076824) + item.ToString(), 0, typeof(int))).HasValue)
                {
                    command.SetIndex(item);
                    command.SetItemType(type.Value);
                    string valueKey = StringResolver.Lookup(1061076809) + item.ToString();
                    // An item with a type but no value is reported through ErrorHandler, and that
                    // row is not written.
                    if (message.GetPropertyStatus(valueKey, 0) == PropertyStatus.Missing)
                    {
                        Exception exception = new Exception(StringResolver.Lookup(1061109770));
                        exception.Data.Add((object)StringResolver.Lookup(1061109837), (object)item);
                        exception.Data.Add((object)StringResolver.Lookup(1061109938), (object)type);
                        ErrorHandler(exception);
                    }
                    else
                    {
                        command.SetOwner((int)message.GetProperty(valueKey, 0, typeof(int)));
                        command.SetGroupStart((bool)message.GetProperty(StringResolver.Lookup(1061076880) + item.ToString(), 0, typeof(bool)));
                        command.SetGroupContinued((bool)message.GetProperty(StringResolver.Lookup(1061076878) + item.ToString(), 0, typeof(bool)));
                        command.SetArea((int)message.GetProperty(StringResolver.Lookup(1061076920) + item.ToString(), 0, typeof(int)));
                        // Optional is reset to 0 on every row because the command is reused.
                        // Otherwise a previous item's optional value would be written for an item
                        // whose optional property is not valid.
                        command.SetOptional(0);
                        string optionalKey = StringResolver.Lookup(1061076985) + item.ToString();
                        if (message.GetPropertyStatus(optionalKey, 0) == PropertyStatus.Valid)
                            command.SetOptional((int)message.GetProperty(optionalKey, 0, typeof(int)));
                        try
                        {
                            command.Execute();
                        }
                        catch (Exception ex)
                        {
                            if (GetFailureLog().LogOn)
                                GetFailureLog().Write(string.Format(StringResolver.Lookup(1061029464), (object)message, (object)ex));
                            ex.Data.Add((object)StringResolver.Lookup(1061109837), (object)item);
                            ErrorHandler(ex);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes each slot of the reply that has an item property back through one prepared command
    /// whose target parameter is fixed when the command is built.
    /// </summary>
    private void StoreSlots(IMessage message, int targetId)
    {
        using (PanelSyncOperation2.SlotUpdateCommand command = new PanelSyncOperation2.SlotUpdateCommand(GetDbConnection(), targetId))
        {
            command.SetPanelId(GetPanelId());
            for (int slot = 1; slot <= 16; ++slot)
            {
                int? item;
                if ((item = (int?)message.GetProperty(StringResolver.Lookup(1061109804) + slot.ToString(), 0, typeof(int))).HasValue)
                {
                    int firstMode = (int)message.GetProperty(StringResolver.Lookup(1061030091) + slot.ToString(), 0, typeof(int));
                    int secondMode = (int)message.GetProperty(StringResolver.Lookup(1061030163) + slot.ToString(), 0, typeof(int));
                    // The mode decides which key holds the limit: mode 0 reads one key and any
                    // other mode reads the other, for each of the two limits.
                    string firstKey = firstMode == 0 ? StringResolver.Lookup(1061030183) : StringResolver.Lookup(1061109922);
                    int? firstLimit = (int?)message.GetProperty(firstKey + slot.ToString(), 0, typeof(int));
                    string secondKey = secondMode == 0 ? StringResolver.Lookup(1061030159) : StringResolver.Lookup(1061109916);
                    int? secondLimit = (int?)message.GetProperty(secondKey + slot.ToString(), 0, typeof(int));
                    command.SetIndex(slot);
                    command.SetItem(item.Value);
                    // A missing limit is stored as mode 2 with a null limit, the mode that
                    // ApplyLimit sends as mode 0 with a null value. Example: first mode 1 with
                    // nothing under its key is stored as mode 2 with null.
                    command.SetFirstMode(firstLimit.HasValue ? firstMode : 2);
                    command.SetSecondMode(secondLimit.HasValue ? secondMode : 2);
                    command.SetFirstLimit(firstLimit);
                    command.SetSecondLimit(secondLimit);
                    try
                    {
                        command.Execute();
                    }
                    catch (Exception ex)
                    {
                        if (GetFailureLog().LogOn)
                            GetFailureLog().Write(string.Format(StringResolver.Lookup(1061110006), (object)message.Info.Id, (object)targetId, (object)ex));
                        // The slot number is added to the exception's Data before ErrorHandler
                        // gets it; later slots are still written.
                        ex.Data.Add((object)StringResolver.Lookup(1061029458), (object)slot);
                        ErrorHandler(ex);
                    }
                }
            }
        }
    }

    internal partial class IndexedCommandBase : CommandBase
    {
        /// <summary>
        /// The Int32 index parameter is added at construction, so every derived command already
        /// carries it before adding its own parameters.
        /// </summary>
        private readonly IDbDataParameter indexParameter;

        internal IndexedCommandBase(IDbConnection dbConnection)
            : base(dbConnection)
        {
            this.indexParameter = this.GetDbCommand().CreateParameter();
            this.indexParameter.ParameterName = StringResolver.Lookup(1061051366);
            this.indexParameter.DbType = DbType.Int32;
            this.GetDbCommand().Parameters.Add((object) this.indexParameter);
        }
    }

    private sealed partial class ResetStatement : CommandBase
    {
        /// <summary>
        /// The statement is prepared with no parameters of its own here; SynchronizeAttributes
        /// supplies the panel id through SetPanelId before Execute.
        /// </summary>
        internal ResetStatement(IDbConnection dbConnection)
            : base(dbConnection)
        {
            this.GetDbCommand().CommandText = StringResolver.Lookup(1061075904);
            this.GetDbCommand().Prepare();
        }
    }

    private sealed partial class SlotUpdateCommand : PanelSyncOperation2.IndexedCommandBase
    {
        private readonly IDbDataParameter itemParameter;
        private readonly IDbDataParameter firstModeParameter;
        private readonly IDbDataParameter secondModeParameter;
        private readonly IDbDataParameter firstLimitParameter;
        private readonly IDbDataParameter secondLimitParameter;

        internal SlotUpdateCommand(IDbConnection dbConnection, int targetId)
            : base(dbConnection)
        {
            // The target parameter is not kept in a field, so the value set here stays in place
            // for every row executed with this command. The five parameters below are filled per
            // row.
            IDbDataParameter targetParameter = this.GetDbCommand().CreateParameter();
            targetParameter.ParameterName = StringResolver.Lookup(1061051233);
            targetParameter.DbType = DbType.Int32;
            targetParameter.Value = (object) targetId;
            this.GetDbCommand().Parameters.Add((object) targetParameter);
            this.itemParameter = this.GetDbCommand().CreateParameter();
            this.firstModeParameter = this.GetDbCommand().CreateParameter();
            this.secondModeParameter = this.GetDbCommand().CreateParameter();
            this.firstLimitParameter = this.GetDbCommand().CreateParameter();
            this.secondLimitParameter = this.GetDbCommand().CreateParameter();
            this.itemParameter.ParameterName = StringResolver.Lookup(1061031448);
            this.firstModeParameter.ParameterName = StringResolver.Lookup(1061034679);
            this.secondModeParameter.ParameterName = StringResolver.Lookup(1061034682);
            this.firstLimitParameter.ParameterName = StringResolver.Lookup(1061034669);
            this.secondLimitParameter.ParameterName = StringResolver.Lookup(1061034655);
            this.itemParameter.DbType = DbType.Int32;
            this.firstModeParameter.DbType = DbType.Int32;
            this.secondModeParameter.DbType = DbType.Int32;
            this.firstLimitParameter.DbType = DbType.Int32;
            this.secondLimitParameter.DbType = DbType.Int32;
            this.GetDbCommand().Parameters.Add((object) this.itemParameter);
            this.GetDbCommand().Parameters.Add((object) this.firstModeParameter);
            this.GetDbCommand().Parameters.Add((object) this.secondModeParameter);
            this.GetDbCommand().Parameters.Add((object) this.firstLimitParameter);
            this.GetDbCommand().Parameters.Add((object) this.secondLimitParameter);
            this.GetDbCommand().CommandText = StringResolver.Lookup(1061075995);
            // Prepare is called after the command text and all parameters are in place; StoreSlots
            // then runs Execute on this same command once per slot.
            this.GetDbCommand().Prepare();
        }
    }

    private sealed partial class ItemStatusQuery : CommandBase
    {
        internal ItemStatusQuery(IDbConnection dbConnection)
            : base(dbConnection)
        {
            // Read by LoadItemStatus, which looks up its columns by name through GetOrdinal.
            this.GetDbCommand().CommandText = StringResolver.Lookup(1061076358);
            this.GetDbCommand().Prepare();
        }
    }

    private sealed partial class ItemStoreCommand : PanelSyncOperation2.IndexedCommandBase
    {
        private readonly IDbDataParameter itemParameter;
        private readonly IDbDataParameter ownerParameter;
        private readonly IDbDataParameter groupStartParameter;
        private readonly IDbDataParameter groupContinuedParameter;
        private readonly IDbDataParameter areaParameter;
        private readonly IDbDataParameter optionalParameter;

        /// <summary>
        /// Six per-row parameters come on top of the inherited index: the two group flags are
        /// Boolean and the rest are Int32.
        /// </summary>
        internal ItemStoreCommand(IDbConnection dbConnection)
            : base(dbConnection)
        {
            this.itemParameter = this.GetDbCommand().CreateParameter();
            this.ownerParameter = this.GetDbCommand().CreateParameter();
            this.groupStartParameter = this.GetDbCommand().CreateParameter();
            this.groupContinuedParameter = this.GetDbCommand().CreateParameter();
            this.areaParameter = this.GetDbCommand().CreateParameter();
            this.optionalParameter = this.GetDbCommand().CreateParameter();
            this.itemParameter.ParameterName = StringResolver.Lookup(1061031448);
            this.ownerParameter.ParameterName = StringResolver.Lookup(1061051233);
            this.groupStartParameter.ParameterName = StringResolver.Lookup(1061031534);
            this.groupContinuedParameter.ParameterName = StringResolver.Lookup(1061031547);
            this.areaParameter.ParameterName = StringResolver.Lookup(1061031438);
            this.optionalParameter.ParameterName = StringResolver.Lookup(1061031518);
            this.itemParameter.DbType = DbType.Int32;
            this.ownerParameter.DbType = DbType.Int32;
            this.groupStartParameter.DbType = DbType.Boolean;
            this.groupContinuedParameter.DbType = DbType.Boolean;
            this.areaParameter.DbType = DbType.Int32;
            this.optionalParameter.DbType = DbType.Int32;
            this.GetDbCommand().Parameters.Add((object) this.itemParameter);
            this.GetDbCommand().Parameters.Add((object) this.ownerParameter);
            this.GetDbCommand().Parameters.Add((object) this.groupStartParameter);
            this.GetDbCommand().Parameters.Add((object) this.groupContinuedParameter);
            this.GetDbCommand().Parameters.Add((object) this.areaParameter);
            this.GetDbCommand().Parameters.Add((object) this.optionalParameter);
            // Prepared once and reused by StoreItems for every item row.
            this.GetDbCommand().CommandText = StringResolver.Lookup(1061076179);
            this.GetDbCommand().Prepare();
        }
    }

    private sealed partial class ItemPropertyQuery : CommandBase
    {
        internal ItemPropertyQuery(IDbConnection dbConnection)
            : base(dbConnection)
        {
            // Read by LoadItemProperties, which resolves its columns by name before reading rows.
            this.GetDbCommand().CommandText = StringResolver.Lookup(1061076486);
            this.GetDbCommand().Prepare();
        }
    }
}

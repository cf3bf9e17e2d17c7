using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ace;
using Ace.Ats;

using ZalvaRel.Extensions;

internal sealed partial class RecordSequence {
    private readonly IPanelInfo configuration;
    private readonly IDictionary<string, IFieldDescriptor> columns;
    private readonly IDictionary<string, object[]> values;
    private readonly IPanelOperations[] transactions;
    private readonly BitArray rowCompleted;
    private readonly int board;
    private readonly int minSlot, maxSlot;
    private bool isOnline;

    private readonly CommandBuilder connection;

    internal RecordSequence(CommandBuilder connection, IPanelInfo configuration, int board) {
        this.connection = connection;
        this.configuration = configuration;
        this.board = board;
        columns = configuration.GetFields().ToDictionary(x => x.GetFieldName());

        var slotRange = configuration.GetCodeMap();
        minSlot = slotRange.Any() ? slotRange.Min(x => x.Key) : 0;
        maxSlot = slotRange.Any() ? slotRange.Max(x => x.Value) : 0;

        // Slots are stored by offset from minSlot. A code map spanning 5 to 12 gives 8 slots, and
        // slot 7 sits at index 2. An empty map gives minSlot = maxSlot = 0 and a single slot.
        int slotCount = maxSlot - minSlot + 1;
        rowCompleted = new BitArray(slotCount);
        values = configuration.GetFields()
            .Where(x => x.GetFieldKind() == FieldKind.Row)
            .ToDictionary(x => x.GetFieldName(), x => Enumerable.Repeat(x.GetDefaultValue(), slotCount).ToArray());
        transactions = connection.BuildAccessSteps(configuration, minSlot, slotCount).ToArray();
    }

    internal CommandBuilder GetContext() {
        return connection;
    }

    /// <summary>
    /// Every slot yielded here indexes rowCompleted as slot - minSlot, so it must lie between
    /// minSlot and maxSlot.
    /// </summary>
    internal IEnumerable<int> EnumerateKeys() {
        if (minSlot >= maxSlot) {
            return Enumerable.Range(minSlot, 1);
        }

        return CommandBuilder.ExpandPairs(configuration.GetCodeMap());
    }

    internal Task CompleteTransactions(Action<IMessage, int> action) {
        // With a slot field, slots are requested one at a time. Without one, a single request
        // covers minSlot to maxSlot.
        if (SlotColumn() != null) {
            return CompleteConfiguredTransactions(action);
        }

        return CompleteUnconfiguredTransactions(action);
    }

    internal object GetValue(string name, int slot) {
        // Unknown field names give null rather than throwing.
        if (!columns.TryGetValue(name, out var column)) {
            return null;
        }

        switch (column.GetFieldKind()) {
            case FieldKind.Row:
                return values[column.GetFieldName()][slot - minSlot];
            case FieldKind.Board:
                return board;
            case FieldKind.Device:
                return GetContext().GetDeviceNumber();
            case FieldKind.Slot:
                // The slot value stays null until the row is known to exist, so an incomplete row
                // is written with DBNull in the slot column.
                if (!rowCompleted[slot - minSlot]) {
                    return null;
                } else {
                    return slot;
                }
            default:
                return null;
        }
    }
    /// <summary>
    /// Throws for names that are not configured fields or are not row fields.
    /// </summary>
    private void SetValue(string name, int slot, object value) {
        var column = columns[name];
        values[column.GetFieldName()][slot - minSlot] = value;
    }

    private async Task<IMessage> FillCompleteMessage(int slot) {
        Log("FillCompleteMessage");

        // When the location matches, the panel is asked for this single slot (first and last both
        // equal slot). Otherwise a local message is built.
        bool sendRequest = StringComparer.Ordinal.Equals(StringTable.GetString(-1149623840), configuration.GetLocation());

        IMessage message;
        if (sendRequest) {
            message = await GetContext().SendMessageAsync(FillAdditionalMessage(slot, slot));
        } else {
            message = GetContext().CreateMessage(configuration.GetRegion());
        }

        // Count comes from the largest configured address only for locally built messages.
        if (!sendRequest && configuration.GetAddresses().Any()) {
            message.Count = configuration.GetAddresses().Max();
        }

        return message;
    }

    [System.Diagnostics.Conditional("DEBUG")]
    private void Log(string what) {
    }

    private void CheckForOnline() {
        // With a board field, this runs only for the board equal to minSlot. Without one, it runs
        // only when a language is configured.
        if (!(columns.Values.SingleOrDefault(x => x.GetFieldKind() == FieldKind.Board) != null ? board == minSlot : !String.IsNullOrEmpty(configuration.GetLanguage()))) {
            return;
        }

        Log("Check for online...");

        using (IDbCommand command = GetContext().CreateDbCommand()) {
            command.CommandText = StringTable.GetString(-1149622447) + configuration.GetLicenseKey() + StringTable.GetString(-1149624155) + KeyColumnName() + StringTable.GetString(-1149624139);
            command.AddParameter(StringTable.GetString(-1149624187), DbType.Int32).Value = GetContext().GetDeviceNumber();
            command.ExecuteNonQuery();
        }
    }

    private async Task SendBatch(IList<IMessage> messages, Action action) {
        IMessageFactory factory = GetContext().CreateMessage(StringTable.GetString(-1149620141)).Factory;
        IMessageBuilder builder = ClassicControlPanel.CreateMessageBuilder(factory, StringTable.GetString(-1149624474));
        string lastId = null;
        int batchSize = 0;

        foreach (var message in messages) {
            int messageSize;
            using (var stream = new MemoryStream()) {
                message.Factory.StoreMessage(stream, message);
                messageSize = (int)stream.Length;
            }

            bool flush = false;
            // A batch never mixes message ids; a change of id sends what has been gathered so far.
            if (lastId != null && !StringComparer.Ordinal.Equals(message.Info.Id, lastId)) {
                flush = true;
            }

            // A message is measured by serializing it, and the batch is sent before adding one
            // that would bring it to 100 bytes or more. With sizes 40, 50 and 30, the first two
            // share a batch (90), and the third starts a new one because 120 reaches the limit.
            if (batchSize + messageSize >= 100) {
                flush = true;
            }

            if (flush) {
                await GetContext().HandleResponseAsync(builder.ToMessage());
                builder = ClassicControlPanel.CreateMessageBuilder(factory, StringTable.GetString(-1149624474));
                batchSize = 0;
            }

            lastId = message.Info.Id;
            builder.Add(message, messageSize);
            batchSize += messageSize;
            action();
        }

        // The last batch is always sent after the loop, so action runs once per message plus once
        // more.
        await GetContext().HandleResponseAsync(builder.ToMessage());
        action();
    }

    private async Task QueryOnlineState() {
        IMessage request = GetContext().CreateMessage(configuration.GetInstallerId());
        IMessage response = await GetContext().SendMessageAsync(request);

        if (response.Info.Id == StringTable.GetString(-1149627023) && (int)response.GetProperty(StringTable.GetString(-1149627060), 0, typeof(int)) == 1) {
            isOnline = true;
        }
    }

    private async Task SendOnlineMessage() {
        // Exactly one of the online and offline messages is sent, depending on isOnline.
        if (!isOnline) {
            return;
        }

        IMessage message = GetContext().CreateMessage(configuration.GetSiteCode());
        await GetContext().SendMessageAsync(message);
    }

    private async Task SendOfflineMessage() {
        if (isOnline) {
            return;
        }

        IMessage message = GetContext().CreateMessage(configuration.GetContactPhone());

        if (!String.IsNullOrEmpty(configuration.GetAccessCode())) {
            message.SetProperty(configuration.GetAccessCode(), 0, board);
        }

        await GetContext().SendMessageAsync(message);
    }

    private IMessage FillAdditionalMessage(int slot, int lastSlot) {
        Log("FillAdditionalMessage");

        IMessage message = GetContext().CreateMessage(configuration.GetFirmwareVersion());

        if (!String.IsNullOrEmpty(configuration.GetHardwareRevision())) {
            message.SetProperty(configuration.GetHardwareRevision(), 0, board);
        }

        if (!String.IsNullOrEmpty(configuration.GetCurrentSlotColumn())) {
            message.SetProperty(configuration.GetCurrentSlotColumn(), 0, slot);
        }

        if (!String.IsNullOrEmpty(configuration.GetSerialPrefix())) {
            message.SetProperty(configuration.GetSerialPrefix(), 0, lastSlot);
        }

        // Option pairs are applied after the configured properties.
        foreach (var extraValue in configuration.GetOptionPairs()) {
            message.SetProperty(extraValue.Key, 0, extraValue.Value);
        }

        return message;
    }

    private void ParseRow(IMessage message, int slot) {
        IFieldDescriptor boardColumn = columns.Values.SingleOrDefault(x => x.GetFieldKind() == FieldKind.Board);
        if (boardColumn != null) {
            int messageBoard = (int)((IPropertyAccessor)boardColumn).GetPropertyValue(message);
            // Replies for another board or another slot are ignored and leave all stored values
            // untouched.
            if (board != messageBoard) {
                return;
            }
        }

        IFieldDescriptor slotColumn = SlotColumn();
        if (slotColumn != null) {
            int messageSlot = (int)((IPropertyAccessor)slotColumn).GetPropertyValue(message);
            if (slot != messageSlot) {
                return;
            }

            // Rows are only marked complete when a slot field exists.
            rowCompleted[slot - minSlot] = true;
        }

        // Set any row values
        columns.Values.Where(x => x.GetFieldKind() == FieldKind.Row).ToList()
            .ForEach(column => SetValue(column.GetFieldName(), slot, ((IPropertyAccessor)column).GetPropertyValue(message)));

        Array.ForEach(transactions, x => x.StartWithMessage(message, slot));
    }

    private void ParseRow(IMessage message, int slot, bool modern) {
        var parseDict = configuration.GetColumnTypes().ToDictionary(x => x.Key, x => x.Value);

        // Set any row values
        columns.Values.ToList().ForEach(column => {
            // Only row fields that also appear in the column types are copied.
            if (IsParser(column) && parseDict.ContainsKey(column.GetFieldName())) {
                SetValue(column.GetFieldName(), slot, ((IPropertyAccessor)column).GetPropertyValue(message));
            }
        });

        Array.ForEach(transactions, x => x.StartWithMessage(message, slot));
    }

    private void SearchForParsersMissingColumns() {
        using (IDbCommand command = GetContext().CreateDbCommand()) {
            IFieldDescriptor slotColumn = SlotColumn();
            string boardColumnName = columns.Values.SingleOrDefault(x => x.GetFieldKind() == FieldKind.Board)?.GetFieldName();
            string keyFilter = StringTable.GetString(-1149624014) + KeyColumnName() + StringTable.GetString(-1149624063);
            string slotFilter = slotColumn != null ? String.Format(StringTable.GetString(-1149624034), slotColumn.GetFieldName(), minSlot, maxSlot) : String.Empty;
            string category = configuration.GetCategory();
            string categoryFilter = !String.IsNullOrWhiteSpace(category) ? StringTable.GetString(-1149623952) + category + StringTable.GetString(-1149624291) : String.Empty;
            string boardFilter = boardColumnName != null ? StringTable.GetString(-1149623988) + boardColumnName + StringTable.GetString(-1149623975) : String.Empty;

            command.CommandText = StringTable.GetString(-1149623978) + configuration.GetLicenseKey() + StringTable.GetString(-1149623619) + keyFilter +
                StringTable.GetString(-1149623619) + slotFilter + StringTable.GetString(-1149623619) + boardFilter +
                StringTable.GetString(-1149623619) + categoryFilter;
            command.AddParameter(StringTable.GetString(-1149623627), DbType.Int32).Value = GetContext().GetDeviceNumber();

            if (boardColumnName != null) {
                command.AddParameter(StringTable.GetString(-1149623677), DbType.Int32).Value = board;
            }

            // Flags are cleared before reading, so only rows returned by this query count as
            // complete.
            rowCompleted.SetAll(false);
            using (IDataReader reader = command.ExecuteReader()) {
                int slotOrdinal = slotColumn != null ? reader.GetOrdinal(slotColumn.GetFieldName()) : -1;
                var readColumns = columns.Values
                    .Where(IsParser)
                    .Select(x => new KeyValuePair<int, IFieldDescriptor>(reader.GetOrdinal(x.GetFieldName()), x))
                    .ToList();

                while (reader.Read()) {
                    // Without a slot field every row maps to minSlot, so the last row read wins.
                    int slot = slotOrdinal >= 0 ? reader.GetInt32(slotOrdinal) : minSlot;
                    rowCompleted[slot - minSlot] = true;
                    readColumns.ForEach(pair => SetValue(pair.Value.GetFieldName(), slot, reader.GetValue(pair.Key)));
                }
            }
        }

        Array.ForEach(transactions, x => x.Start());
    }

    private void UpdateParsers(int slot, IFieldDescriptor slotColumn) {
        using (IDbCommand command = GetContext().CreateDbCommand()) {
            // Parameters are filled once and shared by the count or update and by the insert.
            // Their names are a prefix plus the field name, matching the names built for the
            // insert.
            FillCommandParameters(command, slot);

            var columnTypes = configuration.GetColumnTypes().ToDictionary(x => x.Key, x => x.Value);
            string setColumns = String.Join(StringTable.GetString(-1149628901), columns.Values.Where(x => columnTypes.ContainsKey(x.GetFieldName())).Select(x => x.GetFieldName() + StringTable.GetString(-1149623663) + x.GetFieldName()));
            IFieldDescriptor keyColumn = columns.Values.Single(x => x.GetFieldKind() == FieldKind.Device);
            IFieldDescriptor boardColumn = columns.Values.SingleOrDefault(x => x.GetFieldKind() == FieldKind.Board);

            string keyFilter = StringTable.GetString(-1149624014) + keyColumn.GetFieldName() + StringTable.GetString(-1149623663) + keyColumn.GetFieldName();
            string slotFilter = slotColumn != null ? StringTable.GetString(-1149623988) + slotColumn.GetFieldName() + StringTable.GetString(-1149623663) + slotColumn.GetFieldName() : String.Empty;
            string boardFilter = boardColumn != null ? StringTable.GetString(-1149623988) + boardColumn.GetFieldName() + StringTable.GetString(-1149623663) + boardColumn.GetFieldName() : String.Empty;

            if (String.IsNullOrWhiteSpace(setColumns)) {
                command.CommandText = StringTable.GetString(-1149623576) + configuration.GetLicenseKey() + StringTable.GetString(-1149623619) + keyFilter +
                    StringTable.GetString(-1149623619) + slotFilter + StringTable.GetString(-1149623619) + boardFilter;

                // Only a count of exactly one is treated as an existing row. Zero or several fall
                // through to the insert below.
                if (Convert.ToInt32(command.ExecuteScalar()) == 1) {
                    return;
                }
            } else {
                command.CommandText = StringTable.GetString(-1149623564) + configuration.GetLicenseKey() + StringTable.GetString(-1149623614) + setColumns +
                    StringTable.GetString(-1149623619) + keyFilter + StringTable.GetString(-1149623619) + slotFilter +
                    StringTable.GetString(-1149623619) + boardFilter;

                // Any affected-row count other than one falls through to the insert.
                if (command.ExecuteNonQuery() == 1) {
                    return;
                }
            }

            string insertColumns = String.Join(StringTable.GetString(-1149628901), columns.Values.Select(x => x.GetFieldName()));
            string insertParameters = String.Join(StringTable.GetString(-1149628901), columns.Values.Select(x => StringTable.GetString(-1149623832) + x.GetFieldName()));

            command.CommandText = StringTable.GetString(-1149623586) + configuration.GetLicenseKey() + StringTable.GetString(-1149624269) + insertColumns +
                StringTable.GetString(-1149623773) + insertParameters + StringTable.GetString(-1149624291);
            command.ExecuteNonQuery();
        }
    }

    private IFieldDescriptor SlotColumn() {
        return columns.Values.SingleOrDefault(x => x.GetFieldKind() == FieldKind.Slot);
    }

    private async Task CompleteUnconfiguredTransactions(Action<IMessage, int> action) {
        IMessage request = FillAdditionalMessage(minSlot, maxSlot);
        IMessage returnMessage = await GetContext().SendMessageAsync(request);

        // A single reply is expected, and any id other than the region is a fault.
        if (!configuration.GetRegion().Equals(returnMessage.Info.Id)) {
            throw new AtsFaultException(StringTable.GetString(-1149617716)) {
                Data = {
                {StringTable.GetString(-1149617755), returnMessage.Info.Id },
                {StringTable.GetString(-1149617742), MessageFormatter.Format(returnMessage) }
                },
            };
        }

        action(returnMessage, minSlot);
    }

    private async Task CompleteConfiguredTransactions(Action<IMessage, int> action) {
        int currentSlot = minSlot;

        while (currentSlot <= maxSlot) {
            IMessage request = FillAdditionalMessage(currentSlot, maxSlot);
            IMessage returnMessage = await GetContext().SendMessageAsync(request);
            _ = returnMessage.Valid;

            IFieldDescriptor slotColumn = SlotColumn();

            if (configuration.GetRegion().Equals(returnMessage.Info.Id) || configuration.GetTimeZone() != null && configuration.GetTimeZone().Equals(returnMessage.Info.Id)) {
                // slotColumn is never null here, because this method is only chosen when a slot
                // field exists.
                int slot = (int)((IPropertyAccessor)slotColumn).GetPropertyValue(returnMessage);

                action(returnMessage, slot);
                // The counter advances by one whatever slot the reply carried.
                currentSlot++;
            } else if (returnMessage.Info.Id.Equals(StringTable.GetString(-1149624474))) {
                // A batched reply is split, and currentSlot follows the slot of the last matching
                // part, so the next request starts after it.
                foreach (var message in ClassicControlPanel.Split(returnMessage)) {
                    if (configuration.GetRegion().Equals(message.Info.Id) || configuration.GetTimeZone() != null && configuration.GetTimeZone().Equals(message.Info.Id)) {
                        int slot = (int)((IPropertyAccessor)slotColumn).GetPropertyValue(message);

                        action(message, slot);
                        currentSlot = slot;
                    }
                }

                currentSlot++;
            } else if (returnMessage.Info.Id.Equals(StringTable.GetString(-1149627023))) {
                int sysError = (int)returnMessage.GetProperty(StringTable.GetString(-1149627060), 0, typeof(int));

                // Only a status value of 1 counts as success. Any other value stops the whole
                // sequence.
                if (sysError != 1) {
                    var ex = new AtsFaultException(StringTable.GetString(-1149618073));
                    ex.Data.Add(StringTable.GetString(-1149617755), returnMessage.Info.Id);
                    ex.Data.Add(StringTable.GetString(-1149617742), sysError.ToString());
                    throw ex;
                }

                // When a serial prefix is set, the request carried maxSlot as its last slot, so
                // the loop ends. Otherwise it moves on to the next slot.
                currentSlot = !String.IsNullOrEmpty(configuration.GetSerialPrefix()) ? maxSlot + 1 : currentSlot + 1;
            } else if (returnMessage.Info.Id.Equals(StringTable.GetString(-1149617773))) {
                int sysError = (int)returnMessage.GetProperty(StringTable.GetString(-1149617665), 0, typeof(int));

                if (sysError != 1) {
                    var ex = new AtsFaultException(StringTable.GetString(-1149618073));
                    ex.Data.Add(StringTable.GetString(-1149617755), returnMessage.Info.Id);
                    ex.Data.Add(StringTable.GetString(-1149617742), sysError.ToString());
                    throw ex;
                }

                currentSlot = !String.IsNullOrEmpty(configuration.GetSerialPrefix()) ? maxSlot + 1 : currentSlot + 1;
            } else {
                throw new AtsFaultException(StringTable.GetString(-1149617716)) {
                    Data = {
                    {StringTable.GetString(-1149618089), request.Info.Id},
                    {StringTable.GetString(-1149623851), currentSlot.ToString()},
                    {StringTable.GetString(-1149617755), returnMessage.Info.Id },
                    {StringTable.GetString(-1149624031), configuration.GetRegion() },
                    {StringTable.GetString(-1149617742), MessageFormatter.Format(returnMessage) }
                    },
                };
            }
        }
    }

    private async Task RequestMissingRows(Action action) {
        // When online, nothing is requested, but action still runs once so progress keeps moving.
        if (isOnline) {
            action();
            return;
        }

        var messages = new List<IMessage>();

        foreach (var slot in EnumerateKeys()) {
            if (!rowCompleted[slot - minSlot]) {
                IMessage message = GetContext().CreateMessage(configuration.GetLanguage());

                if (!String.IsNullOrEmpty(configuration.GetBoardColumn())) {
                    message.SetProperty(configuration.GetBoardColumn(), 0, board);
                }

                if (!String.IsNullOrEmpty(configuration.GetSlotColumn())) {
                    message.SetProperty(configuration.GetSlotColumn(), 0, slot);
                }

                messages.Add(message);
            }
        }

        // Zero requests only report progress. One request is sent directly. Several go through
        // size-limited batches.
        switch (messages.Count) {
            case 0:
                action();
                break;
            case 1:
                await GetContext().SendMessageAsync(messages[0]);
                action();
                break;
            default:
                await SendBatch(messages, action);
                break;
        }
    }

    private string KeyColumnName() {
        // Single throws unless exactly one device field is configured.
        return columns.Values.Single(x => x.GetFieldKind() == FieldKind.Device).GetFieldName();
    }

    private void FillCommandParameters(IDbCommand command, int slot) {
        // Clearing first keeps repeated calls for different slots from piling up parameters.
        command.Parameters.Clear();

        foreach (var column in columns.Values) {
            IDbDataParameter parameter = command.CreateParameter();

            parameter.ParameterName = StringTable.GetString(-1149623832) + column.GetFieldName();
            parameter.DbType = column.GetDbType();
            // Size is set only for positive sizes, so zero or negative sizes leave the provider
            // default.
            if (column.GetSize() > 0) {
                parameter.Size = column.GetSize();
            }

            // Null values, including those for unknown field names, become DBNull.
            parameter.Value = GetValue(column.GetFieldName(), slot) ?? DBNull.Value;

            command.Parameters.Add(parameter);
        }
    }

    private void ProcessIfMissing(Action action) {
        CheckForOnline();
        foreach (var transaction in transactions) {
            transaction.Start();
        }

        // action runs once before the loop and once per slot, including slots that are skipped.
        action();

        foreach (var slot in EnumerateKeys()) {
            IFieldDescriptor slotColumn = SlotColumn();
            // Without a slot field every slot is written. With one, only completed slots are
            // written.
            if (slotColumn == null || rowCompleted[slot - minSlot]) {
                UpdateParsers(slot, slotColumn);

                foreach (var transaction in transactions) {
                    transaction.StartAfter(slot);
                }
            }

            action();
        }
    }

    private void ProcessSystemVariables() {
        // The online flag is reset before any query, because QueryOnlineState only ever sets it to
        // true.
        isOnline = false;
        rowCompleted.SetAll(false);

        SearchForParsersMissingColumns();
    }

    private Task QueryOnlineState(Action action) {
        return QueryOnlineState();
    }

    private Task SendOfflineMessage(Action action) {
        return SendOfflineMessage();
    }

    private async Task SendRows(Action action) {
        var messages = new List<IMessage>();

        foreach (var slot in EnumerateKeys()) {
            if (rowCompleted[slot - minSlot]) {
                IMessage complete = await FillCompleteMessage(slot);

                ParseRow(complete, slot, configuration.GetTimeZone() != null);

                // When no handler exists, the message is kept.
                if (GetContext().GetOrCreateHandler(configuration.GetPanelDescription())?.IsMatch(GetContext().GetLoaderContext(), complete) ?? true) {
                    messages.Add(complete);
                }
            }

            action();
        }

        // Batching is used only when enabled and when more than one message is pending.
        if (configuration.IsEnabled() && messages.Count > 1) {
            await SendBatch(messages, action);
        } else {
            foreach (var message in messages) {
                await GetContext().HandleResponseAsync(message);
                action();
            }
        }
    }

    private Task SendOnlineMessage(Action action) {
        return SendOnlineMessage();
    }

    /// <summary>
    /// Only row fields have value arrays, so this is true only for row fields.
    /// </summary>
    private bool IsParser(IFieldDescriptor column) {
        return values.ContainsKey(column.GetFieldName());
    }

    private sealed class RangeCursor : IPanelSession {
        private readonly RecordSequence owner;
        private readonly int count;
        private int position;

        internal RangeCursor(RecordSequence owner) {
            this.owner = owner;
            count = owner.maxSlot - owner.minSlot + 1;
        }

        int IPanelSession.GetPort() {
            return count;
        }

        int IPanelSession.GetTimeout() {
            return position;
        }

        async Task IPanelSession.RunAsync() {
            await owner.CompleteTransactions(OnRow);
            // Position holds the last slot reported during the run and is set to count at the end.
            position = count;
            owner.GetContext().ReportCompletion();
        }

        private void OnRow(IMessage message, int slot) {
            owner.ParseRow(message, slot);
            position = slot;
            owner.GetContext().ReportCompletion();
        }
    }
}
